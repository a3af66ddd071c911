using cfg.Combat;
using FairyGUI;

public partial class PlayerSkillWindow
{
	/// <summary>
	/// A window without the top part (icon, name and group).
	/// </summary>
	public PlayerSkillWindow(GComponent comp) : this(comp, false)
	{
	}

	/// <summary>
	/// Fills the popup for the player battle skill skillIndex (a BattleBuff id). With a showTeam
	/// whose loaded skill is this one, the uses left and the cooldown left are shown; otherwise the
	/// configured values. A cooldown or duration of 0 hides its line.
	/// </summary>
	private void RefreshMenu(int skillIndex, int showTeam)
	{
		BattleBuffDetail detail = LubanManager.Instance.GetBattleBuffDetail(skillIndex);
		if (detail == null)
		{
			return;
		}

		if (_isTop)
		{
			var iconLoader = _iconComp.GetChild("icon")?.asLoader;
			if (iconLoader != null)
			{
				iconLoader.url = UIPackage.GetItemURL("MainPackage", detail.IconPath);
			}
			_nameText.text = LanguageManager.Instance.GetText(detail.NameKey);
			// 开局技能(3) / 被动技能(4) / 主动技能
			int group = detail.BuffType.Contains(3) ? 3 : detail.BuffType.Contains(4) ? 4 : 0;
			_groupText.text = LanguageManager.Instance.GetText("PlayerSkill/Group" + group);
		}

		_descText.text = LanguageManager.Instance.GetText(detail.DescKey);

		var manager = PlayerBattleSkillManager.Instance;
		var teamSkill = showTeam >= 0 && showTeam < 3 ? manager.GetCurrentSkills(showTeam) : null;
		bool isTeamSkill = teamSkill != null && teamSkill.SkillId == detail.RegionID;

		_useTimeText.text = isTeamSkill
			? $"{manager.GetRemainingCount(showTeam)}/{detail.UseCount}"
			: detail.UseCount.ToString();

		bool hasCd = detail.CdTime > 0;
		_refreshText.visible = hasCd;
		_refreshImage.visible = hasCd;
		if (hasCd)
		{
			float remaining = isTeamSkill ? manager.GetRemainingCooldown(showTeam) : 0f;
			_refreshText.text = remaining > 0
				? $"{remaining:0.#}s/{detail.CdTime:0.#}s"
				: $"{detail.CdTime:0.#}s";
		}

		bool hasDuration = detail.BuffTime > 0;
		_durationText.visible = hasDuration;
		_durationImage.visible = hasDuration;
		if (hasDuration)
		{
			_durationText.text = $"{detail.BuffTime:0.#}s";
		}
	}
}
