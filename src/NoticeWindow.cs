/*
 * Wraps a FairyGUI component as a notice popup. The constructor adopts the component as the
 * content pane at the origin and wires its buttons once. ShowMessage and ShowEndMessage then
 * switch the Status controller and replay the Show transition. Both close buttons go back through
 * UIManager.
 */
using FairyGUI;
using UnityEngine;

public class NoticeWindow : Window
{
	public NoticeWindow(GComponent com)
	{
		menu = com;
		contentPane = com;
		contentPane.SetXY(0, 0);
		Start();
	}

	private void Start()
	{
		_contentText = menu.GetChild("Text_Desc").asTextField;
		menu.GetChild("closeButton").asButton.onClick.Add(() => UIManager.Instance.HideNoticeWindow());
		menu.GetChild("btn_close").asButton.onClick.Add(() => UIManager.Instance.HideNoticeWindow());
		menu.GetChild("Btn_WishList").asButton.onClick.Add(OpenWishList);
		_showTransition = menu.GetTransition("Show");
		_statusController = menu.GetController("Status");
	}

	public void ShowMessage(string str)
	{
		_contentText.text = str;


		_statusController.selectedIndex = 0;
		_showTransition.Play();
	}
	
	public void ShowEndMessage()
	{
		// Index 1 leaves the earlier text in place; only the controller state and the animation
		// change.
		_statusController.selectedIndex = 1;
		_showTransition.Play();
	}

	private void OpenWishList()
	{
		Application.OpenURL("https://store.steampowered.com/app/4282780?utm_source=Demo");
	}

	public GComponent menu;

	private GTextField _contentText;

	private Controller _statusController;

	private Transition _showTransition;
}
