/*
 * Runs a normal chapter as a loop of stages taken from EnemyIDAndLevel and tracked by
 * _curStageProgress. Each win pays section gold, player exp and team experience and moves to the
 * next stage. The last stage also pays the map reward and wraps back to 0, and a loss restarts at
 * 0. ProcessBattleData updates this state before PlayBattleResult and PlayPostBattleResult, which
 * choose animations from the updated progress. During fights, HandleItemDrop, attached by
 * SetDropItem, rolls drops for each drop event from the chapter's weighted tables.
 */
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NormalStageManager : BaseStageManager
{
	/// <summary>
	/// Id of the single team fighting this chapter, taken from the first entry passed to SetData;
	/// -1 after Reset.
	/// </summary>
	private int _currentTeamIndex = -1;

	private cfg.Fighter.ChapterDetail _chapterDetail;
	private cfg.Fighter.ChapterBossDetail _bossDetail;

	// 初始化 StageManger
	public override void SetData(int showTeamIndex, int chapterIndex, List<int> stageTeam)
	{
		Reset();
		_showTeamIndex = showTeamIndex;
		_chapterDetail = LubanManager.Instance.GetChapterDetail(chapterIndex);
		_bossDetail = LubanManager.Instance.GetChapterBossDetail(chapterIndex);
		_curStageProgress = 0;
		// Number of stages; the last stage index is this value minus 1.
		_curStageMaxProgress = _chapterDetail.EnemyIDAndLevel.Count;

		// Only the first id is used, so stageTeam must hold at least one entry, and that id must
		// resolve to a team.
		int team = stageTeam[0];
		_curFighterTeams.Clear();
		foreach (string memberId in FighterManager.Instance.GetTeam(team.ToString()).TeamMembersId)
		{
			FighterObject fighterObject = FighterManager.Instance.GetFighter(memberId);
			if (fighterObject != null)
			{
				_curFighterTeams.Add(fighterObject);
			}
		}
		ResetFightersHealth();
		_currentTeamIndex = team;
	}

	// 根据 StageType 来生成对应的敌人并放置
	public override void SpawnFighters()
	{
		RefreshCurrentTeamFighters(_currentTeamIndex);
		// Enemies are rebuilt on every spawn from the entry at _curStageProgress, and no
		// carry-over list is passed, so no enemy state passes between stages.
		List<FighterObject> currentEnemyTeam = BuildRoutineEnemyTeam();
		SpawnFighterManager.Instance.SpawnAllFighters(_curFighterTeams, currentEnemyTeam, _showTeamIndex);
		FighterTeam curTeam = FighterManager.Instance.GetTeam(_currentTeamIndex.ToString());
		PlayerBattleSkillManager.Instance.Initialize(_showTeamIndex, curTeam.PlayerSkillId, _currentTeamIndex);
		EnemyBattleSkillManager.Instance.Initialize(_showTeamIndex, _chapterDetail.IdChapter);
	}

	// 根据 StageType 来更新 StageInfo 的显示内容
	public override void SetUIInfo()
	{
		// Progress maps the stage index onto 0..1 by dividing by count minus 1. With 5 stages,
		// index 2 gives 2/4 = 0.5 and the last index gives 1. The boss icon needs both enough
		// followers and a cleared map.
		StageInfo info = new StageInfo()
		{
			Chapter = _chapterDetail.IdChapter,
			DisplayText = $"{_chapterDetail.Area} - {_chapterDetail.Section}",
			ShowBossIcon = PlayerDataManager.Instance.Follower >= _bossDetail.UnLockFans && PlayerDataManager.Instance.GetMapClearState(_chapterDetail.IdChapter),
			NeededFollower = _bossDetail.UnLockFans,
			Progress = _curStageProgress / ((float)_curStageMaxProgress - 1),
			Status = 0,
			OwnTeamId = _currentTeamIndex,
			ShowTeamIndex = _showTeamIndex,
			StageType = StageManagerType.Normal,
			Area = _chapterDetail.Area,
			Section = _chapterDetail.Section
		};

		GetPanelBattle()?.SetStageUIExternal(info);
		BackgroundManager.Instance.SetBackground(_showTeamIndex, info.Chapter);
		// Every call to SetUIInfo also raises OnEnterStage and records the map as entered.
		RecordEnterStage();
	}

	// 根据 StageType 来更新掉落的展示
	public override void SetDropItem()
	{
		CombatManager.Instance.ClearDropItemEvent();
		CombatManager.Instance.DropItemEvent += HandleItemDrop;
	}

	public override async Cysharp.Threading.Tasks.UniTask PlayStartAnim()
	{
		// Progress is 0 at the first stage and again after a wrap or a loss, so the full start
		// animation plays at the start of each pass through the chapter.
		if (_curStageProgress == 0)
		{
			PanelBattle panel = GetPanelBattle();
			panel.StopBattleAnim("BattleEnd");
			await panel.PlayBattleAnim("BattleStart");
		}
		else
		{
			await GetPanelBattle().PlayBattleAnim("BattleStartRepeat");
		}
	}

	private List<FighterObject> BuildRoutineEnemyTeam()
	{
		List<FighterObject> resultList = new List<FighterObject>();

		// _curStageProgress must be below the entry count; the entry's level applies to all four
		// enemies.
		int enemyId = _chapterDetail.EnemyIDAndLevel[_curStageProgress].Id;
		int enemyLevel = _chapterDetail.EnemyIDAndLevel[_curStageProgress].Level;
		cfg.Fighter.EnemyDetail enemyDetail = LubanManager.Instance.GetEnemyDetail(enemyId);

		int talent = enemyDetail.Talent;
		int equipRarity = enemyDetail.EquipRarity;

		AddEnemyToTeam(resultList, enemyDetail.Enemy1ID, enemyLevel, enemyDetail.EquipPasssive1ID.Count > 0 ? enemyDetail.EquipPasssive1ID[0] : 0, enemyDetail.Equip1ID, talent, equipRarity);
		AddEnemyToTeam(resultList, enemyDetail.Enemy2ID, enemyLevel, enemyDetail.EquipPasssive2ID.Count > 0 ? enemyDetail.EquipPasssive2ID[0] : 0, enemyDetail.Equip2ID, talent, equipRarity);
		AddEnemyToTeam(resultList, enemyDetail.Enemy3ID, enemyLevel, enemyDetail.EquipPasssive3ID.Count > 0 ? enemyDetail.EquipPasssive3ID[0] : 0, enemyDetail.Equip3ID, talent, equipRarity);
		AddEnemyToTeam(resultList, enemyDetail.Enemy4ID, enemyLevel, enemyDetail.EquipPasssive4ID.Count > 0 ? enemyDetail.EquipPasssive4ID[0] : 0, enemyDetail.Equip4ID, talent, equipRarity);

		return resultList;
	}

	private void AddRoutineFollower()
	{
		int curProgress = PlayerDataManager.SafePlayerData?.StageProgress ?? 0;
		// The reward is given only when the player's stored StageProgress equals this chapter's
		// id; with no player data, progress is taken as 0.
		if (_chapterDetail.IdChapter == curProgress) // 当是该章节第一次通关时
		{
			PlayerDataManager.Instance.AddFollower(_chapterDetail.FansReward);
		}
	}

	/// <summary>
	/// Rolls, grants and displays the chapter's materials and equipment. The gold and exp placed in
	/// the panel here come from the same inputs as HandleSectionCompleteReward but are only
	/// displayed, since that method already credited them for this win.
	/// </summary>
	private void HandleMapCompleteReward()
	{
		Dictionary<int, double> materialRewards = new Dictionary<int, double>();
		List<EquipmentObject> equipRewards = new List<EquipmentObject>();

		foreach (var reward in _chapterDetail.RewardListMaterial)
		{
			if (CheckSuccess(reward.Probability))
			{
				// 战斗系列奖励物品默认翻倍
				ItemManager.Instance.AddItem(reward.Id, reward.Num, true);
				// Summed per id, so duplicate entries show as one total.
				if (materialRewards.ContainsKey(reward.Id))
				{
					materialRewards[reward.Id] += reward.Num;
				}
				else
				{
					materialRewards.Add(reward.Id, reward.Num);
				}
			}
		}

		int equipLevel = _chapterDetail.ChapLevel;
		foreach (var reward in _chapterDetail.RewardListEquipment)
		{
			if (EquipAttrProbCalculator.IsRandomGreaterThan(reward.Probability))
			{
				// Each successful entry gives reward.Num pieces at ChapLevel, each rolling its own
				// rarity.
				for (int i = 0; i < reward.Num; i++)
				{
					int rarity = EquipAttrProbCalculator.SelectIndexByWeight(_chapterDetail.RewardEqRarity);
					EquipmentObject equipObj = new EquipmentObject(reward.Id, equipLevel, rarity);
					{ ItemManager.Instance.AddEquipment(equipObj, true); }
					equipRewards.Add(equipObj);
				}
			}
		}

		BattleReward battleReward = new BattleReward()
		{
			Mode = (int)PanelBattle.BattleMode.Normal,
			MaterialRewards = materialRewards,
			EquipRewards = equipRewards,
			GoldAmount = CombatManager.Instance.ApplyBattleGoldIncomeBonus(_showTeamIndex, _chapterDetail.GoldReward),
			ExpAmount = _chapterDetail.ExpBookReward
		};
		GetTeamPanelBattle(_showTeamIndex)?.SetBattleRewardUIExternal(battleReward);
	}

	private void HandleSectionCompleteReward()
	{
		// Credited on every win, including the last stage.
		long finalGold = CombatManager.Instance.ApplyBattleGoldIncomeBonus(_showTeamIndex, _chapterDetail.GoldReward);
		PlayerDataManager.Instance.AddGold(finalGold);
		PlayerDataManager.Instance.AddExp(_chapterDetail.ExpBookReward);
	}

	public override void ProcessBattleData(BattleResult result, BattleRecord record)
	{
		// Own fighter state is written back before the win or loss is handled.
		UpdateFighterObjects(result.Fighters);
		HandleBattleData(result.Win, record);
	}

	public override async Cysharp.Threading.Tasks.UniTask PlayBattleResult(BattleResult result, BattleRecord record, System.Threading.CancellationToken cancellationToken = default)
	{
		await HandleBattleResult(result.Win, record, cancellationToken);
	}

	private void HandleBattleData(bool isWin, BattleRecord record)
	{
		// 处理战斗数据
		if (isWin)
		{
			AddExpToTeam(_chapterDetail.ExpReward);
			AddRoutineFollower();
			HandleSectionCompleteReward();

			// On every branch the event is recorded before _curStageProgress changes, because
			// RecordRoutineBattleEvent reads the enemy entry at the current index.
			if (_curStageProgress == _curStageMaxProgress - 1) // 当最后一关完成时
			{
				HandleMapCompleteReward();
				RecordRoutineBattleEvent(isWin, record);
				PlayerDataManager.Instance.SetMapClearState(_chapterDetail.IdChapter, true);
				_curStageProgress = 0;
				// Map progress is reported as 1 on completion, after the stage index has wrapped
				// to 0.
				PlayerDataManager.Instance.UpdateMapStage(_chapterDetail.IdChapter, 1);
			}
			else
			{
				RecordRoutineBattleEvent(isWin, record);
				// Reports the fraction before the increment. With 5 stages, winning index 1
				// reports 1/4 = 0.25 and moves to index 2.
				PlayerDataManager.Instance.UpdateMapStage(_chapterDetail.IdChapter, _curStageProgress / ((float)_curStageMaxProgress - 1));
				_curStageProgress++;
			}
		}
		else
		{
			// The payload is a tuple of chapter id and show team index.
			EventManager.Instance.InvokeEvent(EventType.FarmStageFail,
			(_chapterDetail.IdChapter, _showTeamIndex));
			RecordRoutineBattleEvent(isWin, record);
			_curStageProgress = 0; // 失败后从第一小关从新开始
		}
	}

	public override async Cysharp.Threading.Tasks.UniTask PlayPostBattleResult(BattleResult result, BattleRecord record, System.Threading.CancellationToken cancellationToken = default)
	{
		await HandlePostBattleResult(result.Win, record, cancellationToken);
	}

	/// <summary>
	/// Runs after ProcessBattleData, so progress 0 after a win means the last stage was just
	/// cleared. Only then do the victory sound and animation play; wins on intermediate stages play
	/// nothing here.
	/// </summary>
	private async Cysharp.Threading.Tasks.UniTask HandleBattleResult(bool isWin, BattleRecord record, System.Threading.CancellationToken cancellationToken = default)
	{
		PanelBattle panel = GetPanelBattle();
		if (isWin)
		{
			if (_curStageProgress == 0)
			{
				AudioManager.Instance.PlayBattleEffect("Audio/Effect/victory", _showTeamIndex, 1f);
				await panel.PlayBattleAnim("BattleWin");
			}
		}
		else
		{
			await panel.PlayBattleAnim("BattleLose");
			cancellationToken.ThrowIfCancellationRequested();
		}
	}

	/// <summary>
	/// Chest and reward animations play only after a map completion, while BattleEnd plays after
	/// every result, win or loss.
	/// </summary>
	private async Cysharp.Threading.Tasks.UniTask HandlePostBattleResult(bool isWin, BattleRecord record, System.Threading.CancellationToken cancellationToken = default)
	{
		PanelBattle panel = GetPanelBattle();
		if (isWin)
		{
			if (_curStageProgress == 0)
			{
				AudioManager.Instance.PlayBattleEffect("Audio/Effect/chest_open", _showTeamIndex, 1f);
				await panel.PlayBattleAnim("RewardOpen");
				cancellationToken.ThrowIfCancellationRequested();
				await panel.PlayEndDropRewardAnim();
				cancellationToken.ThrowIfCancellationRequested();
				await panel.PlayBattleAnim("ShowReward");
				cancellationToken.ThrowIfCancellationRequested();
				await panel.PlayBattleRewardAnim();
				cancellationToken.ThrowIfCancellationRequested();
			}
		}
		await panel.PlayBattleAnim("BattleEnd");
		cancellationToken.ThrowIfCancellationRequested();
	}

	public override ContinueBattleStatus GetContinueBattle()
	{
		// Returns Stop only when progress reaches the stage count.
		if (_curStageProgress >= _curStageMaxProgress)
		{
			return ContinueBattleStatus.Stop;
		}
		else
		{
			return ContinueBattleStatus.Continue;
		}
	}

	/// <summary>
	/// Reads the entry at _curStageProgress, so it must run before progress changes. Enemy ids are
	/// collected only on a win; a loss sends an empty list.
	/// </summary>
	private void RecordRoutineBattleEvent(bool isWin, BattleRecord record)
	{
		List<int> enemyIds = new List<int>();
		if (isWin)
		{
			cfg.Fighter.Team team = _chapterDetail.EnemyIDAndLevel[_curStageProgress];
			cfg.Fighter.EnemyDetail enemyDetail = LubanManager.Instance.GetEnemyDetail(team.Id);
			enemyIds.Add(enemyDetail.Enemy1ID);
			enemyIds.Add(enemyDetail.Enemy2ID);
			enemyIds.Add(enemyDetail.Enemy3ID);
			enemyIds.Add(enemyDetail.Enemy4ID);
		}
		EventManager.Instance.InvokeEvent(EventType.OnStageCompleted,
			new Dictionary<string, object>()
			{
				{ "IsWin", isWin },
				{ "Stage", _chapterDetail.IdChapter },
				{ "IsBoss", false },
				{ "StageIndex", _curStageProgress },
				{ "EnemyId", enemyIds },
				{ "Record", record },
				{ "TeamIndex", _currentTeamIndex }
			});
	}

	/// <summary>
	/// _bossDetail is left as is; SetData reloads it.
	/// </summary>
	private void Reset()
	{
		ResetProgress();
		_chapterDetail = null;
		_currentTeamIndex = -1;
	}

	/// <summary>
	/// Only the current team receives experience, whereas the hell run rewards every selected team.
	/// </summary>
	private void AddExpToTeam(long exp)
	{
		List<string> teamMemberIds = FighterManager.Instance.GetTeam(_currentTeamIndex.ToString())?.TeamMembersId;
		if (teamMemberIds == null)
		{
			return;
		}
		foreach (string teamMemberId in teamMemberIds)
		{
			FighterManager.Instance.GetFighter(teamMemberId)?.AddExperience(exp, true);
		}
	}

	private void RecordEnterStage()
	{
		EventManager.Instance.InvokeEvent(EventType.OnEnterStage,
			new Dictionary<string, object>()
			{
				{ "Stage", _chapterDetail.IdChapter }
			});
		PlayerDataManager.Instance.EnterMap(_chapterDetail.IdChapter);
	}

	private void HandleItemDrop(FighterEntity entity, int teamIndex)
	{
		// 必须先判断是否掉落，才能摄取目标
		if (!EquipAttrProbCalculator.IsRandomGreaterThan(0.15f))
		{
			return;
		}

		// Of the drops that pass the first roll, about three in four give a material and the rest
		// give equipment.
		if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.75f)
		{
			// 掉落物品（材料）
			if (_chapterDetail.RewardDropMaterial == null || _chapterDetail.RewardDropMaterial.Count == 0)
			{
				return;
			}

			float totalWeight = 0;
			foreach (var itemReward in _chapterDetail.RewardDropMaterial)
			{
				totalWeight += itemReward.Weight;
			}

			// When every weight is zero, the drop ends without rolling over an empty range.
			if (totalWeight == 0)
			{
				return;
			}

			// Weighted pick: with weights 1 and 3 the total is 4, and a roll of 2.5 passes the
			// first item (accumulated 1) and stops at the second (accumulated 4). A zero-weight
			// item can never be chosen, because it does not raise the accumulated total.
			float randomValue = UnityEngine.Random.Range(0, totalWeight);

			// 根据随机值找到相应的物品
			float accumulatedWeight = 0;
			foreach (var itemReward in _chapterDetail.RewardDropMaterial)
			{
				accumulatedWeight += itemReward.Weight;
				if (randomValue < accumulatedWeight)
				{
					// 掉落此物品
					ItemManager.Instance.AddItem(itemReward.Id, 1, true);
					// The display goes to the panel for the team index passed with the event,
					// which need not be _showTeamIndex.
					GetTeamPanelBattle(teamIndex)?.OnFighterDropItemExternal(entity, itemReward.Id);
					return;
				}
			}
		}
		else
		{
			// 掉落装备
			if (_chapterDetail.RewardDropEquipment == null || _chapterDetail.RewardDropEquipment.Count == 0)
			{
				return;
			}

			// 计算所有物品的总权重
			float totalWeight = 0;
			foreach (var itemReward in _chapterDetail.RewardDropEquipment)
			{
				totalWeight += itemReward.Weight;
			}

			if (totalWeight == 0)
			{
				return;
			}

			// 生成一个随机数，范围从0到总权重之间
			float randomValue = UnityEngine.Random.Range(0, totalWeight);

			// 根据随机值找到相应的物品
			float accumulatedWeight = 0;
			foreach (var itemReward in _chapterDetail.RewardDropEquipment)
			{
				accumulatedWeight += itemReward.Weight;
				if (randomValue < accumulatedWeight)
				{
					// 掉落此物品
					int level = _chapterDetail.ChapLevel;
					int rarity = EquipAttrProbCalculator.SelectIndexByWeight(_chapterDetail.RewardEqRarity);
					EquipmentObject equipmentObject = new EquipmentObject(itemReward.Id, level, rarity);
					ItemManager.Instance.AddEquipment(equipmentObject, true);
					GetTeamPanelBattle(teamIndex)?.OnFighterDropEquipmentExternal(entity, equipmentObject);
					return;
				}
			}
		}
	}

	/// <summary>
	/// 获取当前战斗关卡 ID
	/// </summary>
	/// <returns>当前战斗关卡 ID，如果没有则返回 0</returns>
	public int GetCurrentBattleChapter()
	{
		return _chapterDetail?.IdChapter ?? 0;
	}
}
