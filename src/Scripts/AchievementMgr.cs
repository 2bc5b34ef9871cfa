/*
 * Tracks daily and lifetime achievement progress, loading definitions from the Achievement text
 * resource and keeping online time, claimed rewards and the current day in PlayerPrefs.
 * InitAchievementInfo runs on Start and on each focus gain. It reparses the definitions, restores
 * the saved state, and rolls over to a new day when the stored day differs from today.
 * GetAchievementState, which HasNewAchievementFinish calls, adds elapsed online time to OnlineTime
 * and copies DataManager counters into each entry, indexed by achievement type minus one. Claimed
 * rewards and reported achievements are kept as two separate bitmasks keyed by the enum value.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementMgr : MonoBehaviour {
	public static AchievementMgr Instance;
	public long startTimeSec;
	long onlineStartTime;

	public List<AchievementInfo> infoList;

	long  achieveStartDay;
	long onlineTime;
	/// <summary>
	/// Bitmask of claimed rewards: bit n is set once the reward for the type with value n is taken.
	/// Types start at 1, so bit 0 stays unused and CriticalTime uses bit 20.
	/// </summary>
	int rewardReceived;

	public bool canChange;

	#region Achievement Type
	public enum AchievementType
	{
		StartWork = 0x01,
		Attendance,
		HardWorking,
		Energetic,
		GoodStart,
		Experienced,
		Professional,
		Chief,
		WarmUp,
		Trouble,
		Disaster,
		Fired,
		InHospital,
		Unexpected,
		Emergency,
		RedCross,
		CTDiagnosis,
		ProAnalyser,
		Defibrillation,
		CriticalTime
		
	}
	
	public enum AchievementRewardType
	{
		Cash = 1,
		Energy,
	}
	
	/// <summary>
	/// Each setter stores and saves at once. Long values go through strings because PlayerPrefs has
	/// no long setter.
	/// </summary>
	private long AchieveStartDay {
		get { return achieveStartDay; }
		set { 
			achieveStartDay = value; 
			PlayerPrefs.SetString ("AchieveStartDay", achieveStartDay.ToString ());
			PlayerPrefs.Save ();
		}
	}

	public long OnlineTime {
		get { return onlineTime; }
		set { 
			onlineTime = value; 
			PlayerPrefs.SetString ("OnlineTime", onlineTime.ToString ());
			PlayerPrefs.Save ();
		}
	}

	private int RewardReceived {
		get { return rewardReceived; }
		set { 
			rewardReceived = value; 
			PlayerPrefs.SetInt ("RewardReceived", rewardReceived);
			PlayerPrefs.Save ();
		}
	}

	public bool IsReceived(AchievementType type)
	{
		return (RewardReceived & (1 << (int)type)) != 0;
	}

	public void SetReceived(AchievementType type)
	{
		rewardReceived |= (1 << (int)type);
		// Reassigning through the property is what writes the new mask to PlayerPrefs.
		RewardReceived = rewardReceived;
	}

	//测试用
	public void SetUnReceived(AchievementType type)
	{
		rewardReceived &= ~(1 << (int)type);
		RewardReceived = rewardReceived;
	}
	#endregion

	//锁屏后恢复
	void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus) {
			InitAchievementInfo();
			if (DataManager.TimeSec.Today != AchieveStartDay) 
			{
				RefreshAchievement ();
				OnlineTime = 0;
			}

			onlineStartTime = DataManager.TimeSec.LocalTime;
		}else {
			if(canChange)
			{
			// Adds the time since the last stamp. A stamp of -1 from InitAchievementInfo means
			// there is none, so nothing is added.
			OnlineTime +=  onlineStartTime > 0? (DataManager.TimeSec.LocalTime - onlineStartTime): 0;
			}
		}
	}

	public class AchievementInfo
	{
		public AchievementType achieveType;
		public string description;
		public int achieveVal;
		public int tarAchieveVal;
		public AchievementRewardType rewardType;
		public int rewardVal;
		public bool isRefresh;
			
		public bool IsFinished {
			get {return achieveVal >= tarAchieveVal; }
		}
	}

	/// <summary>
	/// Each line has the form prefix@suffix#target#rewardType#rewardValue#refreshFlag. For example,
	/// "Work @ minutes#30#1#100#1" gives the description "Work 30 minutes", a Cash reward of 100,
	/// and a daily reset.
	/// </summary>
	void ParseText()
	{
		infoList = new List<AchievementInfo> ();
		TextAsset textAsset=Resources.Load("Achievement") as TextAsset;
		string[] Lines=textAsset.text.Split(new char[]{'\n'});
		
		for(int i=0;i<Lines.Length;i++)
		{
			string[] SplitLines=Lines[i].Split(new char[]{'#'});
			string[] description=SplitLines[0].Split(new char[]{'@'});
			
			AchievementInfo info = new AchievementInfo();
			info.achieveType=(AchievementType)(i+1);
			info.tarAchieveVal=int.Parse(SplitLines[1]);
			info.description = description[0] + info.tarAchieveVal.ToString() + description[1];
			info.rewardVal=int.Parse(SplitLines[3]);
			info.isRefresh = int.Parse(SplitLines[4]) == 1;
			info.rewardType=(AchievementRewardType)(int.Parse(SplitLines[2]));
			
			infoList.Add(info);
		}
	}

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}
	}
	
	void Start () {
		InitAchievementInfo();
	}
	

	
	
	void InitAchievementInfo()
	{
		ParseText();
		onlineStartTime = -1;
		if (PlayerPrefs.HasKey ("AchieveStartDay")) {
			// Saved values go straight into the fields, so loading does not rewrite PlayerPrefs.
			achieveStartDay=long.Parse(PlayerPrefs.GetString ("AchieveStartDay"));
		} else {
			AchieveStartDay = DataManager.TimeSec.Today;
		}
		if (PlayerPrefs.HasKey ("OnlineTime")) {
			onlineTime=long.Parse(PlayerPrefs.GetString ("OnlineTime"));
		} else {
			OnlineTime = 0;
		}
		
		if (PlayerPrefs.HasKey ("RewardReceived")) {
			rewardReceived = PlayerPrefs.GetInt ("RewardReceived");
		} else {
			RewardReceived = 0;
		}

		if (PlayerPrefs.HasKey ("AchievemetnGot")) {
			achievementGot = PlayerPrefs.GetInt ("AchievemetnGot");
		} else {
			achievementGot = 0;
		}

		if (AchieveStartDay != DataManager.TimeSec.Today) 
		{
			RefreshAchievement ();
			OnlineTime = 0;
		}
		onlineStartTime = DataManager.TimeSec.LocalTime;
	}

	
	
	//获取成就状态
	public void GetAchievementState()
	{
		if (DataManager.TimeSec.Today != AchieveStartDay) 
		{
			RefreshAchievement ();
		} 
		else {
			// Only the interval since the last stamp is added, and the stamp is reset at the end,
			// so consecutive calls do not count the same seconds twice.
			OnlineTime += onlineStartTime > 0 ? (DataManager.TimeSec.LocalTime - onlineStartTime) : 0;

			SetTimeAchievement();
			SetCompleteAchievement();
			SetFailAchievement();
			SetOther();
		}
		SetUnRefresh();
		onlineStartTime = DataManager.TimeSec.LocalTime;
	}
	
	
	void SetUnRefresh() 
	{
		
		// Lifetime counters are refreshed on every call, whether or not the day changed. Energetic
		// adds today's whole minutes to the saved total.
		infoList[(int)AchievementType.Energetic - 1].achieveVal = DataManager.Instance.TotalOnlineTime + (int)(OnlineTime/60);
		
		infoList[(int)AchievementType.Chief - 1].achieveVal = DataManager.Instance.OperationCompletenum;
		
		infoList[(int)AchievementType.Fired - 1].achieveVal = DataManager.Instance.DeathNum;
		
		infoList [(int)AchievementType.ProAnalyser - 1].achieveVal = DataManager.Instance.CTNumber;
	}
	
	public bool HasNewAchievementFinish() 
	{
		GetAchievementState();
		
		for (int i = 0; i < infoList.Count; i++) 
		{
			if(infoList[i].IsFinished && !IsReceived(infoList[i].achieveType))
			{
				return true;
			}
		}
		return false;
	}
	
	void SetTimeAchievement()
	{
		// Covers indices 0 to 2, StartWork through HardWorking, all fed today's online minutes;
		// for example, 150 seconds gives 2.
		for(int i = (int)AchievementType.StartWork -1; i <= (int)AchievementType.HardWorking - 1; i++)
		{
			infoList[i].achieveVal = (int)(OnlineTime/60);
		}
	}
	
	void SetCompleteAchievement()
	{
		for(int i = (int)AchievementType.GoodStart - 1; i <=(int)AchievementType.Professional - 1; i++)
		{
			infoList[i].achieveVal = DataManager.Instance.TodayCompleteNum;
		}
	}
	
	void SetFailAchievement()
	{
		for(int i = (int)AchievementType.WarmUp - 1; i <= (int)AchievementType.Disaster - 1; i++)
		{
			infoList[i].achieveVal = DataManager.Instance.TodayFailNum;
		}
	}
	
	void SetOther()
	{
		infoList[(int)AchievementType.InHospital - 1].achieveVal = DataManager.Instance.TodayHospital;
		
		infoList[(int)AchievementType.Unexpected - 1].achieveVal = DataManager.Instance.TodayElevator;
		
		infoList[(int)AchievementType.Emergency - 1].achieveVal = DataManager.Instance.TodayAmbulance;
		
		infoList[(int)AchievementType.RedCross - 1].achieveVal = DataManager.Instance.TodayBattleField;
		
		infoList[(int)AchievementType.CTDiagnosis - 1].achieveVal = DataManager.Instance.TodayCTNum;
		
		infoList[(int)AchievementType.Defibrillation - 1].achieveVal = DataManager.Instance.TodayChuChanNum;
		
		infoList[(int)AchievementType.CriticalTime - 1].achieveVal = DataManager.Instance.LowHealthFinish;
	}

	void RefreshAchievement()
	{
		if(infoList == null)
			return;
		for (int i = 0; i < infoList.Count; i++) 
		{
			if(infoList[i].isRefresh)
			{
				infoList[i].achieveVal = 0;
				// Only entries flagged to refresh lose their progress and their claimed bit; the
				// others keep both.
				rewardReceived &=  ~(1 << (int)infoList[i].achieveType);
			}
		}
		// Today's minutes move into the lifetime total before today's counters are cleared.
		DataManager.Instance.TotalOnlineTime += (int)(OnlineTime/60);
		DataManager.Instance.ClearTodayData();

		RewardReceived = rewardReceived;
		AchieveStartDay = DataManager.TimeSec.Today;
		
		long dayStartTime = AchieveStartDay * DataManager.SecOfOneDay;

		// Clamping the session start to midnight keeps the previous day's time out of the new day.
		// A session stamped at 23:50 and checked at 00:20 gives an OnlineTime of 1200 seconds.
		onlineStartTime = onlineStartTime > dayStartTime? onlineStartTime: dayStartTime;
		OnlineTime = onlineStartTime > 0? (DataManager.TimeSec.LocalTime - onlineStartTime): 0;
	}
	#region Achievement Got

	private bool IsAchievementGot(AchievementType type)
	{
		return (achievementGot & (1 << (int)type)) != 0;
	}

	int achievementGot;

	/// <summary>
	/// Reports a type to Flurry only the first time it is marked. The daily refresh does not touch
	/// this mask, so a reset achievement is not reported again.
	/// </summary>
	public void SetAchievementGot(AchievementType type)
	{
		if (IsAchievementGot (type))
			return;

		achievementGot |= (1 << (int)type);

		Platform.Flurry_Achievement (type);

		PlayerPrefs.SetInt ("AchievemetnGot", achievementGot);
		PlayerPrefs.Save ();
	}
	#endregion
}
