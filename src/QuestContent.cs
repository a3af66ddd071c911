/*
 * Quest conditions, each a TaskInstance subclass, built from a string-to-float parameter table and
 * read back as a completion flag and a localized progress line. SetParam copies the table into the
 * serialized fields, truncating each float to int. A task then follows one of two patterns.
 * Counter tasks add to a stored _currentAmount whenever UpdateProgress receives an event
 * dictionary with the keys they look for. Query tasks instead recount live game state from
 * FighterManager or PlayerDataManager each time GetCompleteness or GetText runs. Most GetText
 * methods fill the "Quest/Condition/{TaskIndex}" template and append "(current/needed)".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.Fighter;
using cfg.Shop;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Counts board items and equipment whose type matches _itemType. A type of 0 accepts every entry.
/// Both payload collections feed the same counter.
/// </summary>
public class BoardItemByTypeTask : TaskInstance
{
    [JsonProperty] protected int _neededAmount;
    /// <summary>
    /// Kept between 0 and _neededAmount by the Math.Min clamps in UpdateProgress, so a save never
    /// holds more progress than the goal.
    /// </summary>
    [JsonProperty] protected double _currentAmount;
    [JsonProperty] private int _itemType;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // A missing key gives 0. With Amount 0 the task reads as complete at once, because 0 >= 0.
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _currentAmount = 0;
        _itemType = param.TryGetValue("Type", out var type) ? (int)type : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> param)
    {
        // Stops once the goal is met, so events after completion change nothing.
        if (GetCompleteness()) return;
        // The key must be present, hold a Dictionary<int, int> and be non-empty. A payload of any
        // other type is skipped without an error.
        if (param.TryGetValue("BoardItems", out var itemObj) && itemObj is Dictionary<int, int> items && items.Count > 0)
        {
            foreach (var (id, n) in items)
            {
                Debug.LogError(LubanManager.Instance.GetItemDetail(id).Type + 3);
                // The item's table Type, offset by 3, is compared with _itemType. Example:
                // _itemType 0, needed 4, items {101:2, 102:5} gives 2, then Min(4, 2+5) = 4.
                if (LubanManager.Instance.GetItemDetail(id) is { } item && (_itemType == 0 || item.Type + 3 == _itemType))
                {
                    _currentAmount = Math.Min(_neededAmount, _currentAmount + n);
                }
            }
        }
        // Equipment ids use a different offset (+1) on the stat table's EqType, so the same
        // _itemType value is matched against both tables.
        if (param.TryGetValue("BoardEquips", out var equipObj) && equipObj is Dictionary<int, int> equips && equips.Count > 0)
        {
            foreach (var (id, n) in equips)
            {
                var equip = LubanManager.Instance.GetEquipmentDetail(id);
                // The stat row is looked up by the equipment's IdEqType. Only the stat row is
                // null-checked before use.
                var stat = LubanManager.Instance.GetEquipStatDetail(equip.IdEqType);
                if (stat != null && (_itemType == 0 || stat.EqType + 1 == _itemType))
                {
                    _currentAmount = Math.Min(_neededAmount, _currentAmount + n);
                }
            }
        }
    }


    public override string GetText()
    {
        // Template argument {0} is the needed amount and {1} is the localized "Equip/{_itemType}"
        // text.
        var text = string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount,
            LanguageManager.Instance.GetText("Equip/" + _itemType))
                    + $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}


/// <summary>
/// Counts purchased quantities of cart entries whose item type matches _itemType, using the same +3
/// offset as the board task. A type of 0 accepts all entries.
/// </summary>
public class ShopPurchaseByTypeTask : TaskInstance
{
    [JsonProperty] private int _itemType;
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // Indexing the dictionary throws KeyNotFoundException when "Type" or "Amount" is absent,
        // unlike the TryGetValue defaults in most other tasks.
        _itemType = (int)param["Type"];
        _neededAmount = (int)param["Amount"];
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> param)
    {
        if (_currentAmount >= _neededAmount) return;

        if (param.TryGetValue("Cart", out var itemsObj))
        {
            // The direct cast throws InvalidCastException if "Cart" holds anything other than
            // Dictionary<ShopDetail, int>.
            var items = (Dictionary<ShopDetail, int>)itemsObj;
            foreach (var (detail, amount) in items)
            {
                var itemId = detail.TableId;
                if (LubanManager.Instance.GetItemDetail(itemId).Type + 3 == _itemType || _itemType == 0)
                {
                    // This adds the full quantity with no clamp. Example: needed 3 and one cart
                    // entry of 5 gives _currentAmount 5, and the text shows (5/3).
                    _currentAmount += amount;
                }
            }
        }
    }

    public override string GetText()
    {
        var text = string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount,
            LanguageManager.Instance.GetText("Equip/" + _itemType))
                    + $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Counts purchases of one specific table item, matched by ShopDetail.TableId.
/// </summary>
public class ShopPurchaseTask : TaskInstance
{
    [JsonProperty] private int _itemIndex;
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _itemIndex = (int)param["Index"];
        _neededAmount = (int)param["Amount"];
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> param)
    {
        if (_currentAmount >= _neededAmount) return;
        
        if (param.TryGetValue("Cart", out var itemsObj))
        {
            var items = (Dictionary<ShopDetail, int>)itemsObj;
            foreach (var (detail, amount) in items)
            {
                var itemId = detail.TableId;
                // Only an exact id match counts. Type is not considered here.
                if (itemId == _itemIndex)
                {
                    _currentAmount += amount;
                }
            }
        }
    }

    public override string GetText()
    {
        // The item's NameKey is localized and fills template argument {1}.
        var item = LubanManager.Instance.GetItemDetail(_itemIndex);
        var text = string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _neededAmount,
            LanguageManager.Instance.GetText(item.NameKey))
                    + $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}


/// <summary>
/// Stores no progress. It recounts fighters at or above _neededLevel on every call, so progress can
/// go down if the roster shrinks.
/// </summary>
public class ReachLevelTask : TaskInstance
{
    [JsonProperty] private int _neededLevel;
    [JsonProperty] private int _neededAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededLevel = param.TryGetValue("Level", out var level) ? (int)level : 0;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        // Example: levels [3, 5, 7] with _neededLevel 5 gives 2, and with _neededAmount 2 the task
        // is complete.
        var currentCount = FighterManager.Instance.GetAllFighters().Values.ToList()
            .Count(f => f.Level >= _neededLevel);
        return currentCount >= _neededAmount;
    }

    /// <summary>
    /// Left empty because completion is derived from the live roster.
    /// </summary>
    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var currentCount = FighterManager.Instance.GetAllFighters().Values.ToList()
            .Count(f => f.Level >= _neededLevel);
        // The template takes {0} = amount and {1} = level.
        text = string.Format(text, _neededAmount.ToString(), _neededLevel.ToString()) +
               $" ({currentCount}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Counts how many times UpdateProgress is called. The payload is ignored, so each call counts as
/// one event.
/// </summary>
public class JobChangeTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        // Progress stops at _neededAmount, so the counter never goes past the goal.
        if (_currentAmount >= _neededAmount) return;
        _currentAmount++;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        text = string.Format(text, _neededAmount.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Counts events whose "Rank" entry equals _neededRank exactly.
/// </summary>
public class JobRankChangeTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _neededRank;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _neededRank = param.TryGetValue("Rank", out var rank) ? (int)rank : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (_currentAmount >= _neededAmount) return;
        // The (int) unboxing requires the payload to be a boxed int. A boxed float or long would
        // throw InvalidCastException.
        if (progress.TryGetValue("Rank", out var rankValue) && (int)rankValue == _neededRank)
            _currentAmount++;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The template takes {0} = amount and {1} = rank.
        text = string.Format(text, _neededAmount.ToString(), _neededRank.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Satisfied when a single team has at least _neededAmount members whose weapon, armor and
/// accessory are all at _neededLevel or higher. Once true, the inherited _isCompleted latches it.
/// </summary>
public class FullGearHigherLevelTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _neededLevel;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _neededLevel = param.TryGetValue("MinLevel", out var minLevel) ? (int)minLevel : 0;
    }

    public override bool GetCompleteness()
    {
        // The latch skips the team scan after the first success, even if equipment later changes.
        if (_isCompleted)
            return true;


        var teams = FighterManager.Instance.GetAllTeam();

        if (teams == null || !teams.Any())
            return false;

        // Each team is judged on its own, so qualifying fighters in different teams do not add up.
        // Example: needed 3, team A with 2 qualifying and team B with 3 gives true at team B.
        foreach (var (key, team) in teams)
        {
            if (team != null && team.TeamMembersId != null && team.TeamMembersId.Any())
            {
                var count = 0;
                foreach (var id in team.TeamMembersId)
                {
                    FighterObject fighter = FighterManager.Instance.GetFighter(id);
                    if (fighter != null
                        && fighter.Weapon != null
                        && fighter.Armor != null
                        && fighter.Accessory != null
                        && fighter.Weapon.Level >= _neededLevel
                        && fighter.Armor.Level >= _neededLevel
                        && fighter.Accessory.Level >= _neededLevel)
                    {
                        count++;
                    }
                }

                // This is reassigned for each team, but the method returns on the first true
                // result, so a later team cannot reset it to false.
                _isCompleted = count >= _neededAmount;
                if (_isCompleted) return true;
            }
        }


        return _isCompleted;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);

        // The text has no progress suffix because no count is stored.
        text = string.Format(text, _neededAmount.ToString(), _neededLevel.ToString());
        return text;
    }
}

/// <summary>
/// Counts fighters that have at least one of weapon, armor or accessory equipped, and latches
/// completion through _isCompleted.
/// </summary>
public class FighterEquipEquipmentTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        if (!_isCompleted)
        {
            var propertyToCount = FighterManager.Instance.GetAllFighters().Values.ToList();

            // Example: three fighters where one has only armor and two have nothing gives
            // _currentAmount 1.
            _currentAmount = propertyToCount
                .Count(f => f.Weapon != null || f.Armor != null || f.Accessory != null);

            // Once this is true, later calls skip the recount.
            _isCompleted = _currentAmount >= _neededAmount;
        }

        return _isCompleted;
    }



    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }

    /// <summary>
    /// Recounts the roster itself, so the displayed number is current even after completion has
    /// latched.
    /// </summary>
    public override string GetText()
    {
        var propertyToCount = FighterManager.Instance.GetAllFighters().Values.ToList();

        _currentAmount = propertyToCount
            .Count(f => f.Weapon != null || f.Armor != null || f.Accessory != null);

        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        text = string.Format(text, _neededAmount.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}



/// <summary>
/// Reads the player-wide job change count for _neededRank rather than a counter kept by this task.
/// </summary>
public class CumJobRankChangeTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _neededRank;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _neededRank = param.TryGetValue("Rank", out var rank) ? (int)rank : 0;
    }

    public override bool GetCompleteness()
    {
        // Changes made before this task existed are included, because the count comes from
        // PlayerDataManager.
        return PlayerDataManager.Instance.GetJobChangeCount(_neededRank) >= _neededAmount;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var count = PlayerDataManager.Instance.GetJobChangeCount(_neededRank);
        // The template takes {0} = amount and {1} = rank.
        text = string.Format(text, _neededAmount.ToString(), _neededRank.ToString()) +
               $" ({count}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Compares the number of jobs unlocked at _neededRank, as tracked by PlayerDataManager, with
/// _neededAmount.
/// </summary>
public class UnlockClassByRankTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _neededRank;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _neededRank = param.TryGetValue("Rank", out var rank) ? (int)rank : 0;
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetJobUnlockCount(_neededRank) >= _neededAmount;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var count = PlayerDataManager.Instance.GetJobUnlockCount(_neededRank);
        // The argument order is reversed from the sibling tasks: {0} = rank and {1} = amount.
        // Localized strings must follow this order.
        text = string.Format(text, _neededRank.ToString(), _neededAmount.ToString()) +
               $" ({count}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Adds one per UpdateProgress call regardless of payload, up to _neededAmount. SetParam starts the
/// count at 0.
/// </summary>
public class RecruitAdventurerTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (_currentAmount >= _neededAmount) return;
        _currentAmount++;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        text = string.Format(text, _neededAmount.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Uses the player-wide TotalFightersRecruited total, so recruits counted before this task started
/// also satisfy it.
/// </summary>
public class CumRecruitCharacterTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.PlayerData.TotalFightersRecruited >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var count = PlayerDataManager.Instance.PlayerData.TotalFightersRecruited;
        text = string.Format(text, _neededAmount.ToString()) +
               $" ({count}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Counts recruited fighters whose character-table Role equals _targetRole.
/// </summary>
public class RecruitRoleAdventurerTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _targetRole;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _targetRole = param.TryGetValue("Role", out var role) ? (int)role : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> param)
    {
        if (_currentAmount > _neededAmount) return;
        if (param.TryGetValue("Fighter", out var fighterObj))
        {
            // The direct cast throws if "Fighter" is not a FighterObject. The role comes from the
            // character row selected by fighter.Type.
            var fighter = (FighterObject)fighterObj;
            var role = LubanManager.Instance.GetCharacterDetail(fighter.Type).Role;
            if (role == _targetRole)
                _currentAmount++;
        }
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var roleText = LanguageManager.Instance.GetText("Role/" + _targetRole);
        // The localized "Role/{_targetRole}" text is argument {0} and the amount is {1}.
        text = string.Format(text, roleText, _neededAmount.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";

        return text;
    }
}

/// <summary>
/// Counts recruited fighters whose character-table Rank equals _targetRank.
/// </summary>
public class RecruitAdventurerWithRankTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _targetRank;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _targetRank = param.TryGetValue("Rank", out var rank) ? (int)rank : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }


    public override void UpdateProgress(Dictionary<string, object> param)
    {
        if (_currentAmount > _neededAmount) return;
        if (param.TryGetValue("Fighter", out var fighterObj))
        {
            var fighter = (FighterObject)fighterObj;
            var rank = LubanManager.Instance.GetCharacterDetail(fighter.Type).Rank;
            if (rank == _targetRank)
                _currentAmount++;
        }
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The rank goes in as a boxed int, so string.Format renders it with the current culture's
        // number format.
        text = string.Format(text, _neededAmount.ToString(), _targetRank) +
               $" ({_currentAmount}/{_neededAmount})";

        return text;
    }
}

/// <summary>
/// Compares PlayerDataManager's recruit count for _targetRole with the goal. No counter is stored.
/// </summary>
public class CumRecruitRoleAdventurerTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _targetRole;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _targetRole = param.TryGetValue("Role", out var role) ? (int)role : 0;
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetMainClassRecruitCount(_targetRole) >= _neededAmount;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var roleText = LanguageManager.Instance.GetText("Role/" + _targetRole);
        // The count is queried again here, so the text reflects the current value even if it
        // differs from the last GetCompleteness call.
        text = string.Format(text, roleText, _neededAmount.ToString()) +
               $" ({PlayerDataManager.Instance.GetMainClassRecruitCount(_targetRole)}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Counts defeated enemies whose id equals _targetIndex, taken from an "EnemyId" list of ids.
/// </summary>
public class DefeatEnemyTask : TaskInstance
{
    [JsonProperty] private int _targetIndex;
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetIndex = param.TryGetValue("Index", out var targetIndex) ? (int)targetIndex : 0;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        // There is no early return. The Math.Min clamp below keeps the counter from passing the
        // goal.
        if (progress.TryGetValue("EnemyId", out var enemyObj))
        {
            var enemy = (List<int>)enemyObj;
            // Each matching entry counts, duplicates included. Example: [5, 5, 7] with target 5,
            // current 1 and needed 2 gives 1 + 2 = 3, then clamped to 2.
            _currentAmount += enemy.Count(id => id == _targetIndex);
            _currentAmount = Math.Min(_currentAmount, _neededAmount);
        }
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // _targetIndex is also used as a character-table id for the enemy's name, rank and role.
        var enemy = LubanManager.Instance.GetCharacterDetail(_targetIndex);
        var enemyName = LanguageManager.Instance.GetText(enemy.NameKey);
        var rank = enemy.Rank;
        var baseClass = GetBaseClass(enemy.Role);
        // Interpolating the enum gives its member name, for example "Char/Mage" for role 2.
        var baseClassName = LanguageManager.Instance.GetText($"Char/{baseClass}");

        // The template takes {0} = name, {1} = amount, {2} = rank and {3} = localized base class.
        text = string.Format(text, enemyName, _neededAmount.ToString(), rank, baseClassName) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }

    /// <summary>
    /// Maps the role numbers 1 to 7 to CharacterTypes. Any other value gives CharacterTypes.None.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        return index switch
        {
            1 => CharacterTypes.Warrior,
            2 => CharacterTypes.Mage,
            3 => CharacterTypes.Priest,
            4 => CharacterTypes.Archer,
            5 => CharacterTypes.Thief,
            6 => CharacterTypes.Orcish,
            7 => CharacterTypes.Elf,
            _ => CharacterTypes.None
        };
    }
}

/// <summary>
/// Compares the size of the player's skill id collection with _neededAmount. No counter is stored.
/// </summary>
public class CumulativePlayerSkillTask : TaskInstance
{
    [JsonProperty] private int _neededAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.PlayerData.PlayerSkillIds.Count >= _neededAmount;
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var gottonAmount = PlayerDataManager.Instance.PlayerData.PlayerSkillIds.Count;
        // The displayed count is capped with Math.Min. Example: 7 skills with goal 5 shows (5/5).
        text = string.Format(text, _neededAmount) + $" ({Math.Min(gottonAmount, _neededAmount)}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// Adds up how many times the ability keyed by _targetIndex was cast, as read from a BattleRecord.
/// </summary>
public class FighterUseSkillTask : TaskInstance
{
    [JsonProperty] private int _targetIndex;
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetIndex = param.TryGetValue("Index", out var targetIndex) ? (int)targetIndex : 0;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (progress.TryGetValue("Record", out var recordObj))
        {
            var record = (BattleRecord)recordObj;
            // A record with no cast table adds nothing.
            if (record.CastAbilityNum == null) return;
            // An absent key adds 0, so battles where the ability was never cast leave progress
            // unchanged.
            _currentAmount += record.CastAbilityNum.TryGetValue(_targetIndex, out var num) ? num : 0;
            _currentAmount = Math.Min(_currentAmount, _neededAmount);
        }
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The same _targetIndex selects the character row whose NameKey is shown in the text.
        var character = LubanManager.Instance.GetCharacterDetail(_targetIndex);
        var name = LanguageManager.Instance.GetText(character.NameKey);
        text = string.Format(text, name, _neededAmount.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}

/// <summary>
/// When the battle team includes a fighter of type _targetIndex, adds every enemy id in the battle
/// except 0 and -1 to the count.
/// </summary>
public class FighterAssistKillTask : TaskInstance
{
    [JsonProperty] private int _targetIndex;
    [JsonProperty] private int _neededAmount;
    [JsonProperty] private int _currentAmount;
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetIndex = param.TryGetValue("Index", out var targetIndex) ? (int)targetIndex : 0;
        _neededAmount = param.TryGetValue("Amount", out var amount) ? (int)amount : 0;
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (_currentAmount >= _neededAmount) return;

        var hasFighter = false;

        // Without "TeamIndex" the flag stays false, so nothing is counted for that event.
        if (progress.TryGetValue("TeamIndex", out var teamObj))
        {
            // The int team index is turned into its string form to look up the team.
            foreach (var id in FighterManager.Instance.GetTeam(((int)teamObj).ToString()).TeamMembersId)
            {
                FighterObject fighter = FighterManager.Instance.GetFighter(id);
                // Stops at the first member whose Type, cast to int, matches the target.
                if (fighter != null && (int)fighter.Type == _targetIndex)
                {
                    hasFighter = true;
                    break;
                }
            }
        }

        if (hasFighter)
        {
            if (progress.TryGetValue("EnemyId", out var enemyObj))
            {
                var enemy = (List<int>)enemyObj;
                // Example: [3, 0, -1, 8] adds 2, since 0 and -1 are excluded. The result is then
                // clamped to the goal.
                _currentAmount += enemy.Count(id => id is not 0 and not -1);
                _currentAmount = Math.Min(_currentAmount, _neededAmount);
            }
        }
    }

    public override string GetText()
    {
        var text = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var character = LubanManager.Instance.GetCharacterDetail(_targetIndex);
        var name = LanguageManager.Instance.GetText(character.NameKey);
        text = string.Format(text, name, _neededAmount.ToString()) +
               $" ({_currentAmount}/{_neededAmount})";
        return text;
    }
}
