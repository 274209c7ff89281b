using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Plays the FMOD event once at the given position.
    /// </summary>
    public static void PlayAudioEvent(string eventPath, Vector3 position)
    {
        FMODUnity.RuntimeManager.PlayOneShot(eventPath, position);
    }
}
