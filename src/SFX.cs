/*
 * Pools AudioSource components on copies of SoundSourceFileTemplate, plays clips from CLIP by name
 * on them, and fades or stops them by clip name. FreeSource reuses an idle source or grows the
 * pool up to MaxSourcesAllowed, keeping pitch and vol index-aligned with sources. PlaySound and
 * PlaySound2 set positional or non-positional playback and scale the clip volume by the stored
 * music or sfx option. Each frame, Update rescales pitch by Time.timeScale. Every 0.25 s it moves
 * this object to the camera's raycast hit point and, in an unpaused menu, resyncs looping volumes
 * to the music option.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SFX : MonoBehaviour
{
	// Camera Variables...

	private Camera cam;

	// Public Variables...

	public int         MaxSourcesAllowed = 10;
	/// <summary>
	/// Entries are matched by clip name, and the first match is played.
	/// </summary>
	public List<SoundFile>   CLIP = new List<SoundFile>();

	// Internal Variables...

	internal List<AudioSource> sources = new List<AudioSource>();
	/// <summary>
	/// Base pitch per source slot, before Time.timeScale is applied.
	/// </summary>
	internal List<float> pitch = new List<float>();
	/// <summary>
	/// The clip's own volume per slot, without the option multiplier.
	/// </summary>
	internal List<float> vol = new List<float>();
	internal bool soundenabled = true;

	public        GameObject SoundSourceFileTemplate; // Main place to take all those unused sound clips to play in the scene...
	public static SFX instance;
	
	// Other Variables...

	private bool  ingame;
	/// <summary>
	/// Time after which the quarter-second block in Update runs again.
	/// </summary>
	private float delay;	
	private Vector3 CENTER;

	// Initializing...

	void Start()
	{
		instance = this;
	}

	public void InitializeCameraReference()
	{
		// Until this runs, cam is null and Update skips the raycast.
		cam = Camera.mainCamera;
		ingame = true;
	}

	/// <summary>
	/// Returns the first idle slot, else -1 when the pool is full, else a new slot. With 10 sources
	/// all playing and the default limit of 10, callers get -1 and drop the sound.
	/// </summary>
	public int FreeSource ()
	{
		for(int i=0; i<sources.Count; i++)
		{
			if (!sources[i].isPlaying)
			{
				return i;
			}
		}

		if (sources.Count >= MaxSourcesAllowed)
		{
			return -1;
		}

		GameObject newSoundFile = Instantiate(SoundSourceFileTemplate) as GameObject;
		var src = newSoundFile.AddComponent<AudioSource>();
		sources.Add(src);
		// Update reads pitch[i] for every source, so both lists must grow with sources.
		pitch.Add(1);
		vol.Add(1);
		return sources.Count-1;
	}

	public bool IsPlaying(string _name)
	{
		for (int i=0; i<sources.Count; i++)
		{
			// Only the first source with this clip name is checked, even if a later one is
			// playing.
			if (sources[i].clip.name == _name) return sources[i].isPlaying;
		}
		return false;
	}

	public string GetLoopSong()
	{
		for (int i=0; i<sources.Count; i++)
		{
			if (sources[i].loop && sources[i].isPlaying)
			{
				return sources[i].clip.name;
			}
		}

		return string.Empty;
	}

	public void StopClip(string _name)
	{
		for (int i=0; i<sources.Count; i++)
		{
			// Every source with this clip name fades, not just the first.
			if (sources[i].clip.name == _name) StartCoroutine(FadeOut(sources[i]));
		}
	}

	public void FadeClipTo(string _name, float val, bool fast)
	{
		for (int i=0; i<sources.Count; i++)
		{
			if (sources[i].clip.name == _name) {
				if (fast)
				{
					// The target is relative to the clip volume: val 0.5 with clip volume 0.8
					// gives 0.4.
					sources[i].volume = val*vol[i];
				} else 
				{
					StartCoroutine(FadeTo(sources[i],val*vol[i]));
				}

				break;
			}
		}
	}
	
	public void StopClipLoop()
	{
		for (int i=0; i<sources.Count; i++)
		{
			if (sources[i].loop) StartCoroutine(FadeOut(sources[i]));
		}
	}

	IEnumerator FadeOut(AudioSource source)
	{	
		// The "-" name marks a fading or faded-out source, so the menu volume sync in Update
		// leaves it to fall silent.
		source.name = "-";
		// Steps of 0.01 with a wait of at least 0.01 s, so a fade from 1.0 takes at least about a
		// second.
		while (source.volume > 0f)
		{
		source.volume -= 0.01f;

		yield return new WaitForSeconds(0.01f);
		}

		source.Stop();
	}

	IEnumerator FadeTo(AudioSource source, float val)
	{	
		// Stops within 0.06 of the target because a 0.05 step may never land on it exactly.
		while (Mathf.Abs(source.volume- val) > 0.06f)
		{
			if (source.volume < val)
				source.volume += 0.05f;
			else
				source.volume -= 0.05f;
			
			yield return new WaitForSeconds(0.01f);
		}
	}

	void FadeTo2(AudioSource source, float val)
	{	
		while (source.volume != val)
		{
			if (source.volume < val)
				source.volume += 0.05f;
			else
				source.volume -= 0.05f;
		}
	}
	
	public void PlaySound(string clipname, bool loop, Vector3 pos)
	{
		if (CLIP == null || !soundenabled) return;
		for (int i=0; i<CLIP.Count; i++)
		{
			if (CLIP[i] != null && CLIP[i].CLIP != null && CLIP[i].CLIP.name == clipname)
			{
				int source_index = FreeSource();
				if (source_index == -1) return;
				
				var s = sources[source_index];

				// INIT

				if (pos == Vector3.zero)
				{
					// A zero position means non-positional: with a minimum distance of 10000,
					// linear rolloff leaves the volume at full anywhere in the scene.
					s.maxDistance = 10000f;
					s.minDistance = 10000f;
					s.spread      = 1f;
				}else{
					// Positional sound is at full volume within 1 unit and fades linearly to
					// silence at 30.
					s.maxDistance = 30f;
					s.minDistance = 1f;
					s.spread      = 0f;
				}

				s.rolloffMode = AudioRolloffMode.Linear;            
				s.transform.position = pos;
				s.clip = CLIP[i].CLIP;
				// Renaming clears the "-" mark left by FadeOut, so the menu volume sync applies to
				// this source again.
				s.name = s.clip.name;
				s.loop = loop;

				if (loop) {
				s.volume = CLIP[i].Volume*PlayerPrefs.GetFloat("options_music");
				} else {
				s.volume = CLIP[i].Volume*PlayerPrefs.GetFloat("options_sfx");
				}

				// Each play gets a random pitch between 0.85 and 1.15.
				s.pitch = UnityEngine.Random.Range(0.85f, 1.15f);
				
				// pitch and vol are stored per slot so Update can rescale pitch and FadeClipTo and the
				// menu sync can scale the clip's own volume; both lists stay index-aligned with sources.
				pitch[source_index] = s.pitch;
				vol[source_index] = CLIP[i].Volume;
				s.Play();
				break;
			}
		}
	}

	public void PlaySound2(string clipname, bool loop, Vector3 pos, float _pitch)
	{		
		if (CLIP == null || !soundenabled) return;
		for (int i=0; i<CLIP.Count; i++)
		{
			if (CLIP[i] != null && CLIP[i].CLIP != null && CLIP[i].CLIP.name == clipname)
			{
				int source_index = FreeSource();
				if (source_index == -1) return;

				var s = sources[source_index];

				// INIT

				if (pos == Vector3.zero)
				{
					s.maxDistance = 10000f;
					s.minDistance = 10000f;
					s.spread      = 1f;
				}else{
					s.maxDistance = 30f;
					s.minDistance = 1f;
					s.spread      = 0f;
				}

				s.rolloffMode = AudioRolloffMode.Linear;            
				s.transform.position = pos;
				s.clip = CLIP[i].CLIP;
				s.name = s.clip.name;
				s.loop = loop;
				
				if (loop) {
					s.volume = CLIP[i].Volume*PlayerPrefs.GetFloat("options_music");
				} else {
					s.volume = CLIP[i].Volume*PlayerPrefs.GetFloat("options_sfx");
				}
				
				// Same as PlaySound, except that the caller sets the pitch.
				s.pitch = _pitch;
				
				pitch[source_index] = s.pitch;
				vol[source_index] = CLIP[i].Volume;
				s.Play();
				break;
			}
		}	
	}
	
	void Update()
	{
		for (int i=0;i<sources.Count;i++)
		{
			// Base pitch 1.1 at timeScale 0.5 plays at 0.55, and a timeScale of 0 gives pitch 0.
			sources[i].pitch = pitch[i] * Time.timeScale;
		}
		
		if (delay < Time.time)
		{
			delay = Time.time + 0.25f;
			
			RaycastHit hit;
			
			if (cam != null && Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 500))
			{	
				// If nothing is hit within 500 units, the position stays unchanged.
				CENTER = hit.point;
				transform.position = CENTER;
			}
			
			if (Simulation.instance.menu) {
				var vo = PlayerPrefs.GetFloat("options_music");
				if (!Simulation.instance.pause) {
					for (int i=0; i<sources.Count; i++)
					{
						if (sources[i].loop && sources[i].name != "-")
						{
							// Clip volume 0.8 with the music option at 0.5 gives 0.4.
							sources[i].volume = vol[i]*vo;
						}
					}
				}
			}
		}	
	}
}
