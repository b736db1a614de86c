/*
 * Carries user IDs and a player count for a finished round.
 */
using System.Collections.Generic;

public class RoundFinishPost
{
    public List<int> UserIDs { get; set; }
    public int PlayerCount { get; set; }
}
