/// <summary>
/// The main menu window that SceneLoader opens after loading the main menu scene.
/// </summary>
public enum WindowToLoad
{
    /// <summary>
    /// MainMenu is 0, so a default-initialised value opens the main menu.
    /// </summary>
    MainMenu = 0,
    Settings,
    Help,
    MultiplayerRooms,
    Feedback,
    LastOpenedRoom
}
