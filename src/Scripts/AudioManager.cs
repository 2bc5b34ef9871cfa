/*
 * Owns the sound and music players. InitialAudio must run before anything is heard, because
 * PlaySound, PlayMusic and the Stop methods do nothing while the player objects are missing. The
 * setters clamp volumes to 0–1 and save them to PlayerPrefs, and raising a volume above 0.01
 * creates the players if they do not exist yet.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	public static AudioManager Instance;

	#region AudioType
	public enum AudioType
	{		
		S_Page,
		S_Window,
		S_Button,
		S_Door,
		
		S_Boom,
		S_Car,
		S_Brake,
		S_CTStart,
		S_CTMachine,
		S_Elevator,
		
		S_Dust,
		S_GameStart,
		S_Knife,
		S_Open,
		S_Heart,
		S_Lazer,
		S_Drop,
		S_Emergency,
		S_Electric,
		S_Electric2,
		
		S_Cash,
		S_Right,
		S_Hammer,
		S_Spray,
		S_Saw,
		S_DropMeat,
		S_ElecSaw,
		S_Drill,
		S_Energy,
		
		//music
		M_MainTable,
		M_Play,
		M_Lose,
		M_Win,
		
	}
	#endregion

	GameObject soundPrb;
	GameObject musicPrb;
	SoundPlay soundPlay;
	MusicPlay musicPlay;
		
	float soundVolum;
	float musicVolum;

	#region Init
	void Awake () 
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	public void InitialAudio()
	{
		// systemMemorySize is in megabytes. Below 400, both volumes are set to 0 and saved, and no
		// player objects are created.
		if(SystemInfo.systemMemorySize < 400)
		{
			SoundVolum = 0;
			MusicVolum = 0;
		}
		else
		{
			GetVolum();
			GeneratePrb ();
		}
	}

	void GeneratePrb() 
	{
		// Each player prefab is loaded from Resources, parented under this object and told to
		// update right away. A player that already exists is left alone.
		if (soundPrb == null)
		{
			soundPrb = Instantiate(Resources.Load("Sound")) as GameObject;
			soundPrb.transform.parent = transform;
			soundPlay = soundPrb.GetComponent<SoundPlay>();

			if (soundPlay != null) soundPlay.UpdateSound();
		}

		if (musicPrb == null)
		{
			musicPrb = Instantiate(Resources.Load("Music")) as GameObject;
			musicPrb.transform.parent = transform;
			musicPlay = musicPrb.GetComponent<MusicPlay>();

			if (musicPlay != null) musicPlay.UpdateMusic();
		}
	}

	#endregion

	#region Setter & Getter
	public float SoundVolum
	{
		get { return soundVolum; }
		set 
		{
			soundVolum = Mathf.Clamp01(value);

			if (soundPlay != null) soundPlay.UpdateSound();
			else if (soundVolum > 0.01f) GeneratePrb();
			
			PlayerPrefs.SetFloat("SoundVol", soundVolum);
			PlayerPrefs.Save();
		}
	}
	
	public float MusicVolum
	{
		get { return musicVolum; }
		set 
		{
			musicVolum = Mathf.Clamp01(value);

			if (musicPlay != null) musicPlay.UpdateMusic();
			else if (musicVolum > 0.01f) GeneratePrb();

			PlayerPrefs.SetFloat("MusicVol", musicVolum);
			PlayerPrefs.Save();
		}
	}
	#endregion

	#region Main Method
	public void PlaySound(AudioType type) 
	{
		if (soundPlay == null) return;
		soundPlay.PlaySound(type);
	}

	public void PlayMusic(AudioType type) 
	{
		if (musicPlay == null) return;
		musicPlay.PlayMusic(type);
	}
	
	public void StopSound(AudioType type)
	{
		if (soundPlay != null) soundPlay.StopSound(type);
	}
	
	public void StopMusic(AudioType type) 
	{
		if (musicPlay != null) musicPlay.StopMusic(type);
	}
	
	public void StopAllSounds() 
	{
		if (soundPlay != null) soundPlay.StopAllSounds();
	}
	
	public void StopAllMusics() 
	{
		if (musicPlay != null) musicPlay.StopAllMusics();
	}
	#endregion
	
	#region Main Method
	
	void GetVolum () 
	{
		if(PlayerPrefs.HasKey("SoundVol"))
		{
			// A saved value goes straight into the field. A missing key goes through the setter,
			// which saves 0.5 and, with no player yet, already calls GeneratePrb, so the later
			// call in InitialAudio skips both prefabs.
			soundVolum = PlayerPrefs.GetFloat("SoundVol");
		}
		else
		{
			SoundVolum = 0.5f;
		}
		
		if(PlayerPrefs.HasKey("MusicVol"))
		{
			musicVolum = PlayerPrefs.GetFloat("MusicVol");
		}
		else
		{
			MusicVolum = 0.5f;
		}		
	}

	#endregion
}
