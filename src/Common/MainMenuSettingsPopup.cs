/// <summary>
/// A popup that adds no behavior of its own to Popup.
/// </summary>
public class MainMenuSettingsPopup : Popup
{
}
