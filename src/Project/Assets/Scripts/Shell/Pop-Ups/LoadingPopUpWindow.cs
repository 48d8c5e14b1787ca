/// <summary>
/// The pop-up shown while the game waits for a server or a store.
/// </summary>
public class LoadingPopUpWindow : PopUpWindow
{
    public static LoadingPopUpWindow Instance { get; private set; }

    // Set before any Start: the menu windows ask IsVisbile from their first Update.
    private void Awake()
    {
        LoadingPopUpWindow.Instance = this;
    }

    public void Show()
    {
        showWindow();
    }
}
