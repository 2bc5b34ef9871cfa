/*
 * Keeps the player's saved game state in PlayerPrefs and exposes it through properties whose
 * setters store the new value and save at once. Awake runs InitData, which handles each key in one
 * of two ways: if the key exists, it loads the value straight into the field; if not, it assigns a
 * default through the property so the default is written too. InitData also loads the star
 * thresholds, CT scan times and bleeding values from text resources. Start then loads the 48-entry
 * level type table that the OperationCompletenum setter reads, so that setter's per-level branch
 * needs Start to have run. Equipped tools, infinite tools and the tools used this session are kept
 * as bit masks indexed by enum value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataManager : MonoBehaviour {

	/// <summary>
	/// Times are in whole seconds. LocalTime counts from DateTime's zero tick, so it is used here
	/// through differences against FirstStartTime or by division into days.
	/// </summary>
	public struct TimeSec
	{
		public static long ServerTime
		{
			get{ return Platform.GetServerTime(); }
		}
		
		public static long LocalTime
		{
			// Ticks are 100 ns units, so dividing by TicksPerSecond (10,000,000) truncates the
			// local clock to whole seconds.
			get{ return (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond); }
		}
		
		public static long ServerTimeSpan
		{
			get{ return ServerTime - FirstStartTime; }
		}
		
		public static long LocalTimeSpan
		{
			// Gives the local seconds since the first recorded start. FirstStartTime is a static
			// that stays 0 until InitData sets it, so before any Awake this returns the whole
			// LocalTime.
			get{ return LocalTime - FirstStartTime; }
		}
		
		public static long Today
		{
			// Gives the local day number, e.g. LocalTime 172,900 gives day 2. This is the same
			// unit that the LastGetBonusDay setter stores.
			get{ return LocalTime / SecOfOneDay; }
		}
	}
	
	/// <summary>
	/// Values start at 1 so that each can serve as a bit index. 1–5 are regular tools, 6–8 are
	/// special tools, and 9–13 are low-grade tools, which IsToolEquipped maps onto bits 6–10.
	/// </summary>
	public enum ShopToolType
	{
		Knife = 1,
		NeedleA = 2,
		Tweezers = 3,
		Spray = 4,
		Bandage = 5,
		NeedleB = 6,
		ElecSaw = 7,
		Drill = 8,
		LowKnife = 9,
		LowSyrine = 10,
		LowTweezers = 11,
		LowSpray = 12,
		LowBandage = 13,
	}
	
	/// <summary>
	/// These are bit positions in equippedTool: regular tools at 1–5 and low-grade ones at 6–10.
	/// Each low-grade position is its ShopToolType value minus 3.
	/// </summary>
	public enum EquippedToolType
	{
		Knife = 1,
		Syrine = 2,
		Tweezers = 3,
		Spray = 4,
		Bandage = 5,
		LowKnife = 6,
		LowSyrine = 7,
		LowTweezers = 8,
		LowSpray = 9,
		LowBandage = 10,
	}
	
	private const int ShopToolNum = 2;
	public const int EnergyInterval = 600;
	public const int MaxEnergyNum = 10;
	public const int SingleSaleTime = 172800;// 一单优惠体验的时间是2880分钟(48小时)  
	public const int SecOfOneMinute = 60;
	public const int SecOfOneDay = 86400;
	public const int totalHealth = 4000;
	/// <summary>
	/// Set by the first DataManager to wake. Later instances still run InitData but do not replace
	/// it.
	/// </summary>
	public static DataManager Instance;
	
	/// <summary>
	/// Holds the absolute LocalTime seconds of the first launch. It is saved as a string under
	/// "StartTime" because it is a long.
	/// </summary>
	public static long FirstStartTime;           // 纪录开始时间
	/// <summary>
	/// Compared with LocalTimeSpan in SaleTimeOver, so it is an offset in seconds from
	/// FirstStartTime, not an absolute time.
	/// </summary>
	private int saleTime;                        // 下次再触发优惠的时间  "864000"  两次的时间间隔是10天
	public bool showSale;                        // 是否显示优惠
	private long lastGiveEnergyTime;
	
	/// <summary>
	/// Handlers receive the value from before the change and can read the new one from the
	/// property. The int argument converts to float implicitly.
	/// </summary>
	public delegate void OnValueChange(float startVal);
	public event OnValueChange OnEnergyChange;
	private int energyNum;
	public event OnValueChange OnCashChange;
	private int cashNum;
	
	/// <summary>
	/// Holds a day number (seconds divided by SecOfOneDay), not seconds.
	/// </summary>
	private long lastGetBonusDay;       // 最后一次领取每日奖励的时间
	private int continousDailyBonus;    // 连续每日登陆的天数，登陆一局加1
	
	private int unlockLevel;            // 解锁到的关卡(最后一关)
	/// <summary>
	/// Bit mask over EquippedToolType positions; a set bit means equipped.
	/// </summary>
	private int equippedTool;           // 装备的工具
	private bool isFirstPlay;
	
	private int totalOperationNum;      // 总共播放的动画(手术)次数
	private int operationCompleteNum;   // 操作手术关卡的成功次数
	private bool isFirstBackMainTable;  // 是否是第一次返回主界面
	private int deathNum;               // 手术关卡死亡的号码
	private int rescueNum;
	private int todayCompleteNum;       // 今日：成功次数总共(疾病关卡完成成功数量+手术关卡成功数量)
	private int todayFailNum;           // 今日：失败次数总共(疾病关卡完成失败数量+手术关卡失败数量)
	private int todayCTNum;             // 今日：CT关卡的数量
	private int todayChuChanNum;        // 今日：触贴关卡的数量
	private int todayHospital;          // 今日：HOSPITAL关卡的数量
	private int todayElevator;          // 今日：ELEVATOR关卡的数量
	private int todayAmbulance;         // 今日：AMBULANCE关卡的数量
	private int todayBattleField;       // 今日：BATLEFIELD关卡的数量
	
	private int ctNum;                  // 进入CT游戏的数量(永久记录)
	private int lowHealthFinish;         
	private int totalOnlineTime;        // 总共在线的秒数
	/// <summary>
	/// One bit per ShopToolType value, set by SetToolInfinity.
	/// </summary>
	private int infinityTool;           // 每种工具的无限次数 1代表开    0 代表未开启
	
	public int curToolPrice;            // 当前工具商店买工具工具的价格
	public int curLevelIndex;           // 当前关卡的索引 
	public long milliSecPast;           // 手术关卡完成所花的时间
	public ShopToolType curShopToolType;// 当前工具商店买工具的工具 
	public bool isShopToolNumDirty;
	public bool finishCTGame;           // 完成CT游戏标志
	public bool winCTGame;              // 赢得CT游戏标志
	public int finalHealth;             // 当前主角的生命值
	/// <summary>
	/// Session-only mask that is not written to PlayerPrefs. ResetShopToolUsedState clears it.
	/// </summary>
	private int toolsUsed;              // 正在使用的工具
	
	private bool notification;
	private bool hasShowRating;
	
	public int leftSaleTime;            // 在优惠界面 剩余多长时间(秒为单位)
	public int curSaleIndex;            // 当前优惠的索引(是总优惠个数中的索引 优惠是一起拿出来显示的如果是第一个那么为0，以此类推)
	public bool isFirstIn;              // 是否是第一次进入MainTable界面
	public bool isKeyStepFinish;        // 关卡是否通过
	private bool hasShowChuChanTutorial;// 触贴关卡引导
	private bool hasShowAdrenalineTutorial;// 注射关卡引导
	/// <summary>
	/// Filled in Start with 48 entries, one for each of the first three levels in every group of
	/// four.
	/// </summary>
	public int[] levelTypeList;         // 语言表对应层类型
	private bool hasShowChangePageTutorial;
	public bool gotoNextStage;          // 是否已经移动到LevelSceneGroup的位置，再播放过关动画
	
	public List<int> unlockStarNumList;// 解锁所需要的星星数量(根据星星数目分组)
	
	private bool hasShowAdrenalExiseTutorial;
	public List<int> levelBleedingList;// 播放动画的级别(根据字面数目分组  一共48个关卡是4个一个主题 比如第一个：关卡1 关卡2 关卡3 过关动画，除了最后过关动画不是，前3个是从表中取值的)
	public List<int> levelTimeList;    // CT游戏根据层数得到各个扫描的时间

	private bool hasUsedAdrenaline;
	private bool hasUsedAED;
	public string patientName;
	public string patientSex;
	public string descriptionStr;       // 菜单界面关卡描述(每一个都是）
	public string operationStr;
	
	public bool canDropNewOrgan;        // 拿新器官是否动画是否结束
	public SingleLevel singleLevel;
	public int knifeTimes;
	public bool knifeTimesValid;
	
	public GameObject bagBtn;           // 包按钮
	public GameObject equipBtn;         // 装备按钮
	private bool isFirstBuyShopTool;
	public bool showSBGesture;          // 是否在UIEliminate界面播放手势指导(播放一次)
	public GameObject undoWound;
	public int undoBleeding;
	public int undoHealth;

	/// <summary>
	/// InitData runs after the Instance check, so every DataManager loads from PlayerPrefs even if
	/// it did not become Instance.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		InitData();
	}

	public int GetLevelStar(int levelIndex)
	{
		// One key per level. Negative indexes give keys such as "LevelStar-4", which TotalStarNum
		// also reads. A missing key reads as 0 stars.
		string starStr = "LevelStar" + levelIndex;
		if (PlayerPrefs.HasKey(starStr))
		{
			return PlayerPrefs.GetInt(starStr);
		}
		return 0;
	}

	public void SetLevelStar(int levelIndex, int starNum)
	{
		// Clamped to 0–3, so each level adds at most 3 to TotalStarNum.
		starNum = Mathf.Clamp(starNum, 0, 3);
		string starStr = "LevelStar" + levelIndex;
		PlayerPrefs.SetInt(starStr, starNum);
		PlayerPrefs.Save();
	}

	public int SaleTime
	{
		get{ return saleTime; }
		set{ saleTime = value; PlayerPrefs.SetInt("SaleTime", saleTime); PlayerPrefs.Save(); }
	}

	public long LastGiveEnergyTime
	{
		get{ return lastGiveEnergyTime; }
		// Stored as a string because PlayerPrefs has no long setter, and InitData parses it back
		// with long.Parse.
		set{ lastGiveEnergyTime = value; PlayerPrefs.SetString("LastGiveEnergyTime", lastGiveEnergyTime.ToString()); PlayerPrefs.Save(); }
	}

	public int EnergyNum
	{
		get{ return energyNum; }
		set
		{
			// The old value is captured first so listeners can work out the change; going from 3
			// to 5, they receive 3.
			int oldEnergyNum = energyNum;
			// The clamp only stops negatives, so spending more than is held leaves 0.
			energyNum = Mathf.Clamp(value, 0, int.MaxValue);
			PlayerPrefs.SetInt("EnergyNum", energyNum); PlayerPrefs.Save();
			if (OnEnergyChange != null)
			{
				OnEnergyChange(oldEnergyNum);
			}
		}
	}
	
	public int CashNum
	{
		get{ return cashNum; }
		set
		{
			int oldCashNum = cashNum;
			cashNum = Mathf.Clamp(value, 0, int.MaxValue);
			PlayerPrefs.SetInt("CashNum", cashNum); PlayerPrefs.Save();
			if (OnCashChange != null)
			{
				OnCashChange(oldCashNum);
			}
		}
	}
	
	/// <summary>
	/// Becomes true once the seconds since first start reach SaleTime. With the default 864000,
	/// that is ten days after the first launch.
	/// </summary>
	public bool SaleTimeOver
	{
		get{ return TimeSec.LocalTimeSpan >= SaleTime; }
	}
	
	public long LastGetBonusDay
	{
		get{ return lastGetBonusDay; }
		// Callers pass seconds and the day number is stored, e.g. 259200 becomes 3. InitData
		// passes 0, which stores day 0.
		set{ lastGetBonusDay = value / SecOfOneDay; PlayerPrefs.SetString("LastGetBonusDay", lastGetBonusDay.ToString()); PlayerPrefs.Save(); }
	}
	
	public int ContinousDailyBonus
	{
		get{ return continousDailyBonus; }
		set
		{
			continousDailyBonus = value;
			// The streak wraps: setting 8 stores 0, so the stored range is 0–7.
			if (continousDailyBonus > 7)
			{
				continousDailyBonus = 0;
			}
			PlayerPrefs.SetInt("ContinousDailyBonus", continousDailyBonus);
			PlayerPrefs.Save();
		}
	}
	
	private int UnlockLevel
	{
		get{ return unlockLevel; }
		set{ unlockLevel = value; PlayerPrefs.SetInt("UnlockLevel", unlockLevel); PlayerPrefs.Save(); }
	}
	
	private void Start()
	{
		// Runs after every object's Awake. The OperationCompletenum setter indexes the table
		// loaded here.
		ParseLevelTypeText();
	}
	
	private void InitData()
	{
		showSale = false;
		if (!PlayerPrefs.HasKey("Unlock-4"))
		{
			PlayerPrefs.SetInt("Unlock-4", 0);
		}
		
		if (PlayerPrefs.HasKey("StartTime"))
		{
			// long.Parse throws if the stored string is not an integer.
			FirstStartTime = long.Parse(PlayerPrefs.GetString("StartTime"));
		}
		else
		{
			FirstStartTime = TimeSec.LocalTime;
			PlayerPrefs.SetString("StartTime", FirstStartTime.ToString());
		}
		
		// This is the pattern for each value: a stored key goes straight into the field with no
		// save or event, while a missing key goes through the property so the default is written.
		if (PlayerPrefs.HasKey("LastGiveEnergyTime"))
		{
			lastGiveEnergyTime = long.Parse(PlayerPrefs.GetString("LastGiveEnergyTime"));
		}
		else
		{
			LastGiveEnergyTime = TimeSec.LocalTime;
		}
		
		if (PlayerPrefs.HasKey("EnergyNum"))
		{
			energyNum = PlayerPrefs.GetInt("EnergyNum");
		}
		else
		{
			EnergyNum = MaxEnergyNum;
		}
		
		if (PlayerPrefs.HasKey("CashNum"))
		{
			cashNum = PlayerPrefs.GetInt("CashNum");
		}
		else
		{
			CashNum = 0;
		}
		
		if (PlayerPrefs.HasKey("LastGetBonusDay"))
		{
			lastGetBonusDay = long.Parse(PlayerPrefs.GetString("LastGetBonusDay"));
		}
		else
		{
			LastGetBonusDay = 0;
		}
		
		if (PlayerPrefs.HasKey("ContinousDailyBonus"))
		{
			continousDailyBonus = PlayerPrefs.GetInt("ContinousDailyBonus");
		}
		else
		{
			ContinousDailyBonus = 0;
		}
		
		if (PlayerPrefs.HasKey("UnlockLevel"))
		{
			unlockLevel= PlayerPrefs.GetInt("UnlockLevel");
		}
		else
		{
			// The default unlocks up to 64, the same bound TotalStarNum walks to.
			UnlockLevel = 64;
		}
		
		if (PlayerPrefs.HasKey("TotalOperationNum"))
		{
			totalOperationNum = PlayerPrefs.GetInt("TotalOperationNum");
		}
		else
		{
			TotalOperationNum = 0;
		}
		
		if (PlayerPrefs.HasKey("OperationCompleteNum"))
		{
			operationCompleteNum = PlayerPrefs.GetInt("OperationCompleteNum");
		}
		else
		{
			// Going through the setter also increments TodayCompleteNum, plus a per-type counter
			// when UIPlaying.Instance exists. InitialTodayData runs later and reloads or clears
			// the today counters.
			OperationCompletenum = 0;
		}
		
		if (PlayerPrefs.HasKey("DeathNum"))
		{
			deathNum = PlayerPrefs.GetInt("DeathNum");
		}
		else
		{
			DeathNum = 0;
		}
		
		if (PlayerPrefs.HasKey("RescueNum"))
		{
			rescueNum = PlayerPrefs.GetInt("RescueNum");
		}
		else
		{
			RescueNum = 0;
		}

		if (PlayerPrefs.HasKey("CTNumber"))
		{
			ctNum = PlayerPrefs.GetInt("CTNumber");
		}
		else
		{
			CTNumber = 0;
		}
		
		if (PlayerPrefs.HasKey("TotalOnlineTime"))
		{
			totalOnlineTime = PlayerPrefs.GetInt("TotalOnlineTime");
		}
		else
		{
			TotalOnlineTime = 0;
		}
		
		if (PlayerPrefs.HasKey("Notification"))
		{
			notification = PlayerPrefs.GetInt("Notification") == 1;
		}
		else
		{
			Notification = true;
		}

		if (PlayerPrefs.HasKey("InfinityTool"))
		{
			infinityTool = PlayerPrefs.GetInt("InfinityTool");
		}
		else
		{
			// Not written back here; the key first appears when SetToolInfinity runs.
			infinityTool = 0;
		}
		
		// Only the key's presence matters. It exists once IsFirstPlay has been set to false.
		if (PlayerPrefs.HasKey("IsFirstPlay"))
		{
			IsFirstPlay = false;
		}
		else
		{
			IsFirstPlay = true;
		}
		
		if (PlayerPrefs.HasKey("SaleTime"))
		{
			 saleTime = PlayerPrefs.GetInt("SaleTime");
		}
		else
		{
			// 5 × 172800 = 864000 seconds, which is ten days after the first start.
			SaleTime = SingleSaleTime * 5;// 体验10天的优惠
		}
		
		GetUnlockStarNumList();
		// These flags are stored as key presence. The setters write 0, and only HasKey is checked
		// here.
		hasShowChuChanTutorial = PlayerPrefs.HasKey("HasShowChuChanTutorial");
		hasShowAdrenalineTutorial = PlayerPrefs.HasKey("HasShowAdrenalineTutorial");
		hasShowRating = PlayerPrefs.HasKey("ShowRating");
		hasShowChangePageTutorial = PlayerPrefs.HasKey("HasShowChangePageTutorial");
		// The check is inverted: a missing key means this is the first time.
		isFirstBackMainTable = !PlayerPrefs.HasKey("IsFirstBackMainTable");
		
		hasShowAdrenalExiseTutorial = PlayerPrefs.HasKey("HasShowAdrenalExiseTutorial");
		hasUsedAED = PlayerPrefs.HasKey("HasUsedAED");
		hasUsedAdrenaline = PlayerPrefs.HasKey("HasUsedAdrenaline");
		isFirstBuyShopTool = !PlayerPrefs.HasKey("IsFirstBuyShopTool");
		
		InitialTodayData();
		GetBleedingAndTimeList();
		
		isFirstIn = true;
		
		if (PlayerPrefs.HasKey("EquippedTool"))
		{
			equippedTool = PlayerPrefs.GetInt("EquippedTool");
		}
		else
		{
			equippedTool = 0;
			// By default every low-grade tool is equipped: bits 6–10 give the mask
			// 64+128+256+512+1024 = 1984.
			for (int i = (int) EquippedToolType.LowKnife; i <= (int) EquippedToolType.LowBandage; ++i)
			{
				equippedTool |= (1 << i);
			}
		}
		
		// This one save also covers writes that bypassed the setters, such as "StartTime" and
		// "Unlock-4".
		PlayerPrefs.Save();
		isShopToolNumDirty = false;
	}
	
	/// <summary>
	/// Maps a shop type to its equipped bit. Types 1–5 map directly and 9–13 map to bits 6–10;
	/// NeedleB always counts as equipped, while ElecSaw and Drill never do. For example, LowSpray
	/// (12) checks bit 9.
	/// </summary>
	public bool IsToolEquipped(ShopToolType type)
	{
		int typeInt = (int) type;
		if (typeInt == (int) ShopToolType.NeedleB)
		{
			return true;
		}
		
		if (typeInt < (int) ShopToolType.ElecSaw)
		{
			return (((1 << typeInt) & equippedTool) != 0);
		}
		
		if (typeInt > (int) ShopToolType.Drill)
		{
			return (((1 << (typeInt - 3)) & equippedTool) != 0);
		}
		return false;
	}
	
	public void SetToolEquipped(ShopToolType type)
	{
		int typeInt = (int) type;
		// Special tools (6–8) have no equipped bit, so nothing changes for them.
		if (typeInt > (int) ShopToolType.Bandage && typeInt <= (int) ShopToolType.Drill)
		{
			return;
		}
		
		// Equipping swaps a tool with its counterpart. Knife (1) sets bit 1 and clears bit 6;
		// LowKnife (9) becomes bit 6 and clears bit 1.
		int lowTypeInt = typeInt + 5;
		if (typeInt > (int) ShopToolType.Drill)
		{
			typeInt -= 3;
			lowTypeInt = typeInt - 5;
		}
		
		equippedTool |= (1 << typeInt);
		equippedTool &= ~(1 << lowTypeInt);
		
		PlayerPrefs.SetInt("EquippedTool", equippedTool);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Only false is saved. Setting true changes memory alone, and a stored key keeps later
	/// launches false.
	/// </summary>
	public bool IsFirstPlay
	{
		get{ return isFirstPlay; }
		set
		{
			isFirstPlay = value;
			if (!isFirstPlay)
			{
				PlayerPrefs.SetInt("IsFirstPlay", 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	public int TotalOperationNum
	{
		get{ return totalOperationNum; }
		set{ totalOperationNum = value; PlayerPrefs.SetInt("TotalOperationNum", totalOperationNum); PlayerPrefs.Save(); }
	}
	
	public int OperationCompletenum
	{
		get{ return operationCompleteNum; }
		set
		{
			operationCompleteNum = value;
			// A negative curLevelIndex skips the per-type counters but still counts toward today's
			// total below.
			if (curLevelIndex >= 0 && UIPlaying.Instance != null)
			{
				int type = -1;
				// Levels come in groups of four. The fourth (index % 4 == 3) is type 4 without a
				// table lookup and also counts as a rescue.
				if (curLevelIndex % 4 == 3)
				{
					type = 4;
				}
				else
				{
					// Converts the level to an index in the 48-entry table, which holds only the
					// first three levels of each group. Level 9 gives 2*3+1 = 7, and level 62
					// gives 47.
					int index = (curLevelIndex / 4 * 3) + (curLevelIndex % 4);
					type = levelTypeList[index];
				}

				switch (type)
				{
				case 1:
					++TodayHospital;
					break;
				case 2:
					++TodayElevator;
					break;
				case 3:
					++TodayAmbulance;
					break;
				case 4:
					++TodayBattleField;
					++RescueNum;
					break;
				}
			}
			// Runs even when the per-level branch is skipped.
			++TodayCompleteNum;
			PlayerPrefs.SetInt("OperationCompleteNum", operationCompleteNum);
			PlayerPrefs.Save();
		}
	}
	
	public bool IsFirstBackMainTable
	{
		get{ return isFirstBackMainTable; }
		set
		{
			// Writes only on the first change from true to false; later changes affect memory
			// only.
			if (!value && isFirstBackMainTable)
			{
				PlayerPrefs.SetInt("IsFirstBackMainTable", 0);
				PlayerPrefs.Save();
			}
			isFirstBackMainTable = value;
		}
	}
	
	public int DeathNum
	{
		get{ return deathNum; }
		set{ deathNum = value; PlayerPrefs.SetInt("DeathNum", deathNum); PlayerPrefs.Save(); }
	}
	
	public int RescueNum
	{
		get{ return rescueNum; }
		set{ rescueNum = value; PlayerPrefs.SetInt("RescueNum", rescueNum); PlayerPrefs.Save(); }
	}
	
	public int TodayCompleteNum 
	{
		get{return todayCompleteNum;}
		set{todayCompleteNum = value; PlayerPrefs.SetInt("TodayCompleteNum", todayCompleteNum); PlayerPrefs.Save();}
	}
	
	public int TodayFailNum
	{
		get{return todayFailNum;}
		set{todayFailNum = value; PlayerPrefs.SetInt("TodayFailNum", todayFailNum); PlayerPrefs.Save();}
	}

	public int TodayCTNum
	{
		get{return todayCTNum;}
		set{todayCTNum = value; PlayerPrefs.SetInt("TodayCTNum", todayCTNum);PlayerPrefs.Save();}
	}
	
	public int TodayChuChanNum
	{
		get{return todayChuChanNum;}
		set{todayChuChanNum = value; PlayerPrefs.SetInt("TodayChuChanNum", todayChuChanNum);PlayerPrefs.Save();}
	}
	
	public int TodayHospital
	{
		get{return todayHospital;}
		set{todayHospital = value; PlayerPrefs.SetInt("TodayHospital", todayHospital);PlayerPrefs.Save();}
	}
	
	public int TodayElevator
	{
		get{return todayElevator;}
		set{todayElevator = value; PlayerPrefs.SetInt("TodayElevator", todayElevator);PlayerPrefs.Save();}
	}
	
	public int TodayAmbulance
	{
		get{return todayAmbulance;}
		set{todayAmbulance = value; PlayerPrefs.SetInt("TodayAmbulance", todayAmbulance);PlayerPrefs.Save();}
	}
	
	public int TodayBattleField
	{
		get{return todayBattleField;}
		set{todayBattleField = value; PlayerPrefs.SetInt("TodayBattleField", todayBattleField);PlayerPrefs.Save();}
	}
	
	public int CTNumber
	{
		get{ return ctNum; }
		set{ ctNum = value; PlayerPrefs.SetInt("CTNumber", ctNum); PlayerPrefs.Save(); }
	}
	
	public int LowHealthFinish
	{
		get{ return lowHealthFinish; }
		set{ lowHealthFinish = value; PlayerPrefs.SetInt("LowHealthFinish", lowHealthFinish); PlayerPrefs.Save(); }
	}

	public int TotalOnlineTime
	{
		get{ return totalOnlineTime; }
		set{ totalOnlineTime = value; PlayerPrefs.SetInt("TotalOnlineTime", totalOnlineTime); PlayerPrefs.Save(); }
	}
	
	private void InitialTodayData()
	{
		// The "TodayBattleField" key stands in for all nine today counters. When it is missing,
		// they are all reset through their setters, which writes zeros.
		if (!PlayerPrefs.HasKey("TodayBattleField"))
		{// 如果没有今天的任何数据非重置为0
			ClearTodayData();
		}
		else
		{
			todayCompleteNum = PlayerPrefs.GetInt("TodayCompleteNum");
			todayFailNum = PlayerPrefs.GetInt("TodayFailNum");
			todayCTNum = PlayerPrefs.GetInt("TodayCTNum");
			todayChuChanNum = PlayerPrefs.GetInt("TodayChuChanNum");
			todayHospital = PlayerPrefs.GetInt("TodayHospital");
			todayElevator = PlayerPrefs.GetInt("TodayElevator");
			todayAmbulance = PlayerPrefs.GetInt("TodayAmbulance");
			todayBattleField = PlayerPrefs.GetInt("TodayBattleField");
			lowHealthFinish = PlayerPrefs.GetInt("LowHealthFinish");
		}
	}
	
	public void ClearTodayData()
	{
		// Each setter saves on its own, so this writes nine keys and calls Save nine times.
		TodayCompleteNum = 0;
		TodayFailNum = 0;
		TodayCTNum = 0;
		TodayChuChanNum = 0;
		TodayHospital = 0;
		TodayElevator = 0;
		TodayAmbulance = 0;
		TodayBattleField = 0;
		LowHealthFinish = 0;
	}
	
	/// <summary>
	/// A stored count takes priority. Otherwise ElecSaw, Drill and the regular tools default to 0,
	/// and the low-grade tools default to 1.
	/// </summary>
	public int GetToolNum(ShopToolType type)
	{
		string toolStr = "ShopToolType" + (int) type;
		if (PlayerPrefs.HasKey(toolStr))
		{
			return PlayerPrefs.GetInt(toolStr);
		}
		if (type == ShopToolType.Drill || type == ShopToolType.ElecSaw)
		{
			return 0;
		}
		if ((int) type > (int) ShopToolType.Drill)
		{
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Adds num to the current count instead of replacing it. Low-grade types are ignored, so
	/// without a stored key they keep reading as 1.
	/// </summary>
	public void SetToolNum(ShopToolType type, int num)
	{
		if ((int) type > (int) ShopToolType.Drill)
		{
			return;
		}
		string toolStr = "ShopToolType" + (int) type;
		int stNum = GetToolNum(type);
		PlayerPrefs.SetInt(toolStr, (stNum + num));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Returns the regular tools (1–5) that are equipped but have a count of 0.
	/// </summary>
	public List<ShopToolType> CheckShopToolNum()
	{
		List<ShopToolType> returnTypeList = new List<ShopToolType>();
		for (int i = (int) ShopToolType.Knife; i <= (int) ShopToolType.Bandage; ++i)
		{
			ShopToolType type = (ShopToolType) i;
			if (GetToolNum(type) == 0 && IsToolEquipped(type))
			{
				returnTypeList.Add(type);
			}
		}
		return returnTypeList;
	}
	
	/// <summary>
	/// Sets the type's bit and adds 100 to its count. A low-grade type gets the bit, but SetToolNum
	/// leaves its count unchanged.
	/// </summary>
	public void SetToolInfinity(ShopToolType type)
	{
		infinityTool |= (1 << (int) type);
		SetToolNum(type, 100);
		PlayerPrefs.SetInt("InfinityTool", infinityTool);
		PlayerPrefs.Save();
	}
	
	public bool IsToolInfinity(ShopToolType type)
	{
		return ((infinityTool & (1 << (int) type)) != 0);
	}
	
	public void SetToolUsed(ShopToolType type)
	{
		toolsUsed |= (1 << (int) type);
	}
	
	public bool IsToolUsed(ShopToolType type)
	{
		return ((toolsUsed & (1 << (int) type)) != 0);
	}
	
	public void ResetShopToolUsedState()
	{
		toolsUsed = 0;
	}
	
	public bool Notification
	{
		get{ return notification; }
		set
		{
			notification = value;
			int val = notification ? 1 : 0;
			PlayerPrefs.SetInt("Notification", val);
			PlayerPrefs.Save();
		}
	}
	
	public bool HasShowRating
	{
		get{ return hasShowRating; }
		set
		{
			// One-way: once true it stays true, and setting false is ignored.
			if (!hasShowRating && value)
			{
				hasShowRating = value;
				PlayerPrefs.SetInt("ShowRating", 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	public bool IsLowPerformance
	{
		// If either memory figure is under its threshold, the device is low tier. IsMidPerformance
		// checks only system memory, so most low-tier devices are also mid.
		get{ return (SystemInfo.systemMemorySize < 350 || SystemInfo.graphicsMemorySize < 90); }
	}
	
	public bool IsMidPerformance
	{
		get{ return SystemInfo.systemMemorySize < 500; }
	}
	
	public bool HasShowChuChanTutorial
	{
		get{ return hasShowChuChanTutorial; }
		set
		{
			if (value)
			{
				hasShowChuChanTutorial = true;
				PlayerPrefs.SetInt("HasShowChuChanTutorial", 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	public bool HasShowAdrenalineTutorial
	{
		get{ return hasShowAdrenalineTutorial; }
		set
		{
			if (value)
			{
				hasShowAdrenalineTutorial = true;
				PlayerPrefs.SetInt("HasShowAdrenalineTutorial", 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	public int TotalStarNum
	{
		get
		{
			int totalStarNum = 0;
			// Sums 68 keys, from -4 through 63, so the result is at most 204.
			for (int levelIndex = -4; levelIndex < 64; ++levelIndex)
			{
				totalStarNum += GetLevelStar(levelIndex);
			}
			return totalStarNum;
		}
	}
	
	private void ParseLevelTypeText()
	{
		// The table has 48 fixed slots. Lines are parsed in order, and int.Parse throws on a line
		// that is not a number.
		levelTypeList = new int[48];
		TextAsset bindata = Resources.Load("ScenceIndex") as TextAsset;
		string[] arr = bindata.text.Split('\n');
		for (int i = 0; i < arr.Length; ++i)
		{
			levelTypeList[i] = int.Parse(arr[i]);
		}
	}
	
	public bool HasShowChangePageTutorial
	{
		get{ return hasShowChangePageTutorial; }
		set
		{
			// Setting false clears memory but leaves the key, so the next launch reads true again.
			if (value)
			{
				PlayerPrefs.SetInt("HasShowChangePageTutorial", 0);
				PlayerPrefs.Save();
			}
			hasShowChangePageTutorial = value;
		}
	}
	
	private void GetUnlockStarNumList()
	{
		// An existing list is cleared instead of replaced, so references already held elsewhere
		// stay valid.
		if (unlockStarNumList == null)
		{
			unlockStarNumList = new List<int>();
		}
		else
		{
			unlockStarNumList.Clear();
		}
		
		TextAsset bindata = Resources.Load("StarNumToUnlock") as TextAsset;
		string[] arr = bindata.text.Split('\n');
		for (int i = 0; i < arr.Length; ++i)
		{
			unlockStarNumList.Add(int.Parse(arr[i]));
		}
	}
	
	public bool HasShowAdrenalExiseTutorial
	{
		get{ return hasShowAdrenalExiseTutorial; }
		set
		{
			if (value)
			{
				hasShowAdrenalExiseTutorial = true;
				PlayerPrefs.SetInt("HasShowAdrenalExiseTutorial", 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	private void GetBleedingAndTimeList()
	{
		if (levelBleedingList == null)
		{
			levelBleedingList = new List<int>();
		}
		else
		{
			levelBleedingList.Clear();
		}
		
		if (levelTimeList == null)
		{
			levelTimeList = new List<int>();
		}
		else
		{
			levelTimeList.Clear();
		}

		// Each line of LevelTime, then of LevelBleeding, becomes one int in order. A line that is
		// not a number makes int.Parse throw.
		TextAsset bindata = Resources.Load("LevelTime") as TextAsset;
		string[] arr = bindata.text.Split('\n');
		for (int i = 0; i < arr.Length; ++i)
		{
			levelTimeList.Add(int.Parse(arr[i]));
		}
		
		bindata = Resources.Load("LevelBleeding") as TextAsset;
		arr = bindata.text.Split('\n');
		for (int i = 0; i < arr.Length; ++i)
		{
			levelBleedingList.Add(int.Parse(arr[i]));
		}
	}
	
	public bool HasUsedAdrenaline
	{
		get{ return hasUsedAdrenaline; }
		set
		{
			if (value)
			{
				hasUsedAdrenaline = true;
				PlayerPrefs.SetInt("HasUsedAdrenaline", 0);
				PlayerPrefs.Save();
			}
		}
	}
	
	public bool HasUsedAED
	{
		get{ return hasUsedAED; }
		set
		{
			if (value)
			{
				hasUsedAED = true;
				PlayerPrefs.SetInt("HasUsedAED", 0);
				PlayerPrefs.Save();
			}
		}
	}

	public bool IsFirstBuyShopTool
	{
		get { return isFirstBuyShopTool; }
		set
		{
			// Only false is acted on; setting true is ignored.
			if (!value)
			{
				isFirstBuyShopTool = false;
				PlayerPrefs.SetInt("IsFirstBuyShopTool", 0);
				PlayerPrefs.Save();
			}
		}
	}
}
