/*
 * Plain container for one player's result data, held as public fields with no logic.
 */
using System;
using Quantum;

public class ResultData
{
    public int playerID;
    public string playerName;
    public string playerSkin;
    public string playerColor;
    public string animationID;
    public Boolean qualified;
    public Boolean isBot;
    public Int32[] emotes;
}
