// Stand-in for Unity's audio and text assets: an AudioSource keeps its clip and playing state.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second in this stub, where Unity gives the clip's real length.
        /// </summary>
        public float length = 1f;
        public AudioClip(string name) { m_name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake;
        public float spread, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        bool playing;
        float startedAt;
        /// <summary>Plays until the clip's length has passed, unless it loops.</summary>
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.realtimeSinceStartup < startedAt + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)); }
        }
        public void Play() { playing = clip != null; startedAt = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        /// <summary>
        /// Both overloads play nothing in this stub; Unity plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volume) { }
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string name, string text) { m_name = name; this.text = text; }
    }
}
