/// <summary>
/// The levels; each name is a scene.
/// </summary>
public enum GameLevels
{
    MainMenu,
    HubLevel,
    DemoLevel,
    Boss1Room,
    Boss2Room,
    FinalBossRoom,
    EndgameScreen
}
