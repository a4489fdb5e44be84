// Plays the game's sound effects; none ship yet.
public class SoundEffectManager
{
    public void doUpdate()
    {
    }
}
