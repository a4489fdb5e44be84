// Plays the game's music; none ships yet, so only its volume is kept.
public class MusicManager
{
    public float volume = PiperMain.p.settings.musicVolume;

    public void SetMusicVolume(float value) => volume = value;

    public void doUpdate()
    {
    }
}
