public class InputActionManager
{
    // This tick's action of the local player: where the player object stands and looks.
    public PlayerData localAction()
    {
        var game = PiperMain.p.game;
        return new PlayerData
        {
            id = game.playerId,
            position = game.playerObject.transform.position,
            rotation = game.playerObject.transform.rotation,
        };
    }
}
