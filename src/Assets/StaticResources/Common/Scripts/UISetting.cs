/*
 * Runs a settings panel: PanelStart wires the close and credits buttons, scales the panel in and
 * loads the sliders and toggle from AudioManager and DataManager, and the public change handlers
 * write new values back.
 */
using UnityEngine;

public class UISetting : UIPanelFunc
{

	public GameObject creditsBtn;
	public GameObject crossBtn;
	public GameObject soundThumb;
	public UISprite musicMuse;
	public UISprite soundMuse;
	public UISlider musicSlider;
	public UISlider soundSlider;
	public UIToggle notificationToggle;

	protected override void PanelStart ()
	{
		InitAllButton();

		StartTweenScale(0.2f, null);
		musicSlider.value = AudioManager.Instance.MusicVolum;
		soundSlider.value = AudioManager.Instance.SoundVolum;
		notificationToggle.value = DataManager.Instance.Notification;
	}
	
	protected override void InitAllButton ()
	{
		ButtonBase buttonScript = InitSingleButton(crossBtn);
		buttonScript.OnClick = OnCrossBtnClick;
		buttonScript.Init(false, true, true);

		buttonScript = InitSingleButton(creditsBtn);
		buttonScript.OnClick = OnCreditsBtnClick;
		buttonScript.Init(true, true, true);

		buttonScript = InitSingleButton(soundThumb);
		buttonScript.Init(false, true, true);
	}

	
	private void OnCreditsBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Credits);
	}
	

	
	private void OnCrossBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(curPanelType);
	}



	public void OnMusicSliderValChange()
	{
		// Values under 0.1 snap to 0 and show the mute icon, so 0.05 becomes silence rather than
		// near-silence.
		if(musicSlider.value < 0.1f)
		{
			musicSlider.value = 0;
			musicMuse.enabled = true;
		}
		else
		{
			musicMuse.enabled = false;
		}
		AudioManager.Instance.MusicVolum=musicSlider.value;
	}

	public void OnNotificationChange()
	{
		// The click plays only on a real change, so setting the toggle to the stored value stays
		// silent.
		if(DataManager.Instance.Notification != notificationToggle.value)
			AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Button);

		DataManager.Instance.Notification = notificationToggle.value;
	}


	/// <summary>
	/// Same snap-to-zero rule as the music slider, applied to sound effects.
	/// </summary>
	public void OnSoundSliderValChange()
	{
		if(soundSlider.value < 0.1f)
		{
			soundSlider.value = 0;
			soundMuse.enabled = true;
		}
		else
		{
			soundMuse.enabled = false;
		}
		AudioManager.Instance.SoundVolum=soundSlider.value;
	}
}
