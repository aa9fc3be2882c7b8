/*
 * Plays music and sound effects through child AudioSources built once in Awake: one looping music
 * source and five effect sources. PlaySound maps a name to a clip and plays it on the current
 * effect source, then moves to the next one round-robin, so overlapping effects do not cut each
 * other off. Muting pauses the global AudioListener and disables the main camera's listener; the
 * choice is kept in the AudioMuted key, reapplied on load and after the app resumes.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : Singleton<SoundManager>
{
    public AudioClip[] musicClips;

	public AudioClip GameOverSound;
	public AudioClip LevelStart;
	public AudioClip HitGround;
	public AudioClip JumpUp;
	public AudioClip ScoreSound;
	public AudioClip Tag;
	public AudioClip SpecialPoint;
	public AudioClip[] Screams;

  
	private GameObject soundFxObject;
	private AudioSource musicAudioSource;
	/// <summary>
	/// Fixed at five; PlaySound cycles lastFXSourceIndex through 0 to 4.
	/// </summary>
	private AudioSource[] fxAudioSources = new AudioSource[5];
	private int lastFXSourceIndex;
	private AudioListener audioListener;

	private void Awake()	{
        lastFXSourceIndex = 0;
        // A duplicate destroys itself and builds no audio sources.
        if (Instance != this) {
			DestroyImmediate(gameObject);
			return;
		}
		
		//setting music audio source
		GameObject musicSource = new GameObject("MusicTrack");
		musicAudioSource = musicSource.AddComponent<AudioSource>();
		musicAudioSource.volume = 0.85f;
		musicAudioSource.loop = true;
		musicAudioSource.clip = null;
		musicAudioSource.Stop ();
        musicSource.transform.parent = this.transform;

        // set up fx audio sources
		for(int i = 0; i < fxAudioSources.Length; i++) {
			//setting sound fx audio source
			GameObject soundFxObject = new GameObject("FXTrack" + i.ToString());
			fxAudioSources[i] = soundFxObject.AddComponent<AudioSource>();
            fxAudioSources[i].clip = null;
            fxAudioSources[i].Stop ();
            soundFxObject.transform.parent = this.transform;
            
		}
        //get audio listener for muting
        audioListener = Camera.main.GetComponent<AudioListener>();

        if(!PlayerPrefs.HasKey("AudioMuted"))
        {
            PlayerPrefs.SetInt("AudioMuted", 0);
        }
        else
        {
            if(PlayerPrefs.GetInt("AudioMuted") == 1)
            {
                CheckMute(true);
            }
            else
            {
                CheckMute(false);
            }
            
        }        
			
	}

    /// <summary>
    /// Overrides the base Start with an empty body, so Singleton's Start does not assign the
    /// instance; Instance resolves it by lookup instead.
    /// </summary>
    protected override void Start()
    {

    }


    /// <summary>
    /// On resume, a saved mute is enforced again by re-pausing the listener.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if(paused == false)
        {
            if (PlayerPrefs.GetInt("AudioMuted") == 1)
            {
                AudioListener.pause = true;
            }
        }
    }

	/// <summary>
	/// Unmuting goes through CheckMute(false), which also re-enables the camera listener. Muting
	/// only sets the pause flag, and the GUI toggles are refreshed afterwards.
	/// </summary>
	public void MuteSounds(){
        if (PlayerPrefs.GetInt("AudioMuted") == 1)
        {
            CheckMute(false);
            PlayerPrefs.SetInt("AudioMuted", 0);
        }
        else
        {
            AudioListener.pause = true;
            PlayerPrefs.SetInt("AudioMuted", 1);
        }
        GUIManager.Instance.UpdateSettingsToggles();
	}

    public void CheckMute(bool mute)
    {
        if (mute == false)
        {
            audioListener.enabled = true;
            AudioListener.pause = false;

        }
        else
        {
            audioListener.enabled = false;
            AudioListener.pause = true;
        }
    }

	public void PlaySound(string name) {
        // While muted nothing plays and the source index does not move.
        if (AudioListener.pause == false) {
            switch (name)
            {
                case "GameOverSound":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(GameOverSound);
                    break;
                case "LevelStart":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(LevelStart);
                    break;
                case "HitGround":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(HitGround);
                    break;
                case "JumpUp":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(JumpUp);
                    break;
                case "Tag":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(Tag);
                    break;
                case "ScoreSound":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(ScoreSound);
                    break;
                case "SpecialPoint":
                    fxAudioSources[lastFXSourceIndex].PlayOneShot(SpecialPoint);
                    break;
                // Scream names are 1-based: "Scream3" plays Screams[2] after 0.25 s.
                case "Scream1":
                    StartCoroutine(ScreamDelayed(1));
                    break;
                case "Scream2":
                    StartCoroutine(ScreamDelayed(2));
                    break;
                case "Scream3":
                    StartCoroutine(ScreamDelayed(3));
                    break;
                case "Scream4":
                    StartCoroutine(ScreamDelayed(4));
                    break;
                case "Scream5":
                    StartCoroutine(ScreamDelayed(5));
                    break;
                case "Scream6":
                    StartCoroutine(ScreamDelayed(6));
                    break;
                case "Scream7":
                    StartCoroutine(ScreamDelayed(7));
                    break;
                case "Scream8":
                    StartCoroutine(ScreamDelayed(8));
                    break;
                case "Scream9":
                    StartCoroutine(ScreamDelayed(9));
                    break;
                default:
                    // An unknown name logs an error, but the index below still advances.
                    Debug.LogError("Did not find sound \"" + name + "\"!");
                    break;
            }
            // Round-robin: five calls use sources 0 to 4, and the sixth uses 0 again.
            if (lastFXSourceIndex < fxAudioSources.Length - 1) {
				lastFXSourceIndex++;
			} else {
				lastFXSourceIndex = 0;
			}
		}
	}

	/// <summary>
	/// Play restarts the chosen track from the start; GameManager uses track 1 for the level and
	/// track 0 for game over.
	/// </summary>
	public void PlayMusicTrack(int nr) {
        musicAudioSource.clip = musicClips[nr];
        musicAudioSource.Play();
	}

    IEnumerator ScreamDelayed(int nr)
    {
        yield return new WaitForSeconds(0.25f);
        // The index is read when the delay ends, so the scream plays on whatever source PlaySound
        // has moved to since, not the one current at the call.
        fxAudioSources [lastFXSourceIndex].PlayOneShot(Screams[nr-1]);
    }

}
