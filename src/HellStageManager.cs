/*
 * Runs a hell chapter as a gauntlet. The player's selected teams fight the chapter's enemy teams
 * in order: a win moves on to the next enemy team, and a loss sends in the next own team. SetData
 * resets both counters and builds the first pairing. ProcessBattleData must run before
 * PlayBattleResult and GetContinueBattle, because those read the counters it advances. Enemy state
 * carries between fights through _previousEnemyTeam and the objects in _currentEnemyTeam, and own
 * state through the shared FighterObject instances. Clearing every enemy team grants experience
 * and rewards and marks the chapter complete.
 */
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
using System;
using System.Collections.Generic;

public class HellStageManager : BaseStageManager
{
	/// <summary>
	/// Ordered ids of the selected teams; _ownTeamNum indexes into it to pick the team now
	/// fighting.
	/// </summary>
	private List<int> _currentTeamIds = new List<int>();

	/// <summary>
	/// Number of own teams already beaten, which is also the index of the team now fighting.
	/// </summary>
	private int _ownTeamNum;
	/// <summary>
	/// Number of enemy teams already beaten, which is also the index into EnemyTeam of the team now
	/// fighting.
	/// </summary>
	private int _enemyTeamNum;
	/// <summary>
	/// Count of enemy teams in the chapter; it also caps how many own teams may fight. For example,
	/// with 3 enemy teams and 4 own teams, the fourth team never enters.
	/// </summary>
	private int _maxTeamNum;
	private List<FighterObject> _currentEnemyTeam = new List<FighterObject>();
	/// <summary>
	/// Read by BuildHellEnemyTeam for the next team and then replaced by it; after a win it holds
	/// the post-battle health written by SyncEnemyEntityHealthToPreviousTeam.
	/// </summary>
	private List<FighterObject> _previousEnemyTeam;
	private cfg.Fighter.ChapterDetail _chapterDetail;
	private cfg.Fighter.ChapterHellDetail _hellDetail;

