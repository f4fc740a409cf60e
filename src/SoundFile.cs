// The game's SoundFile record: one clip of the SFX list and its volume.
using UnityEngine;

[System.Serializable]
public class SoundFile
{
    public AudioClip CLIP;
    public float Volume;
}
