// How the game was launched, from PiperMain's launch options.
public enum GameState
{
    MainMenu,
    NewGame,
    LocalLoad,
    Join,
    PlayReplay,
}
