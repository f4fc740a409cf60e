// Stand-in for NGUI's NGUITools: plays a UI sound on one shared audio source.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource source;

    public static void PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (source == null)
        {
            source = new GameObject("NGUITools sound").AddComponent<AudioSource>();
        }
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
    }
}
