namespace dordanix.Tools
{
    /// <summary>
    /// Platform hook for sound playback.
    /// </summary>
    public interface IAudio
    {
        void PlayAudioFile(string fileName);
    }
}
