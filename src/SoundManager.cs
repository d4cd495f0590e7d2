/*
 * Loads effect and music clips from Resources in Awake. Effects play through a fixed pool of
 * AudioSources, and each music track has its own source. The Sound and Music values, cast to int,
 * index the inspector arrays sounds and musics, so their order must match. Music switches keep the
 * playback position in step, either at once or by a crossfade coroutine. Scene AudioSources
 * registered from outside are stopped or restarted when sfx is toggled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

	public enum Music {
		/// <summary>
		/// Awake indexes musicSources with each musics entry, so musics must not have more entries
		/// than musicBufforClipCount.
		/// </summary>
		normalMusic = 0,
		highpassMusic = 1

	}

	public enum Sound {
		bird = 0,
		gameOverClock = 1,
		pickupCoin,
		wall,
		floor,
		buttonDown,

		bestScore,
		color,
		
		bird2,
		bird3,
		bird4,

		gameOver,
		gameOverChicken,

		//new birds
		bird5,
		bird6,
		bird7,
		bird8,
		bird9,
		bird10,
		bird11,
		bird12,
		bird13,
		bird14,
		bird15,
		bird16,
		bird17,
		bird18,
		bird19,
		bird20,
		bird21,
		bird22,
		bird23,
		bird24,
		bird25,
		bird26,
		bird27,
		bird28,
		bird29,
		bird30,
		bird31,
		bird32
	}

	[System.Serializable]
	public class SoundParameter {
		public bool loop = false;
		public string fileName = string.Empty;
		public float volume = 1f;
		public bool pauseOnGamePause = true;
	}
	
	public bool EDITOR_MUTE_SFX = false;

	public static SoundManager Instance;
	public string sfxPath = "Audio/Sfx/";
	public string musicPath = "Audio/Music/";
	/// <summary>
	/// This is the size of the effect pool, so at most this many effects play at the same time.
	/// </summary>
	public int sfxBufforClipCount = 10;
	

	private int musicBufforClipCount = 2;


	public SoundParameter[] sounds;
	public SoundParameter[] musics;

	private AudioClip[] sfxClips;
	private AudioClip[] musicClips;

	private AudioSource[] sfxSources;
	private AudioSource[] musicSources;
	/// <summary>
	/// A value of -1 means no music track is playing.
	/// </summary>
	private int currentPlayedMusicIndex = -1;
						

	//scene audio sources
	private List<AudioSource> sceneAudioSources;
	
	public bool sfx = true;
	public bool music = true;
	
	private int currentCrossfadeMusicId;
	private float currentFadeLerpFactor;


	public void RegisterSceneAudioSource (AudioSource aso) {
		
		sceneAudioSources.Add(aso);
		
		// A source registered while effects are off is stopped straight away.
		if (!sfx) {
			
			aso.Stop();
		}
		
	}
	
	public void UnRegisterSceneAudioSource (AudioSource aso) {
		
		if (sceneAudioSources.Contains(aso)) {
			sceneAudioSources.Remove(aso);
		}
	}

	private void Awake() {
		Instance = this;

		sfxSources = new AudioSource[sfxBufforClipCount];
		sfxClips = new AudioClip[sounds.Length];

		for (int i = 0; i < sfxBufforClipCount; i++) {
			
			sfxSources[i] = base.gameObject.AddComponent<AudioSource>();
		}
		
		musicSources = new AudioSource[musicBufforClipCount];
		musicClips = new AudioClip[musicBufforClipCount];
		
		for (int i = 0; i < musicBufforClipCount; i++) {
			
			musicSources[i] = base.gameObject.AddComponent<AudioSource>();
		}

		for (int i = 0; i < sounds.Length; i++) {

			// Clip i is loaded from sfxPath plus its fileName, for example "Audio/Sfx/" followed
			// by the name.
			sfxClips[i] = Resources.Load(sfxPath + sounds[i].fileName) as AudioClip;
		}


		for (int i = 0; i < musics.Length; i++) {
			
			musicClips[i] = Resources.Load(musicPath + musics[i].fileName) as AudioClip;
			musicSources[i].clip = musicClips[i];
			musicSources[i].loop = musics[i].loop;
		}
		
		sceneAudioSources = new List<AudioSource>();
	}

	public void Play(Sound sound) {
		
		if (!sfx) {
			return;
		}
		
		PlaySfx((int)sound, 1f, 1f);
		 
	}
	
		public void Play(Sound sound, float volume) {
		
		if (!sfx) {
			return;
		}
		
		PlaySfx((int)sound, volume, 1f);
		 
	}
	
	public void Play(Sound sound, float volume, float pitch) {
		
		if (!sfx) {
			return;
		}
		
		PlaySfx((int)sound, volume, pitch);
		 
	}
	
	public void Play(Music _music) {
		
		if (!music) {
			return;
		}
		
		if (currentPlayedMusicIndex == (int)_music) {
		  
		  return;                     //ta sama mucha nie gra
		}
		
		PlayMusic ((int)_music);
	}

	public void StopMusic() {
		
		if (currentPlayedMusicIndex != -1) {

			musicSources[currentPlayedMusicIndex].Stop();
					
		}
		
		currentPlayedMusicIndex = -1;
	}

	public void Stop(Sound sound) {

		for (int i = 0; i < sfxSources.Length; i++) {

			// Only the first pooled source holding this clip is stopped; other copies keep
			// playing.
			if(sfxSources[i].clip == sfxClips[(int)sound]) {
				
				sfxSources[i].Stop();
				return;
			}
		}

	}
									
			
	/// <summary>
	/// Uses the first idle pooled source. If all are busy, it replaces the busy source whose clip
	/// is shortest. For example, with clips of 1.2 s, 0.4 s and 3.0 s playing, the 0.4 s source is
	/// stopped and reused.
	/// </summary>
	private void PlaySfx(int clipIndex, float volume, float pitch) {

		float minTime = float.MaxValue;
		int minTimeIndex = 0;
		
		for (int i = 0; i < sfxBufforClipCount; i++) {
			
			if (!sfxSources[i].isPlaying) {

				sfxSources[i].pitch = pitch;
				sfxSources[i].clip = sfxClips[clipIndex];
				// The final volume is the clip setting times the call volume, so 0.5 × 0.8 gives
				// 0.4.
				sfxSources[i].volume = sounds[clipIndex].volume * volume;
				sfxSources[i].loop = sounds[clipIndex].loop;
				sfxSources[i].Play();
				return;
			} else {
				
				if (minTime > sfxSources[i].clip.length) {
					
					minTime = sfxSources[i].clip.length;
					minTimeIndex = i;
				}
			}
			
		}
			sfxSources[minTimeIndex].pitch = pitch;
			sfxSources[minTimeIndex].Stop();
			sfxSources[minTimeIndex].clip = sfxClips[clipIndex];
			sfxSources[minTimeIndex].volume = sounds[clipIndex].volume * volume;
			sfxSources[minTimeIndex].loop = sounds[clipIndex].loop;
			sfxSources[minTimeIndex].Play();
			
			return;
		
	}

	private void PlayMusic(int clipIndex) {
		
		if (currentPlayedMusicIndex != -1) {
		
			// The new track starts at the old track's sample position, so the switch does not
			// restart the music.
			musicSources[clipIndex].timeSamples = musicSources[currentPlayedMusicIndex].timeSamples;
			musicSources[currentPlayedMusicIndex].Stop();
		}
		
		musicSources[clipIndex].volume = musics[clipIndex].volume;
		musicSources[clipIndex].Play();
		
		currentPlayedMusicIndex = clipIndex;
	}

	public void CrossfadeMusic(Music _music, float fadeLerpFactor) {
		
		Debug.Log("CrossfadeMusic " + _music + ", sfx = " + sfx + ", currentPlayedMusicIndex = " + currentPlayedMusicIndex + ", fadeTimeFactor = " + fadeLerpFactor);

		if (!music) {
			return;
		}
		
		if (currentPlayedMusicIndex == (int)_music) {
		  
		  return;                     //ta sama mucha nie gra
		}
		

		// Any running fade is stopped before starting again. The target is stored in fields
		// because the coroutine is started by name without arguments.
		StopCoroutine("CrossfadeMusicCor");
		this.currentCrossfadeMusicId = (int)_music;
		this.currentFadeLerpFactor = fadeLerpFactor;
		
		StartCoroutine("CrossfadeMusicCor");
	}
	
	public void CrossfadeMusic(Music _music) {
		
		if (!music) {
			return;
		}
		
		if ((int)_music == currentPlayedMusicIndex) {
		  
		  return;                     //ta sama mucha nie gra
		}

		int clipIndex = (int)_music;
		

		// With nothing playing the track starts from zero; otherwise it picks up the current
		// position and the old track is cut off.
		if (currentPlayedMusicIndex == -1) {
			
			musicSources[clipIndex].timeSamples = 0;
		} else {
		
			musicSources[clipIndex].timeSamples = musicSources[currentPlayedMusicIndex].timeSamples;
		}

	
		musicSources[clipIndex].volume = musics[clipIndex].volume;
		musicSources[clipIndex].Play();
		
		int prevCurrentPlayedMusicIndex = currentPlayedMusicIndex;
		currentPlayedMusicIndex = clipIndex;
		
		if (prevCurrentPlayedMusicIndex != -1) {

			musicSources[prevCurrentPlayedMusicIndex].volume = 0;
			musicSources[prevCurrentPlayedMusicIndex].Stop();
		}
		
	}


	
	private IEnumerator CrossfadeMusicCor() {
		int clipIndex = currentCrossfadeMusicId;
		float fadeLerpFactor = currentFadeLerpFactor;
		
		Debug.Log("musicSources.Length = " + musicSources.Length + ", clipIndex = " + clipIndex +  ", currentPlayedMusicIndex = " + currentPlayedMusicIndex);

		float fromVolume = 0f;

		if (currentPlayedMusicIndex == -1) {
			
			// With no previous track, it waits 0.1 s and then starts the new one from the
			// beginning.
			yield return new WaitForSeconds(0.1f);
			
			musicSources[clipIndex].timeSamples = 0;
		} else {
		
			musicSources[clipIndex].timeSamples = musicSources[currentPlayedMusicIndex].timeSamples;
		
			fromVolume = musics[currentPlayedMusicIndex].volume;
		}
		musicSources[clipIndex].volume = 0f;
		
		//start new track
		musicSources[clipIndex].Play();
		
		float targetVolume = musics[clipIndex].volume;
		float volumeFactor = 0f;

		int prevCurrentPlayedMusicIndex = currentPlayedMusicIndex;
		currentPlayedMusicIndex = clipIndex;

		bool fixTime = true;
		
		do {



			// The factor grows by deltaTime × fadeLerpFactor each frame. With a factor of 2 the
			// fade lasts about 0.5 s, and the loop ends once it reaches 1.
			volumeFactor += Time.deltaTime * fadeLerpFactor;
		
			musicSources[clipIndex].volume = Mathf.Lerp(0f, targetVolume, volumeFactor);
	
			if (prevCurrentPlayedMusicIndex != -1) {	
			
				musicSources[prevCurrentPlayedMusicIndex].volume = Mathf.Lerp(fromVolume, 0f, volumeFactor);
			}

			yield return new WaitForEndOfFrame();

			// After the first frame the new track is realigned once to the old track's position.
			if (fixTime) {
				
				fixTime = false;
			
				
				if (prevCurrentPlayedMusicIndex != -1) {
					
				    musicSources[clipIndex].timeSamples = musicSources[prevCurrentPlayedMusicIndex].timeSamples;
				}
			}
			
		} while (volumeFactor < 1);

		// Once the fade ends, volumes are set to their final values and the old source is stopped.
		musicSources[clipIndex].volume = targetVolume;
		
		if (prevCurrentPlayedMusicIndex != -1) {
			
			musicSources[prevCurrentPlayedMusicIndex].volume = 0;
			musicSources[prevCurrentPlayedMusicIndex].Stop();

		}
		 
		
		
	}
										  
	/// <summary>
	/// Toggling affects only registered scene sources; later Play calls check sfx themselves.
	/// </summary>
	public void SwitchSfxState () {
		
		 
		sfx = !sfx;
		
		if (sfx) {
			
			PlaySceneAudioSources();
			
		} else {
		
			StopSceneAudioSources();
		}
	}
	
	public void StopSceneAudioSources() {
		
		
		foreach(AudioSource aso in sceneAudioSources) {
			// The null check skips sources that were destroyed without being unregistered.
			if (aso != null) {
				aso.Stop();
			}
		}
		
	}
	
	public void PlaySceneAudioSources() {
		
		foreach(AudioSource aso in sceneAudioSources) {
			// Only looping sources on active objects are restarted; one-shot sounds stay stopped.
			if (aso.loop && aso.gameObject.active) {
				aso.Play();
			}
		}
	}
	  
	  
}
