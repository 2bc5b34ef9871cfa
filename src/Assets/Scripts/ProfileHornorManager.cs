/*
 * On Start, builds the achievement type numbers 1..N from AchievementMgr.infoList. Unless every
 * achievement has zero progress, it sorts them with Compare, then passes the i-th number to the
 * i-th cell's SetInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileHornorManager : MonoBehaviour {
	
	public ProfileCell[] profileCellList;
	
	private List<int> sortHelper;
	
	// Use this for initialization
	void Start () {
		InitCellInfo();
	}
	
	private void InitCellInfo()
	{
		SortAchievement();
		
		// The cell array must not be longer than infoList, since sortHelper has exactly one entry
		// per achievement.
		for(int i=0;i < profileCellList.Length;i++)
		{
			profileCellList[i].SetInfo((AchievementMgr.AchievementType)sortHelper[i]);
		}
	}

	private void SortAchievement()
	{	
		bool isAllZero = true;	
		sortHelper = new List<int>();
		
		for(int i=0; i < AchievementMgr.Instance.infoList.Count;i++)
		{
			sortHelper.Add(i+1);
		}
		
		for(int i=0;i < AchievementMgr.Instance.infoList.Count;i++)
		{
			if(AchievementMgr.Instance.infoList[i].achieveVal != 0)		
			{
				isAllZero = false;
				break;
			}
		}
		
		// When all progress is zero, the rows keep their natural type order.
		if(isAllZero)
			return;
		
		sortHelper.Sort(Compare);
	}	
	
	/// <summary>
	/// Unclaimed achievements come before claimed ones, and unclaimed ones are ordered by higher
	/// progress first. For example, 3/5 (0.6) sorts before 1/4 (0.25).
	/// </summary>
	private static int Compare(int a, int b)
	{
		AchievementMgr.AchievementInfo aInfo = AchievementMgr.Instance.infoList[a - 1];
		AchievementMgr.AchievementInfo bInfo = AchievementMgr.Instance.infoList[b - 1];
		
		bool aReceived = aInfo.IsFinished && AchievementMgr.Instance.IsReceived(aInfo.achieveType);
		bool bReceived = bInfo.IsFinished && AchievementMgr.Instance.IsReceived(bInfo.achieveType);		
		
		//both received
		if(aReceived && bReceived)
			return 0;
		
		if(aReceived && !bReceived)	
			return 1;
		
		if(!aReceived && bReceived)	
			return -1;
		
		float aProgress = (aInfo.achieveVal * 1.0f) / aInfo.tarAchieveVal;
		float bProgress = (bInfo.achieveVal * 1.0f) / bInfo.tarAchieveVal;

		if(aProgress > bProgress)
			return -1;
		if(aProgress < bProgress)
			return 1;
		
		return 0;
	}
}
