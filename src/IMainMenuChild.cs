/// <summary>
/// A main menu panel with a title key, show and hide methods, and a parent.
/// </summary>
public interface IMainMenuChild
{
    string GetTitleDictKey();
    void Show();
    void Hide();
    void SetParent(MainMenuState parent);
}
