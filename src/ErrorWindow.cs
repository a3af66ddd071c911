/*
 * A centred error dialog whose text and one-shot close callback are replaced by RefreshMessage.
 * Its close button hides it through UIManager and then runs the callback.
 */
using System;
using FairyGUI;

public class ErrorWindow : Window
{
    public GComponent menu;
    private GRichTextField _contentText;
    private Action _onClose;

    public ErrorWindow(GComponent com)
    {
        menu = com;
        contentPane = com;
        contentPane.SetPivot(0.5f, 0.5f);
        // Places the pane's centre at (960, 490).
        contentPane.SetXY(960 - 0.5f * contentPane.width, 490 - 0.5f * contentPane.height);
        Start();
    }

    private void Start()
    {
        _contentText = menu.GetChild("Text_Content").asRichTextField;
        // The callback is cleared after running, so a later close with no new RefreshMessage runs
        // nothing.
        menu.GetChild("closeButton").asButton.onClick.Add(() =>
        {
            UIManager.Instance.HideErrorWindow();
            _onClose?.Invoke();
            _onClose = null;
        });
    }

    // Reset window Content and close action
    public void RefreshMessage(string str, Action onClose = null)
    {
        _contentText.text = str;
        _onClose = onClose;
    }
}
