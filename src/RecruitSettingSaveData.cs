/*
 * Persisted form of a recruit setting, with the six minimum grades held in a fixed-size array.
 */
using System.Collections.Generic;

[System.Serializable]
public class RecruitSettingSaveData
{
    public bool IsActive;
    public int ClassType;
    public int MinTotalRare;
    public List<int> ClassFilters = new List<int>();
    public List<int> PassiveFilters = new List<int>();
    public int[] MinTalentLevels = new int[6];
}
