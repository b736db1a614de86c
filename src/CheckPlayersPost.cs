/*
 * Data holder with four lists: user IDs, tokens, skins and used-premium flags.
 */
using System.Collections.Generic;

public class CheckPlayersPost
{
    public List<int> UserIDs { get; set; }
    public List<string> Tokens { get; set; }
    public List<string> Skins { get; set; }
    public List<bool> UsedPremiums { get; set; }
}
