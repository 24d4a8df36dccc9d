/// <summary>
/// Eight audio channel indices numbered 0 to 7, Default first and AccessPoint last.
/// </summary>
public enum AudioChannelIDX
{
    Default,
    GameSceneFX,
    GameSceneMusic,
    InterfaceFX,
    MainMenu,
    MainMenuIntro,
    GameHUD,
    AccessPoint
}
