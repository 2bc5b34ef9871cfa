/*
 * Shows one achievement row. SetInfo copies the progress, target, description, reward amount and
 * reward type from AchievementMgr.infoList into the row. SetRewardSprite then styles the claim
 * button as claimed, not yet finished, or claimable. Clicking a finished achievement marks it got,
 * adds the reward to DataManager with a sound, marks it received and restyles the row. SetInfo
 * must run before any click, because it caches the button's collider and sprite and sets the
 * target used by CurHornorNum.
 */
using UnityEngine;

public class ProfileCell : MonoBehaviour {
	
	public UISprite achievementLogo;
	public UISlider hornorNumSlider;
	public UILabel hornorNumLabel;
	public UILabel descriptionLabel;
	public UISprite rewardTypeSprite;
	public UILabel rewardNumLabel;
	public GameObject btn;
	
	public AchievementMgr.AchievementType AchievementType
	{
		get{ return achievementType;}
		// The logo is forced to 70×70 and picks the sprite "Achieve" plus the enum's number, so
		// type 3 gives "Achieve3".
		set{ achievementType = value; achievementLogo.height = 70; achievementLogo.width = 70;	
				achievementLogo.spriteName = "Achieve" + (int)achievementType;
		}
	}
	
	private AchievementMgr.AchievementType achievementType;
	private AchievementMgr.AchievementRewardType rewardType;	
	private TweenScale btnTweenScale;
	private int totalHornorNum;
	private int rewardNum;
	private BoxCollider boxCollider;
	private UISprite btnSprite;
	
	public int CurHornorNum
	{
		set{
			// Progress is capped at the target: a value of 12 with a target of 10 shows "10/10"
			// with the slider at 1.
			int hornorNum = Mathf.Min(value, totalHornorNum);
			float sliderValue = Mathf.Clamp01((hornorNum * 1.0f) / totalHornorNum);
			
			// A ratio under 0.01 deactivates the slider object instead of drawing it.
			if(sliderValue < 0.01f)
				hornorNumSlider.gameObject.active = false;
			else 
				hornorNumSlider.gameObject.active = true;
			
			hornorNumSlider.value = sliderValue;
			hornorNumLabel.text = hornorNum.ToString() + "/" + totalHornorNum.ToString();
		}
	}
	
	// Use this for initialization
	void Start () {			
		ButtonBase script = UIPanelFunc.InitSingleButton(btn);
		script.OnClick = OnBtnClick;
		script.Init(false, true, false);
	}

	private void OnBtnClick(ButtonBase btnBase)
	{
		// infoList is indexed by the enum value minus one, so achievement types start at 1. An
		// unfinished achievement ignores the click.
		if(AchievementMgr.Instance.infoList[(int)AchievementType - 1].IsFinished)
		{
			AchievementMgr.Instance.SetAchievementGot(achievementType);
			GiveReward(rewardType);
		}
	}
		
	/// <summary>
	/// Reward types other than Cash and Energy grant nothing, but the achievement is still marked
	/// received.
	/// </summary>
	private void GiveReward(AchievementMgr.AchievementRewardType type)
	{
		switch(type)
		{
		case AchievementMgr.AchievementRewardType.Cash:
			DataManager.Instance.CashNum += rewardNum;
			AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Cash);						
			break;
		case AchievementMgr.AchievementRewardType.Energy:
			DataManager.Instance.EnergyNum += rewardNum;
			AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Energy);			
			break;	
		default:
			break;
		}
		
		// Marking it received before the refresh sends SetRewardSprite down the claimed branch,
		// which disables the collider so the reward cannot be claimed again.
		AchievementMgr.Instance.SetReceived(AchievementType);
		SetRewardSprite();
	}
	
	public void SetInfo(AchievementMgr.AchievementType type)
	{
		// These caches are used by SetRewardSprite, which is why SetInfo has to come first.
		boxCollider = btn.GetComponent<BoxCollider>();
		btnSprite = btn.GetComponent<UISprite>();
				
		AchievementType = type;
		rewardNum = AchievementMgr.Instance.infoList[(int)type - 1].rewardVal;
		totalHornorNum = AchievementMgr.Instance.infoList[(int)type - 1].tarAchieveVal;
		// The target must be set before this line, because the CurHornorNum setter divides by
		// totalHornorNum.
		CurHornorNum = AchievementMgr.Instance.infoList[(int)type - 1].achieveVal;
		descriptionLabel.text = AchievementMgr.Instance.infoList[(int)type - 1].description;		
		rewardType = AchievementMgr.Instance.infoList[(int)type - 1].rewardType;
		SetRewardSprite();
	}
	
	private void SetRewardSprite()
	{
		rewardNumLabel.pivot = UIWidget.Pivot.Center;
		
		// The button's TweenScale is reused, or added once if it is missing.
		if(btnTweenScale == null)
			btnTweenScale = btn.GetComponent<TweenScale>();
		
		if(btnTweenScale == null)	
			btnTweenScale = btn.AddComponent<TweenScale>();
		
		btnTweenScale.style = UITweener.Style.Once;
		btnTweenScale.from = Vector3.one;
		
		// The tween is reset to a one-shot from scale one before the state is chosen, so a button
		// that was pulsing stops.
		btnTweenScale.ResetToBeginning();
		
		// Claimed: the label is centred and shows "CLAIMED", the reward icon, collider and tween
		// are off, the scale is restored to one, and the method returns early.
		if(AchievementMgr.Instance.IsReceived(AchievementType))
		{
			rewardNumLabel.text = "CLAIMED";
			btnSprite.spriteName = "anniu_hui";
			rewardNumLabel.transform.localPosition = Vector3.zero;
			boxCollider.enabled = false;
			rewardTypeSprite.enabled = false;	
			btnTweenScale.enabled = false;
			
			btn.transform.localScale = Vector3.one;
			return;
		}
		
		// Not finished: the collider is off and the button uses the same sprite as the claimed
		// state, but the reward icon and amount still show below.
		if(!AchievementMgr.Instance.infoList[(int)AchievementType - 1].IsFinished)
		{
			boxCollider.enabled = false;
			btnSprite.spriteName = "anniu_hui";
		}
		else
		{
			boxCollider.enabled = true;
			btnTweenScale.enabled = true;
			
			btnSprite.spriteName = "anniu_liang";
			// Claimable: the button pulses back and forth between scale 1 and 0.8, taking 0.5
			// seconds each way.
			btnTweenScale.style = UITweener.Style.PingPong;
			btnTweenScale.from = Vector3.one;
			btnTweenScale.to = Vector3.one * 0.8f;
			btnTweenScale.duration = 0.5f;
								
			btnTweenScale.ResetToBeginning();
			btnTweenScale.PlayForward();
		}	
		
		rewardTypeSprite.enabled = true;
		// The amount label moves 15 units right, making room beside the reward icon.
		rewardNumLabel.transform.localPosition = Vector3.right * 15;
		
		// Any other reward type keeps whatever sprite name the icon already had.
		switch(rewardType)
		{
		case AchievementMgr.AchievementRewardType.Energy:
			rewardTypeSprite.spriteName = "tili";
			break;
		case AchievementMgr.AchievementRewardType.Cash:
			rewardTypeSprite.spriteName = "jinbi";
			break;				
		}
		
		rewardNumLabel.text = rewardNum.ToString();
	}
}
