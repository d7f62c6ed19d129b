/*
 * Plays keyed sound clips and switches the music source and the looping crane source according to
 * two flags stored in PlayerPrefs. Start builds a key-to-clips dictionary from the inspector list
 * and then applies both flags. Setting either flag saves it, raises its static event and restarts
 * or stops the matching source. While the promo is shown, both flags are turned off, and they are
 * restored when it closes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SoundManager : MonoBehaviourSingleton<SoundManager> 
{
	private const string SOUND_KEY = "soundOn";
	private const string MUSIC_KEY = "musicOn";

	public static event Action<bool> OnSoundOn;
	public static event Action<bool> OnMusicOn;

	[SerializeField]
	private AudioSource musicSource;
    [SerializeField]
    private AudioSource craneLoop;

    [SerializeField]
	private List<SoundWithKey> sounds;
	
	/// <summary>
	/// For a duplicate key the first entry wins; later entries are only logged as a warning.
	/// </summary>
	private Dictionary<string, List<AudioClip>> soundClips = new Dictionary<string, List<AudioClip>>();

	private AudioSource btnClick;

	private bool soundBeforePromo;
	private bool musicBeforePromo;

	[System.Serializable]
	public class SoundWithKey
	{
		public string key;
		public List<AudioClip> clips;
		public bool enable = true;
	}

	public float VideoSourcesVolume
	{
		set
		{
			// Clamped to 0..1, and changed only for sources whose flag is on.
			if (IsMusicOn)
				musicSource.volume = Mathf.Clamp(value, 0f, 1f);
			if (IsSoundOn)
				craneLoop.volume = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public static bool IsSoundOn
	{
		get
		{
			// Reads as on when nothing has been saved yet.
			return PlayerPrefs.GetInt(SOUND_KEY, 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0);
			PlayerPrefs.Save();

			if (OnSoundOn != null)
				OnSoundOn(value);

			// The setter calls into the singleton Instance, so it needs Awake to have run.
			MonoBehaviourSingleton<SoundManager>.Instance.SoundOnOff();
		}
	}

	public static bool IsMusicOn
	{
		get
		{
			return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0);
			PlayerPrefs.Save();

			if (OnMusicOn != null)
				OnMusicOn(value);

			MonoBehaviourSingleton<SoundManager>.Instance.MusicOnOff();
		}
	}

	private AudioSource BtnClick
	{
		get
		{
			if (btnClick == null)
				btnClick = MonoBehaviourSingleton<GUIScreenManager>.Instance.ButtonClickSource;

			return btnClick;
		}
	}

	void Awake()
	{
		MonoBehaviourSingleton<SoundManager>.Instance = this;
	}

	void Start () 
	{
		for (int i = 0; i < sounds.Count; i++)
		{
			SoundWithKey s = sounds[i];
			if (!soundClips.ContainsKey(s.key))
				soundClips.Add(s.key, s.clips);
			else
				Debug.LogWarning("key allready exist - " + s.key);
		}

		MusicOnOff();
		SoundOnOff();
	}

	void OnEnable()
	{
		KetchappPromo.OnShowPromo += KetchappPromo_OnShowPromo;
	}

	void OnDisable()
	{
		KetchappPromo.OnShowPromo -= KetchappPromo_OnShowPromo;
	}

	void KetchappPromo_OnShowPromo(bool obj)
	{
		if (obj)
		{
			// The previous values are captured only when the promo opens. A close without an open
			// restores both flags to false, the fields' default.
			musicBeforePromo = IsMusicOn;
			soundBeforePromo = IsSoundOn;

			IsMusicOn = false;
			// These go through the property setters, so the off state is also saved to PlayerPrefs
			// and broadcast.
			IsSoundOn = false;

			MonoBehaviourSingleton<HeyzapManager>.Instance.PublicShowBanner(false);
		}
		else
		{
			IsSoundOn = soundBeforePromo;
			IsMusicOn = musicBeforePromo;

			MonoBehaviourSingleton<HeyzapManager>.Instance.PublicShowBanner(true);
		}
	}

	private void MusicOnOff()
	{
		if (IsMusicOn)
		{
			// Stop before Play restarts the music from the beginning each time it is turned on.
			musicSource.Stop();
			musicSource.enabled = true;
			musicSource.Play();
		}
		else
		{
			musicSource.Stop();
            musicSource.enabled = false;
        }
	}

    void SoundOnOff()
    {
        if (IsSoundOn)
        {
            craneLoop.Stop();
            craneLoop.enabled = true;
            craneLoop.Play();
        }
        else
        {
            craneLoop.Stop();
            craneLoop.enabled = false;
        }
    }

	public void PlayButtonClick()
	{
		PlaySound(BtnClick, "btnClick", Vector3.zero);
	}

	public void PlayCounterClick()
	{
		PlaySound(BtnClick, "counter", Vector3.zero);
	}

	public void PlaySound(AudioSource source, string key, Vector3 pos = default(Vector3), bool changePosition = false)
	{
		if (!IsSoundOn)
			return;

		if (soundClips.ContainsKey(key) && soundClips[key].Count > 0)
		{
			// The enable flag comes from the first list entry with this key, which is also the
			// entry the dictionary kept.
			if (!sounds.Find(x => x.key == key).enable)
				return;
			
			if (changePosition)
				source.transform.position = pos;
			// One clip is chosen at random. With three clips, the index is 0, 1 or 2.
			source.clip = soundClips[key][UnityEngine.Random.Range(0, soundClips[key].Count)];
			source.Play();
		}
	}
}
