/*
 * Serializable record of one quest's saved state, including its tasks' save records.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestSaveData
{
    public int QuestId;
    public int QuestType;
    public DateTime RemainTime;
    public bool IsMarked;
    public List<TaskSaveData> TaskSaveDatas;
}
