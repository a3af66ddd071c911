/*
 * A skill tooltip popup. The constructor caches the child widgets. Either ShowWindow overload
 * fills them through RefreshMenu for the given skill index and team, then GRoot shows the menu as
 * a popup near the parent.
 */
using FairyGUI;

public partial class PlayerSkillWindow : Window
{
	public PlayerSkillWindow(GComponent comp, bool isTop)
	{
		menu = comp;
		_isTop = isTop;
		InitComponent(isTop);
	}

	private void InitComponent(bool isTop = false)
	{
		_descText = menu.GetChild("Text_Desc").asTextField;
		_isTop = isTop;
		// Only the top variant has icon, name and group children; otherwise those three fields
		// stay null.
		if (isTop)
		{
			_iconComp = menu.GetChild("Comp_Icon").asCom;
			_nameText = menu.GetChild("Text_Name").asTextField;
			_groupText = menu.GetChild("Text_Group").asTextField;
		}

		_useTimeText = menu.GetChild("Text_UseTime").asTextField;
		_refreshText = menu.GetChild("Text_Refresh").asTextField;
		_durationText = menu.GetChild("Text_Duration").asTextField;
		_refreshImage = menu.GetChild("Image_Refresh").asImage;
		_durationImage = menu.GetChild("Image_Duration").asImage;
	}

	public void ShowWindow(int skillIndex, GComponent parent = null, int showTeam = -1)
	{
		RefreshMenu(skillIndex, showTeam);
		GRoot.inst.ShowPopup(menu, parent);
	}
	
	/// <summary>
	/// Mirrors the overload above so that a GLoader can anchor the popup.
	/// </summary>
	public void ShowWindow(int skillIndex, GLoader parent = null, int showTeam = -1)
	{
		RefreshMenu(skillIndex, showTeam);
		GRoot.inst.ShowPopup(menu, parent);
	}

	public GComponent menu;

	private GComponent _iconComp;

	private GTextField _nameText;

	private GTextField _groupText;

	private GTextField _descText;

	private GTextField _useTimeText;

	private GTextField _refreshText;

	private GTextField _durationText;

	private GImage _refreshImage;

	private GImage _durationImage;

	private bool _isTop;
}
