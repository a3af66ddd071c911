/*
 * Serializable key-value records that pair a string id with a fighter or a team, and a stage id
 * with a completion flag; each has only a constructor taking both values.
 */
using System;
using UnityEngine;


[Serializable]
public class FighterObjectEntry
{
    public string Key;
    public FighterObject Value;

    public FighterObjectEntry(string key, FighterObject value)
    {
        Key = key;
        Value = value;
    }
}
[Serializable]
public class FighterTeamEntry
{
    public string Key;
    public FighterTeam Value;

    public FighterTeamEntry(string key, FighterTeam value)
    {
        Key = key;
        Value = value;
    }
}
[Serializable]
public class StageCompleteEntry
{
    public int Key;
    public bool Value;

    public StageCompleteEntry(int key, bool value)
    {
        Key = key;
        Value = value;
    }
}
