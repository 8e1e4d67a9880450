using System;

/// <summary>
/// One planned fight of story or survival mode. winner: 0 undecided, 1 player, 2 foe.
/// </summary>
[Serializable]
public class ScriptedFight
{
    public int championshipLevel;
    public int stageIdentifier;
    public int playerCharacterIdentifier;
    public int foeCharacterIdentifier;
    public int winner;
}
