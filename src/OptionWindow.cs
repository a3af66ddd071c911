/*
 * A pooled confirm/cancel dialog. The constructor centres the component, and RefreshMessage
 * rebinds both buttons each time the dialog is used. Either click runs its optional callback, then
 * hides the menu and hands this instance back to UIManager's pool.
 */
using System;
using FairyGUI;
using UnityEngine;

public class OptionWindow : Window
{
	public OptionWindow(GComponent com)
	{
		menu = com;
		contentPane = com;
		contentPane.SetPivot(0.5f, 0.5f);
		// Subtracting half the size puts the pane's centre at (960, 490). For example, a 400×200
		// pane gets x=760 and y=390.
		contentPane.SetXY(960 - 0.5f * contentPane.width, 490 - 0.5f * contentPane.height);
		Start();
	}

	private void Start()
	{
		_contentText = menu.GetChild("Text_Content").asRichTextField;
		_confirmBtn = menu.GetChild("Button_Confirm").asButton;
		_cancelBtn = menu.GetChild("Button_Cancel").asButton;
	}

	public void RefreshMessage(string str, Action confirmCb = null, Action cancelCb = null)
	{
		_contentText.text = str;
		// Clearing first stops handlers left from an earlier use of a pooled window from firing as
		// well.
		_confirmBtn.onClick.Clear();
		_confirmBtn.onClick.Add(() => OnClickConfirm(confirmCb));
		_cancelBtn.onClick.Clear();
		_cancelBtn.onClick.Add(() => OnClickCancel(cancelCb));
	}

	private void OnClickConfirm(Action confirmAction)
	{
		if (confirmAction != null) { confirmAction(); }
		ReturnToPool();
	}

	private void OnClickCancel(Action cancelAction)
	{
		if (cancelAction != null) { cancelAction(); }
		ReturnToPool();
	}

	public void ReturnToPool()
	{
		menu.visible = false;
		UIManager.Instance.ReturnOptionWindowToPool(this);
	}

	public GComponent menu;

	private GRichTextField _contentText;

	private GButton _confirmBtn;

	private GButton _cancelBtn;
}