	// 初始化 StageManger
	public override void SetData(int showTeamIndex, int chapterIndex, List<int> teamIds)
	{
		// Reset zeroes both counters, so the first team id and EnemyTeam[0] open the run; teamIds
		// and EnemyTeam must each hold at least one entry for the indexing at the end of this
		// method.
		Reset();
		_showTeamIndex = showTeamIndex;
		_chapterDetail = LubanManager.Instance.GetChapterDetail(chapterIndex);
		_hellDetail = LubanManager.Instance.GetChapterHellDetail(chapterIndex);
		// Copied, so later changes to the caller's list do not shift which team _ownTeamNum points
		// at.
		_currentTeamIds = new List<int>(teamIds);

		_maxTeamNum = _hellDetail.EnemyTeam.Count;

        _curFighterTeams.Clear();
		// Health and mana are set to NaN for every member of every selected team, not only the
		// first, before any fight takes place.
		foreach (int teamId in teamIds)
		{
			FighterTeam team = FighterManager.Instance.GetTeam(teamId.ToString());
			if (team != null)
			{
				foreach (string teamMemberId in team.TeamMembersId)
				{
					FighterObject fighterObject = FighterManager.Instance.GetFighter(teamMemberId);
					if (fighterObject != null)
					{
						fighterObject.Health = float.NaN;
						fighterObject.Mana = float.NaN;
					}
				}
			}
		}

		// Only the team at index 0 is loaded here; later teams are loaded by HandleBattleData
		// after each loss.
		_curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);
		_currentEnemyTeam = BuildHellEnemyTeam(_enemyTeamNum);
	}

	// 根据 StageType 来生成对应的敌人并放置
	public override void SpawnFighters()
	{
		SpawnFighterManager.Instance.SpawnAllFighters(_curFighterTeams, _currentEnemyTeam, _showTeamIndex);
		// curTeam is dereferenced, so the id at _ownTeamNum must resolve to a team in
		// FighterManager.
		FighterTeam curTeam = FighterManager.Instance.GetTeam(_currentTeamIds[_ownTeamNum].ToString());
		PlayerBattleSkillManager.Instance.Initialize(_showTeamIndex, curTeam.PlayerSkillId, _currentTeamIds[_ownTeamNum]);
		EnemyBattleSkillManager.Instance.Initialize(_showTeamIndex, _chapterDetail.IdChapter);
	}

	// 根据 StageType 来更新 StageInfo 的显示内容
	public override void SetUIInfo()
	{
		// OwnTeamId falls back to 0 once _ownTeamNum has passed the last usable team, which is the
		// case when HandleBattleResult refreshes the UI after the final loss.
		StageInfo info = new StageInfo()
		{
			Chapter = _chapterDetail.IdChapter,
			DisplayText = $"{_chapterDetail.Area} - {_chapterDetail.Section} - Hell",
			Progress = -1,
			Status = 1,
			MaxTeam = _maxTeamNum,
			LeftTeamNum = _ownTeamNum,
			RightTeamNum = _enemyTeamNum,
			OwnTeamId = _ownTeamNum >= _maxTeamNum || _ownTeamNum >= _currentTeamIds.Count ? 0 : _currentTeamIds[_ownTeamNum],
			ShowTeamIndex = _showTeamIndex,
			StageType = StageManagerType.Hell,
			Area = _chapterDetail.Area,
			Section = _chapterDetail.Section
		};

		GetPanelBattle().SetStageUIExternal(info);
		BackgroundManager.Instance.SetBackground(_showTeamIndex, info.Chapter);
	}

	// 根据 StageType 来更新掉落的展示
	public override void SetDropItem()
	{
	}

	public override async Cysharp.Threading.Tasks.UniTask PlayStartAnim()
	{
		// Both counters are zero only before the first fight, so the full start animation plays
		// once per run and every later fight uses the repeat animation.
		if (_ownTeamNum == 0 && _enemyTeamNum == 0)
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

	public override ContinueBattleStatus GetContinueBattle()
	{
		// Own teams run out when either the id list or _maxTeamNum is exhausted. Example: with 3
		// enemy teams and 2 own teams, two losses take _ownTeamNum to 2, 2 < 2 is false, and the
		// result is Stop.
		bool canOwnContinue = _ownTeamNum < _maxTeamNum && _ownTeamNum < _currentTeamIds.Count;
		bool canEnemyContinue = _enemyTeamNum < _maxTeamNum;

		if (!canOwnContinue || !canEnemyContinue)
		{
			return ContinueBattleStatus.Stop;
		}
		else
		{
			return ContinueBattleStatus.Continue;
		}
	}

	/// <summary>
	/// enemyTeamNum must be a valid index into EnemyTeam; the entry supplies the enemy detail id
	/// and the level shared by all four slots.
	/// </summary>
	private List<FighterObject> BuildHellEnemyTeam(int enemyTeamNum)
	{
		cfg.Fighter.ChapterHellDetail hellDetail = _hellDetail;
		List<FighterObject> resultList = new List<FighterObject>();

		cfg.Fighter.Team teamConfig = hellDetail.EnemyTeam[enemyTeamNum];
		cfg.Fighter.EnemyDetail enemyDetail = LubanManager.Instance.GetEnemyDetail(teamConfig.Id);

		int talent = enemyDetail.Talent;
		int equipRarity = enemyDetail.EquipRarity;
		// The first enemy team gets null, so a _previousEnemyTeam left from an earlier run is
		// never handed to AddEnemyToTeam; later teams receive the list built before them.
		List<FighterObject> carryOverHealthList = enemyTeamNum == 0 ? null : _previousEnemyTeam;

		// Each slot takes only the first passive equipment id from its list, or 0 when that list
		// is empty.
		AddEnemyToTeam(resultList, enemyDetail.Enemy1ID, teamConfig.Level, enemyDetail.EquipPasssive1ID.Count > 0 ? enemyDetail.EquipPasssive1ID[0] : 0, enemyDetail.Equip1ID, talent, equipRarity, 0f, carryOverHealthList, 0);
		AddEnemyToTeam(resultList, enemyDetail.Enemy2ID, teamConfig.Level, enemyDetail.EquipPasssive2ID.Count > 0 ? enemyDetail.EquipPasssive2ID[0] : 0, enemyDetail.Equip2ID, talent, equipRarity, 0f, carryOverHealthList, 1);
		AddEnemyToTeam(resultList, enemyDetail.Enemy3ID, teamConfig.Level, enemyDetail.EquipPasssive3ID.Count > 0 ? enemyDetail.EquipPasssive3ID[0] : 0, enemyDetail.Equip3ID, talent, equipRarity, 0f, carryOverHealthList, 2);
		AddEnemyToTeam(resultList, enemyDetail.Enemy4ID, teamConfig.Level, enemyDetail.EquipPasssive4ID.Count > 0 ? enemyDetail.EquipPasssive4ID[0] : 0, enemyDetail.Equip4ID, talent, equipRarity, 0f, carryOverHealthList, 3);

		// The same list is returned into _currentEnemyTeam, so health written through either field
		// lands on the same objects.
		_previousEnemyTeam = resultList;

		return resultList;
	}

	public override void ProcessBattleData(BattleResult battleResult, BattleRecord record)
	{
		HandleBattleData(battleResult, record);
	}

	public override async Cysharp.Threading.Tasks.UniTask PlayBattleResult(BattleResult battleResult, BattleRecord record, System.Threading.CancellationToken cancellationToken = default)
	{
		await HandleBattleResult(battleResult, record, cancellationToken);
	}

	private void HandleBattleData(BattleResult battleResult, BattleRecord record)
	{
		bool isWin = battleResult.Win;
		// Called before any counter changes, so on a win it reports the enemy team just beaten and
		// that fight's StageIndex.
		RecordHellBattleEvent(isWin, record);
		if (isWin)
		{
			ClearRewardUI();
			// 胜利后，将敌方的生命值同步为战后状态
			SyncEnemyEntityHealthToPreviousTeam(battleResult.Enemies);
			// Stays null when this was the last enemy team; otherwise the next build below
			// replaces it.
			_currentEnemyTeam = null;
			_enemyTeamNum++;
			if (_enemyTeamNum < _maxTeamNum) // 未通关
			{
				UpdateFighterObjects(fighterEntities: battleResult.Fighters);
				// 将结算后的血量同步回 _curFighterTeams
				SyncFighterEntityHealthToObjects(battleResult.Fighters);
				// Built after the sync above, so the next team reads the beaten team's post-battle
				// state from _previousEnemyTeam.
				_currentEnemyTeam = BuildHellEnemyTeam(_enemyTeamNum);
			}
			else // 通关
			{
				HandleHellWin();
			}
		}
		else
		{
			// After a loss the enemy team is not rebuilt, and its objects take the post-battle
			// enemy health, so the next own team faces the enemies as they were left. Own objects
			// are updated while _curFighterTeams still holds the losing team.
			UpdateFighterObjects(battleResult.Fighters, battleResult.Enemies);
			_ownTeamNum++;
			// When no team is left, _curFighterTeams keeps the beaten team and GetContinueBattle
			// returns Stop.
			if (_ownTeamNum < _maxTeamNum && _ownTeamNum < _currentTeamIds.Count)
			{
				_curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);
			}
		}
	}

	/// <summary>
	/// Copies health, mana and death state from battle entities onto objects in _previousEnemyTeam
	/// with the same id. Entities without a match are ignored, and nothing happens when either list
	/// is null.
	/// </summary>
	private void SyncEnemyEntityHealthToPreviousTeam(List<FighterEntity> enemies)
	{
		if (enemies == null || _previousEnemyTeam == null)
		{
			return;
		}
		foreach (FighterEntity enemy in enemies)
		{
			if (enemy == null || !enemy)
			{
				continue;
			}
			FighterObject matchedObj = _previousEnemyTeam.Find(x => x.id == enemy.Id);
			if (matchedObj != null)
			{
				matchedObj.Health = enemy.Health;
				matchedObj.Mana = enemy.Mana;
				matchedObj.isDead = enemy.IsDead();
			}
		}
	}

	/// <summary>
	/// Same copy against _curFighterTeams: null entries and entities whose id matches no object are
	/// skipped.
	/// </summary>
	private void SyncFighterEntityHealthToObjects(List<FighterEntity> entities)
	{
		if (entities == null)
		{
			return;
		}
		foreach (FighterEntity entity in entities)
		{
			if (entity == null || !entity)
			{
				continue;
			}
			FighterObject matchedObj = _curFighterTeams.Find(x => x.id == entity.Id);
			if (matchedObj != null)
			{
				matchedObj.Health = entity.Health;
				matchedObj.Mana = entity.Mana;
				matchedObj.isDead = entity.IsDead();
			}
		}
	}

	/// <summary>
	/// Runs after ProcessBattleData. _enemyTeamNum at _maxTeamNum means every enemy team is
	/// cleared, and an exhausted own counter means the run is lost. A cancellation check after each
	/// await stops the sequence between animations.
	/// </summary>
	private async Cysharp.Threading.Tasks.UniTask HandleBattleResult(BattleResult battleResult, BattleRecord record, System.Threading.CancellationToken cancellationToken = default)
	{
		bool isWin = battleResult.Win;
		PanelBattle panel = GetPanelBattle();
		if (isWin)
		{
			if (_enemyTeamNum >= _maxTeamNum) // 通关
			{
				SetUIInfo();
				AudioManager.Instance.PlayBattleEffect("Audio/Effect/victory", _showTeamIndex, 1f);
				await panel.PlayBattleAnim("BossWin");
				cancellationToken.ThrowIfCancellationRequested();
				await panel.PlayBattleAnim("BossReward");
				cancellationToken.ThrowIfCancellationRequested();
				panel.StartAutoPlayWaitTimerExternal();
			}
			else // 未通关
			{
				await panel.PlayBattleAnim("BattleEnd");
				cancellationToken.ThrowIfCancellationRequested();
			}
		}
		else
		{
			if (_ownTeamNum >= _maxTeamNum || _ownTeamNum >= _currentTeamIds.Count) // 失败
			{
				SetUIInfo();
				await panel.PlayBattleAnim("BossLose");
				cancellationToken.ThrowIfCancellationRequested();
			}
			else
			{
				await panel.PlayBattleAnim("BattleEnd");
				cancellationToken.ThrowIfCancellationRequested();
			}
		}
	}

	/// <summary>
	/// Experience goes to every selected team, rewards are rolled and shown, and then the chapter
	/// is recorded as complete.
	/// </summary>
	private void HandleHellWin()
	{
		AddExpToTeams(_hellDetail.ExpReward);
		HandleHellReward();
		PlayerDataManager.Instance.CompleteStageHell(_hellDetail.IdChapter);
	}

	private void HandleHellReward()
	{
		// Keyed by item id, so two successful entries for the same id show as one summed amount.
		Dictionary<int, double> materialRewards = new Dictionary<int, double>();
		List<EquipmentObject> equipRewards = new List<EquipmentObject>();

		foreach (var reward in _hellDetail.RewardListMaterial)
		{
			if (CheckSuccess(reward.Probability))
			{
				// 战斗系列奖励物品默认翻倍
				ItemManager.Instance.AddItem(reward.Id, reward.Num, true);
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

		int equipLevelPre = _hellDetail.ChapLevel;
		foreach (var reward in _hellDetail.RewardEquipment)
		{
			if (EquipAttrProbCalculator.IsRandomGreaterThan(reward.Probability))
			{
				for (int i = 0; i < reward.Num; i++)
				{
					int rarity = EquipAttrProbCalculator.SelectIndexByWeight(_hellDetail.RewardEqRarity);
					EquipmentObject equipObj = new EquipmentObject(reward.Id, equipLevelPre, rarity);
					{ ItemManager.Instance.AddEquipment(equipObj, true); }
					equipRewards.Add(equipObj);
				}
			}
		}
		int equipLevelPost = _hellDetail.ChapLevel;
		// The next chapter id is capped at 12; if no hell detail exists for it, the post level
		// stays at the current ChapLevel. For example, chapter 5 looks up chapter 6 and shows its
		// ChapLevel.
		int postChapterId = System.Math.Min(_hellDetail.IdChapter + 1, 12);
		cfg.Fighter.ChapterHellDetail nextHellDetail = LubanManager.Instance.GetChapterHellDetail(postChapterId);
		if (nextHellDetail != null)
		{
			equipLevelPost = nextHellDetail.ChapLevel;
		}

		BattleReward battleReward = new BattleReward()
		{
			MaterialRewards = materialRewards,
			EquipRewards = equipRewards,
			Mode = (int)PanelBattle.BattleMode.Hell,
			EquipPreLevel = equipLevelPre,
			EquipPostLevel = equipLevelPost,
		};
		// The panel is found by _showTeamIndex, and the update is skipped when none is returned.
		GetTeamPanelBattle(_showTeamIndex)?.SetBattleRewardUIExternal(battleReward);
	}

	private void RecordHellBattleEvent(bool isWin, BattleRecord record)
	{
		List<int> enemyIds = new List<int>();
		if (isWin)
		{
			cfg.Fighter.Team team = _hellDetail.EnemyTeam[_enemyTeamNum];
			cfg.Fighter.EnemyDetail enemyDetail = LubanManager.Instance.GetEnemyDetail(team.Id);
			enemyIds.Add(enemyDetail.Enemy1ID);
			enemyIds.Add(enemyDetail.Enemy2ID);
			enemyIds.Add(enemyDetail.Enemy3ID);
			enemyIds.Add(enemyDetail.Enemy4ID);
		}

		// After logging, an out-of-range counter is clamped to the last team index, so the
		// TeamIndex lookup below reads a listed team; the clamp stays in the field.
		if (_ownTeamNum >= _currentTeamIds.Count || _ownTeamNum < 0)
		{
			UnityEngine.Debug.LogError($"Own Team num error: {_ownTeamNum} {record.ToString()}");
			_ownTeamNum = _currentTeamIds.Count - 1;
		}

		EventManager.Instance.InvokeEvent(EventType.OnStageCompleted,
			new Dictionary<string, object>()
			{
				{ "IsWin", isWin },
				{ "Stage", _hellDetail.IdChapter },
				{ "IsBoss", false },
				{ "IsHell", true },
				{ "StageIndex", _enemyTeamNum },
				{ "EnemyId", enemyIds },
				{ "Record", record },
				{ "TeamIndex", _currentTeamIds[_ownTeamNum] }
			});
	}

	/// <summary>
	/// _chapterDetail and _previousEnemyTeam are not cleared here; SetData overwrites the former
	/// right after.
	/// </summary>
	private void Reset()
	{
		ResetProgress();
		_showTeamIndex = -1;
		_hellDetail = null;
		_currentTeamIds.Clear();
		_ownTeamNum = 0;
		_enemyTeamNum = 0;
		_maxTeamNum = 0;
	}

	private void AddExpToTeams(long exp)
	{
		foreach (int teamNum in _currentTeamIds)
		{
			List<string> teamMemberIds = FighterManager.Instance.GetTeam(teamNum.ToString())?.TeamMembersId;
			if (teamMemberIds == null)
			{
				continue;
			}
			foreach (string teamMemberId in teamMemberIds)
			{
				FighterManager.Instance.GetFighter(teamMemberId)?.AddExperience(exp, true);
			}
		}
	}

	/// <summary>
	/// The team id must resolve, since the team is dereferenced; members without a fighter object
	/// are left out.
	/// </summary>
	private List<FighterObject> GetTeamFighters(int teamNum)
	{
		List<FighterObject> teamFighter = new List<FighterObject>();
		foreach (string memberId in FighterManager.Instance.GetTeam(teamNum.ToString()).TeamMembersId)
		{
			FighterObject fighterObject = FighterManager.Instance.GetFighter(memberId);
			if (fighterObject != null)
			{
				teamFighter.Add(fighterObject);
			}
		}
		return teamFighter;
	}

	/// <summary>
	/// Matches entities by id against _curFighterTeams and _currentEnemyTeam and copies health,
	/// mana and death state; every entity is expected to have a match. Pass null for a side to skip
	/// it.
	/// </summary>
	private void UpdateFighterObjects(List<FighterEntity> fighterEntities = null, List<FighterEntity> enemyEntities = null)
	{
		if (fighterEntities != null)
		{
			foreach (FighterEntity fighter in fighterEntities)
			{
				FighterObject fighterObject = _curFighterTeams.Find(x => x.id == fighter.Id);
				fighterObject.Health = fighter.Health;
				fighterObject.Mana = fighter.Mana;
				fighterObject.isDead = fighter.IsDead();
			}
		}
		if (enemyEntities != null)
		{
			foreach (FighterEntity enemy in enemyEntities)
			{
				FighterObject enemyObject = _currentEnemyTeam.Find(x => x.id == enemy.Id);
				enemyObject.Health = enemy.Health;
				enemyObject.Mana = enemy.Mana;
				enemyObject.isDead = enemy.IsDead();
			}
		}
	}

	/// <summary>
	/// Sends empty material and equipment collections to the panel found for the team id at
	/// _ownTeamNum.
	/// </summary>
	private void ClearRewardUI()
	{
		BattleReward nullBattleReward = new BattleReward()
		{
			MaterialRewards = new Dictionary<int, double>(),
			EquipRewards = new List<EquipmentObject>()
		};
		GetTeamPanelBattle(_currentTeamIds[_ownTeamNum])?.SetBattleRewardUIExternal(nullBattleReward);
	}

	/// <summary>
	/// 获取当前混沌关卡 ID
	/// </summary>
	/// <returns>混沌关卡 ID，如果没有则返回 0</returns>
	public int GetCurrentBattleChapter()
	{
		return _hellDetail?.IdChapter ?? 0;
	}
}
