/*
 * Holds one quest's tasks, timing, callbacks and marker flags; GetCompleteness returns true only
 * when every task is completed, including when Tasks is empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestObject
{
    public int QuestId;
    public int Type;
    public List<TaskInstance> Tasks;
    public DateTime RemainTime;
    public List<Action<object>> Callbacks;
    public bool IsMarked;
    public bool Clicked;
    public bool GetCompleteness()
    {
        foreach (var task in Tasks)
        {
            if (!task.IsCompleted)
            {
                return false;
            }
        }
        return true;
    }
}
