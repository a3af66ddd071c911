/*
 * Serializable save data for auto-loot, a list of Rare/Action pairs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AutoLootEntry
{
    public int Rare;
    public int Action;
}

[Serializable]
public class AutoLootSaveData
{
    public List<AutoLootEntry> Entries = new();
}
