/*
 * Defines quest conditions as TaskInstance subclasses that a quest configures, checks and labels.
 * SetParam takes the task's slot index and named float parameters, truncates them to int and
 * stores them in fields marked for JSON serialization, so progress is kept across saving and
 * loading. Each condition either reads live state from the player, item, combat or config managers
 * whenever it is checked, or counts events that UpdateProgress pulls out of a string-keyed payload
 * by unboxing each value. GetText fills the localized template "Quest/Condition/" plus TaskIndex
 * and usually appends a " (current/needed)" suffix. SetParam has to run first, and on counting
 * tasks it also resets progress to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Completes once enough hell stages are marked complete. It holds no progress of its own, so the
/// count is rebuilt from player data on every check and every text build.
/// </summary>
public class CumulativeHellStageTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		// A missing Amount falls back to 0, and the task is then complete at once because any
		// count is at least 0. The float is truncated, so 2.9 becomes 2.
		_neededAmount = param.TryGetValue("Amount", out var amt) ? (int)amt : 0;
	}
	
	public override bool GetCompleteness()
	{
		var completedStages = PlayerDataManager.Instance.PlayerData.MapHellCompleteState;
		// Only entries whose value is true count: states {a:true, b:false, c:true} give 2.
		int completedCount = completedStages.Count(pair => pair.Value);
		return completedCount >= _neededAmount;
	}
	
	public override string GetText()
	{
		var completedStages = PlayerDataManager.Instance.PlayerData.MapHellCompleteState;
		int completedCount = completedStages.Count(pair => pair.Value);
		string text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
		// The shown progress is clamped to the target, so 7 cleared stages against a need of 5
		// reads " (5/5)".
		return string.Format(text, _neededAmount) + string.Format(" ({0}/{1})", Math.Min(completedCount, _neededAmount), _neededAmount);
	}
}

/// <summary>
/// Counts how many show teams are fighting at the moment of the check, then latches a pass in
/// _isCompleted.
/// </summary>
public class MultiShowTeamBattleTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount; // 所需要的队伍进入战斗

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // The indexer throws KeyNotFoundException when the configuration has no Amount, unlike the
        // TryGetValue fallbacks used by some other tasks.
        _neededAmount = (int)param["Amount"];
    }

    public override bool GetCompleteness()
    {
        // Once latched, the task stays complete even if teams later leave battle, and the live
        // count is not read again.
        if(_isCompleted)
        {
	        return true;
        }

        _isCompleted = GetBattlingShowTeamCount() >= _neededAmount;
        return _isCompleted;
    }

    /// <summary>
    /// Empty because progress comes from combat state at check time, not from events.
    /// </summary>
    public override void UpdateProgress(Dictionary<string, object> progress)
    {

    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The suffix shows the live team count rather than the latched flag, so after completion
        // it can read below the target.
        return string.Format(text, _neededAmount) + string.Format(" ({0}/{1})", GetBattlingShowTeamCount(), _neededAmount);
    }
    
    // 获取有多少秀场队伍正在战斗
    private int GetBattlingShowTeamCount()
    {
	    int battlingTeamCount = 0;
	    // Team slots 0 to 2 are probed, so the count ranges from 0 to 3 and a target above 3 can
	    // never be met.
	    for (int i = 0; i < 3; i++)
	    {
		    if (CombatManager.Instance.IsTeamInBattle(i))
		    {
			    battlingTeamCount++;
		    }
	    }

	    return battlingTeamCount;
    }
}

/// <summary>
/// Compares the player's total auction purchases, read live from player data, with the configured
/// amount. Nothing is counted locally.
/// </summary>
public class AuctionPurchaseTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = (int)param["Amount"];
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetTotalAuctionPurchases() >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
	    
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        int amt = PlayerDataManager.Instance.GetTotalAuctionPurchases();
        // Clamped so the suffix never shows more than the target: 12 purchases against 10 reads "
        // (10/10)".
        amt = Mathf.Min(amt, _neededAmount);
        return string.Format(text, _neededAmount) + string.Format(" ({0}/{1})", amt, _neededAmount);
    }
}

// 征服条件：打赢某个阶级的战斗
public class FarmStageTask : TaskInstance
{
	/// <summary>
	/// Chapter id whose clears are counted. Events for stage 0 are filtered out before the
	/// comparison, so a configured 0 could never match.
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	private int _stageId;
	
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	/// <summary>
	/// Counts full clears of one stage: a win adds one only when it is the last regular fight of
	/// that stage.
	/// </summary>
	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_stageId = (int)param["Stage"];
		_neededAmount = (int)param["Amount"];
		// Progress is reset here, so calling SetParam again on a loaded task wipes its saved
		// count.
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
        // Events that arrive after the target is reached are ignored, which keeps the counter from
        // going past it.
        if(_currentAmount >= _neededAmount) { return; }

		// Each key must be present and boxed as the type it is cast to: Stage and StageIndex as
		// int, IsWin and IsBoss as bool. A missing key skips the event, but a value of the wrong
		// type throws InvalidCastException. Only wins in fights that are not boss fights get
		// through.
		if (param.TryGetValue("Stage", out var stageId)
		    && (int)stageId != 0 // 排除挂机的章节
		    && (int)stageId == _stageId 
		    && param.TryGetValue("IsWin", out var isWin) && (bool)isWin
		    && param.TryGetValue("IsBoss", out var isBoss) && !(bool)isBoss
		    && param.TryGetValue("StageIndex", out var stageIndex))
		{
			var detail = LubanManager.Instance.GetChapterDetail((int)stageId);
			// 计算代码的阶级会在全部小怪战斗完后再+1， 比如1-1总数是3，当最后那个战斗index为2时，阶级指数为3也就是执行++
			// 所以判断条件只要写index是上限就代表打完所有小怪
			int finalStageId = detail.EnemyIDAndLevel.Count - 1;
			if ((int)stageIndex == finalStageId)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		cfg.Fighter.ChapterDetail detail = LubanManager.Instance.GetChapterDetail(_stageId);
		string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
		string stageName = LanguageManager.Instance.GetText(detail.NameKey);
		// Template arguments are the localized stage name first and the target second. The suffix
		// shows the raw counter.
		return string.Format(format, stageName, _neededAmount.ToString()) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

//条件: 新进入某个章节
public class EnterStageTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _stageId;
	
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _stageId = (int)param["Stage"];
    }

    /// <summary>
    /// Completion is a live lookup in player data, so there is no counter and UpdateProgress is not
    /// overridden here.
    /// </summary>
    public override bool GetCompleteness() { return PlayerDataManager.Instance.GetEnterMapState(_stageId); }

    public override string GetText()
    {
	    cfg.Fighter.ChapterDetail detail = LubanManager.Instance.GetChapterDetail(_stageId);
	    string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
	    string stageName = LanguageManager.Instance.GetText(detail.NameKey);
	    // No progress suffix is added because the condition is a yes-or-no state.
	    return string.Format(format, stageName);
    }
}

/// <summary>
/// Completes when the player's follower count reaches the fan threshold that the chapter boss
/// config sets for the same stage id.
/// </summary>
public class StageFollowerMeetTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _stageId;
	
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _stageId = (int)param["Stage"];
    }

    public override bool GetCompleteness() { 
	    // The boss detail here and the chapter detail in GetText are both looked up with _stageId,
	    // so that id must exist in both tables.
	    cfg.Fighter.ChapterBossDetail detail = LubanManager.Instance.GetChapterBossDetail(_stageId);
	    // This is read live, so the result follows the follower count: 1200 followers against an
	    // UnLockFans of 1000 completes.
	    return PlayerDataManager.Instance.Follower >= detail.UnLockFans;
    }

    public override void UpdateProgress(Dictionary<string, object> param)
    {
 
    }

    public override string GetText()
    {
	    cfg.Fighter.ChapterDetail detail = LubanManager.Instance.GetChapterDetail(_stageId);
	    string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
	    string stageName = LanguageManager.Instance.GetText(detail.NameKey);
	    return string.Format(format, stageName);
    }
}

/// <summary>
/// Counts forged equipment of one type, or of any type.
/// </summary>
public class ForgeEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _equipmentType; // 装备类型
	
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		// A Type of 0 is the wildcard that UpdateProgress checks for.
		_equipmentType = (int)param["Type"];
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
        if(_currentAmount >= _neededAmount) { return; }
		if (param.TryGetValue("Type", out var equipType))
		{
			// With _equipmentType 0, every event that carries Type counts. Otherwise the payload's
			// Type, unboxed as int, must match: config 2 counts Type 2 and ignores Type 3.
			if (_equipmentType == 0 || (int)equipType == _equipmentType)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
        // The template gets the target first and then the localized "Equip/" entry for the
        // configured type. For the wildcard this is "Equip/0".
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount, 
	        LanguageManager.Instance.GetText("Equip/" + _equipmentType)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts equipment sold by the blacksmith's automatic selling, by quantity rather than by event.
/// </summary>
public class AutoSellEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> progress)
	{
		// Uses the same test as GetCompleteness, so with a target of 0 every event does nothing.
		if(GetCompleteness()) { return;}
		
		// 过滤出指定来源
		if (progress.TryGetValue("Source", out var val)
		    && val is string source && source == "BlacksmithAutoSell")
		{
			if (progress.TryGetValue("Amount", out var amt))
			{
				// Adds the batch size, boxed as int, and caps the total at the target: with a need
				// of 10 and 8 counted, a batch of 5 gives 10, not 13.
				_currentAmount = Math.Min(_neededAmount, _currentAmount + (int)amt);
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Adds up the dismantled amounts reported by each event.
/// </summary>
public class DismantleEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		// Amount must be boxed as int. Unlike the auto-sell task, the sum is not capped, so 8 plus
		// a batch of 5 against a target of 10 stores 13.
		if (param.TryGetValue("Amount", out var amt)) 
		{
			// 加算
			_currentAmount += (int)amt;
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts crafted equipment whose rarity is at least the configured one.
/// </summary>
public class CraftEquipmentRareTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	[Newtonsoft.Json.JsonProperty]
	private int _needRare;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = (int)param["Amount"];
		_needRare = (int)param["Rare"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("EquipmentObject", out var val)) 
		{
			// The payload must be an EquipmentObject, because the direct cast throws on any other
			// type.
			EquipmentObject equipment = (EquipmentObject)val;
			// The test is greater or equal, so higher rarities count too: with _needRare 3, items
			// of rarity 3 and 4 both add one.
			if (equipment.Rare >= _needRare)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount, LanguageManager.Instance.GetText("Rare/" + _needRare)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts only crafted equipment whose Rare is exactly 5. The text uses the fixed "Rare/5" label to
/// match.
/// </summary>
public class CraftLegendaryEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("EquipmentObject", out var val)) 
		{
			EquipmentObject equipment = (EquipmentObject)val;
			if (equipment.Rare == 5)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount, LanguageManager.Instance.GetText("Rare/5")) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Reads the same boolean Add key as ReEnchantEquipmentTask: true counts here and false counts
/// there, so one enchant event moves at most one of the two.
/// </summary>
public class AddEnchantEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("Add", out var val)) 
		{
			// Add must be boxed as bool, or the cast throws.
			if ((bool)val)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Mirrors the add-enchant task on the false branch of the Add flag.
/// </summary>
public class ReEnchantEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("Add", out var val)) 
		{
			if (!(bool)val)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Complete while the player holds one specific equipment id. The check is live through the item
/// manager, so there is no counter.
/// </summary>
public class HasWantedEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _tarIndex;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_tarIndex = (int)param["Index"];
		// An id of 0 is logged as a config error but kept, so the task still runs with it.
		if (_tarIndex == 0)
		{
			Debug.LogError("任务配置表错误，目标装备ID为0或者找不到");
		}
	}

    public override bool GetCompleteness() { return ItemManager.Instance.HasEquipment(_tarIndex); }

    public override string GetText()
    {
        var format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The same id is looked up in the equipment config table for the display name, so the text
        // can only be built if the id exists there.
        var detail = LubanManager.Instance.GetEquipmentDetail(_tarIndex);
        var equipName = LanguageManager.Instance.GetText(detail.LangKey);
        return string.Format(format, equipName);
	}
}

/// <summary>
/// Counts crafted equipment that has a given stat among its base or extra attributes.
/// </summary>
public class CraftEquipmentWithStatTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _statType;
	
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_statType = (int)param["Stat"];
		_neededAmount = (int)param["Amount"];
		// A zero stat or zero amount is logged but not rejected. With a zero amount the task is
		// complete at once, since 0 >= 0.
		if (_statType == 0 || _neededAmount == 0)
		{
			Debug.LogError("任务配置表错误，目标统计类型为0或者目标完成次数为0， 任务索引为" + TaskIndex);
		}

		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("EquipmentObject", out var val)) 
		{
			EquipmentObject equipment = (EquipmentObject)val;
			EquipmentStat baseStat = equipment.BaseStat;
			// The stat may be in either list. An item that has it in both lists still adds only
			// one.
			if (baseStat.Attributes.Any((EquipAttr attr) => (int)attr.Type == _statType) || baseStat.ExtraAttr.Any((EquipAttr attr) => (int)attr.Type == _statType))
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		// Casting the id to StatisticType makes the localization key use the enum member's name.
		// An id with no named member gives its number instead.
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount,
			LanguageManager.Instance.GetText("Stat/" + (cfg.Fighter.StatisticType)_statType)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts crafted equipment that meets both a minimum rarity and an equipment type.
/// </summary>
public class CraftEquipmentWithRareAndTypeTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _equipmentType;
	
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	[Newtonsoft.Json.JsonProperty]
	private int _needRare;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_equipmentType = (int)param["Type"];
		_neededAmount = (int)param["Amount"];
		_needRare = (int)param["Rare"];
		if (_equipmentType == 0 || _neededAmount == 0)
		{
			Debug.LogError("任务配置表错误，目标统计类型为0或者目标完成次数为0， 任务索引为" + TaskIndex);
		}

		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("EquipmentObject", out var val)) 
		{
			EquipmentObject equipment = (EquipmentObject)val;
			// The type takes two lookups: the item id gives the equipment detail, and its IdEqType
			// selects the stat detail that holds EqType.
			cfg.Item.EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(equipment.Id);
			cfg.Item.EquipmentStatDetail statDetail = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType);
			// Configured types are one higher than EqType, so Type 1 matches EqType 0 and Type 3
			// matches EqType 2.
			if (equipment.Rare >= _needRare && statDetail.EqType + 1 == _equipmentType)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		// The template arguments come in order: target, rarity label, type label.
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount, LanguageManager.Instance.GetText("Rare/" + _needRare), 
			LanguageManager.Instance.GetText("Equip/" + _equipmentType)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts enchant events whose stat matches the configured stat.
/// </summary>
public class EnchantEquipmentWithStatTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	[Newtonsoft.Json.JsonProperty]
	private int _statType;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_statType = (int)param["Stat"];
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("StatType", out var val)) 
		{
			// The payload is unboxed as StatisticType and compared with the configured id by
			// numeric value.
			if ((int)(cfg.Fighter.StatisticType)val == _statType)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount,
			LanguageManager.Instance.GetText("Stat/" + (cfg.Fighter.StatisticType)_statType)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts crafted equipment that has the stat and whose stat-detail DetailType equals the
/// configured EquipType.
/// </summary>
public class CraftEquipmentWithStatAndTypeTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _statType;
	
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	[Newtonsoft.Json.JsonProperty]
	private int _detailType;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_statType = (int)param["Stat"];
		_neededAmount = (int)param["Amount"];
		_detailType = (int)param["EquipType"];
		if (_statType == 0 || _neededAmount == 0)
		{
			Debug.LogError("任务配置表错误，目标统计类型为0或者目标完成次数为0， 任务索引为" + TaskIndex);
		}

		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("EquipmentObject", out var val)) 
		{
			EquipmentObject equipment = (EquipmentObject)val;
			EquipmentStat baseStat = equipment.BaseStat;
			cfg.Item.EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(equipment.Id);
			cfg.Item.EquipmentStatDetail statDetail = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType);
			// There is no +1 offset here, unlike the rarity-and-type task: DetailType is compared
			// directly with the configured value. The stat may be in either attribute list.
			if (statDetail.DetailType == _detailType && (baseStat.Attributes.Any((EquipAttr attr) => (int)attr.Type == _statType) || baseStat.ExtraAttr.Any((EquipAttr attr) => (int)attr.Type == _statType)))
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		// The template arguments are the target, the stat label and the label for the type's
		// EquipmentType member name.
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), 
			_neededAmount,
			LanguageManager.Instance.GetText("Stat/" + (cfg.Fighter.StatisticType)_statType), LanguageManager.Instance.GetText("Equip/" + (cfg.Item.EquipmentType)_detailType)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts crafted equipment by DetailType alone.
/// </summary>
public class CraftEquipmentWithEquipTypeTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private int _currentAmount;

	[Newtonsoft.Json.JsonProperty]
	private int _detailType;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		_neededAmount = (int)param["Amount"];
		_detailType = (int)param["EquipType"];
		// Only a zero amount is checked, since this task has no stat parameter.
		if (_neededAmount == 0)
		{
			Debug.LogError("任务配置表错误，目标统计类型为0或者目标完成次数为0， 任务索引为" + TaskIndex);
		}

		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		if (param.TryGetValue("EquipmentObject", out var val)) 
		{
			EquipmentObject equipment = (EquipmentObject)val;
			cfg.Item.EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(equipment.Id);
			cfg.Item.EquipmentStatDetail statDetail = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType);
			if (statDetail.DetailType == _detailType)
			{
				_currentAmount++;
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), 
			_neededAmount,
			LanguageManager.Instance.GetText("Equip/" + (cfg.Item.EquipmentType)_detailType)) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Adds up sold quantities from per-category payload keys, stored as a double.
/// </summary>
public class SellEquipmentTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	private cfg.Item.ItemType _itemType;
	
	[Newtonsoft.Json.JsonProperty]
	private int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	private double _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		// The float is truncated to int and then cast to the enum, so config 0 gives the zero
		// ItemType value, which below means any category.
		_itemType = (cfg.Item.ItemType)(int)param["Type"];
		_neededAmount = (int)param["Amount"];
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}

		// With the zero type, every category key in the payload is added: WeaponAmount 2 and
		// ItemAmount 3 add 5 in one event.
		if (_itemType == 0)
		{
			if (param.TryGetValue("WeaponAmount", out var val))
			{
				// Each amount must be boxed as double, because unboxing a boxed int or float
				// throws.
				_currentAmount += (double)val;
			}

			if (param.TryGetValue("ArmorAmount", out var val1))
			{
				_currentAmount += (double)val1;
			}

			if (param.TryGetValue("AccessoryAmount", out var val2))
			{
				_currentAmount += (double)val2;
			}

			if (param.TryGetValue("ItemAmount", out var val3))
			{
				_currentAmount += (double)val3;
			}
		}
		else
		{
			string tarStrName = "";
			// Maps the category to its payload key. Any other nonzero ItemType leaves the key
			// empty.
			switch (_itemType)
			{
				case cfg.Item.ItemType.Weapon:
					tarStrName = "WeaponAmount";
					break;
				case cfg.Item.ItemType.Armor:
					tarStrName = "ArmorAmount";
					break;
				case cfg.Item.ItemType.Accessory:
					tarStrName = "AccessoryAmount";
					break;
				case cfg.Item.ItemType.Item:
					tarStrName = "ItemAmount";
					break;
				default:
					break;
			}

			// An unmapped type logs an error and drops the event, so such a task never moves
			// forward.
			if (tarStrName == "")
			{
				Debug.LogError("The param name is incorrect");
				return;
			}
			
			if (param.TryGetValue(tarStrName, out var val))
			{
				_currentAmount += (double)val;
			}
		}
	}

	public override string GetText()
	{
		// The label key is "Equip/Any" for the zero type and otherwise the enum name, such as
		// "Equip/Weapon". The suffix prints the raw double.
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount,
			LanguageManager.Instance.GetText("Equip/" + (_itemType == 0 ? "Any" : _itemType.ToString()))) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}

/// <summary>
/// Counts items and equipment placed on the board by adding up the quantities in two payload
/// dictionaries. Its fields are protected, so derived classes can see them.
/// </summary>
public class BoardItemTask : TaskInstance
{
	[Newtonsoft.Json.JsonProperty]
	protected int _neededAmount;
	
	[Newtonsoft.Json.JsonProperty]
	protected double _currentAmount;

	public override void SetParam(int index, Dictionary<string, float> param)
	{
		TaskIndex = index;
		// A missing Amount gives 0, and the task then reports complete before any event arrives.
		_neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
		_currentAmount = 0;
	}

	public override bool GetCompleteness() { return _currentAmount >= _neededAmount; }

	public override void UpdateProgress(Dictionary<string, object> param)
	{
		if(_currentAmount >= _neededAmount) { return;}
		
		if (param.TryGetValue("BoardItems", out var itms))
		{
			// The pattern match drops payloads that are not Dictionary<int, int>. Only the values
			// are added; the keys are ignored.
			if (itms is Dictionary<int, int> dict && dict.Count > 0)
			{
				// Each value is added and clamped to the target: with a need of 5, a current count
				// of 1 and values 2 and 3, the counter goes to 3 and then to 5, not 6.
				foreach (var num in dict.Values)
				{
					// 任意道具上板
					_currentAmount = Math.Min(_neededAmount, _currentAmount + num);
				}
			}
		}
		
		// Equipment goes into the same counter after items. The early return is only checked on
		// entry, but the clamp holds a full counter at the target.
		if (param.TryGetValue("BoardEquips", out var equips))
		{
			if (equips is Dictionary<int, int> eqDict && eqDict.Count > 0)
			{
				foreach (var num in eqDict.Values)
				{
					// 任意装备上板
					_currentAmount = Math.Min(_neededAmount, _currentAmount + num);
				}
			}
		}
	}

	public override string GetText()
	{
		return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount) + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
	}
}
