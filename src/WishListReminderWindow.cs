/// <summary>
/// Reminder window that is shown and hidden only by setting its visibility. The wishlist button
/// opens the store page, stores 1 under WishListClickedKey in PlayerPrefs, grants 10000 of item 2
/// and then hides the window.
/// </summary>
public class WishListReminderWindow : FairyGUI.Window
{
    public const string WishListClickedKey = "HasWishList";

    FairyGUI.GComponent menu;

    public WishListReminderWindow(FairyGUI.GComponent com)
    {
        menu = com;
        InitComponent();
    }

    private void InitComponent()
    {
        menu.GetChild("Btn_WishList").asButton.onClick.Add(OnClickWishlistBtn);
        menu.GetChild("closeButton").asButton.onClick.Add(Hide);
    }

    //WishlistボタンをクリックするとStoreページに遷移して、ウィンドウを閉じる
    //初回のみ黒鉄結晶を支給して、リロード時に再度クリックを防ぐ
    private void OnClickWishlistBtn()
    {
        UnityEngine.Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID?utm_source=Demo");
        // Saving right away keeps the flag even if the game exits before PlayerPrefs would
        // otherwise be written.
        UnityEngine.PlayerPrefs.SetInt(WishListClickedKey, 1);
        UnityEngine.PlayerPrefs.Save();
        ItemManager.Instance.AddItem(2, 10000, true);
        Hide();
    }

    public void Show()
    {
        menu.visible = true;
    }

    public void Hide()
    {
        menu.visible = false;
    }
}
