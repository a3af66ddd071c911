/*
 * Base class for quest conditions: a factory builds instances from a task index plus float
 * parameters, Json.NET saves and restores them, and IsCompleted reads the virtual GetCompleteness.
 * MatchConfig checks a restored task against the current config by building a fresh instance and
 * comparing its saved fields other than progress.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Linq;

public class TaskInstance
{
    // 子类必须使用 [JsonProperty] 标记需要序列化的字段
    public virtual void SetParam(int index, Dictionary<string, float> param){}

    public int TaskIndex;

    // 子类必须使用 [JsonProperty] 标记需要序列化的字段
    [JsonProperty]
    protected bool _isCompleted;

    /// <summary>
    /// Subclasses that override GetCompleteness make this ignore _isCompleted.
    /// </summary>
    public bool IsCompleted
    {
        get { return GetCompleteness(); }
    }

    public virtual bool GetCompleteness()
    {
        return _isCompleted;
    }


    public virtual void UpdateProgress(Dictionary<string, object> progress)
    {
        
    }

    public string SerializeToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

    public void DeserializeFromJson(string json)
    {
        // Populates this existing instance, so fields absent from the JSON keep their current
        // values.
        JsonConvert.PopulateObject(json, this);
    }

    // 获取文本
    public virtual string GetText()
    {
        return "";
    }

    /// <summary>
    /// 按配置参数创建一个任务实例，并与当前实例比较参与存档的非进度字段
    /// 
    /// 名称以 Rand 开头的任务类型不参与匹配，直接视为匹配成功
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public virtual bool MatchConfig(Dictionary<string,float> param)
    {
        // 入口判定，不参与任务匹配的flag
        if (GetType().Name.StartsWith("Rand"))
        {
            return true;
        }
        if (param == null) return false;
        
        // ===============配置判定，战斗计数初始化，没有匹配原存档进度！
        
        var configTask = TaskInstanceFactory.Instance.Create(TaskIndex,param);
        if (configTask == null) return false;
        // For example, a saved CompleteBossTask with _stageId 5 matches a config whose Stage is
        // 5.0 and fails against 6.0.
        return CompareJsonFields(this, configTask);
    }

        // JSON 字段判定，比较参与存档、可序列化的字段
    public static bool CompareJsonFields(TaskInstance a, TaskInstance b)
    {
        if (a == null || b == null) return a == b;
        // Fields come from a's runtime type and include inherited protected ones. TaskIndex is
        // never compared because it carries no JsonProperty, and values are compared with Equals
        // after boxing.
        var candidates = a.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Where(f => f.GetCustomAttribute<JsonPropertyAttribute>() != null)
            .Where(f => !IsProgressField(f.Name));
        foreach (var field in candidates)
        {
            object va = field.GetValue(a);
            object vb = field.GetValue(b);
            if (va == null && vb == null) continue;
            if (va == null || vb == null) return false;
            if (!va.Equals(vb)) return false;
        }
        return true;
    }

    private static bool IsProgressField(string name)
    {
        // These names cover completion and progress counters, which may legitimately differ
        // between a saved task and a freshly configured one.
        if (name == "_isCompleted") return true;
        if (name == "_currentAmount") return true;
        if (name == "_curMinutes") return true;
        return false;
    }
}
