// Stand-in for NGUI's UIButtonSound: plays its clip when the button is clicked.
using UnityEngine;

public class UIButtonSound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;
    public float pitch = 1f;

    public void OnClick()
    {
        NGUITools.PlaySound(audioClip, volume, pitch);
    }
}
