/*
 * Maps a page index onto four child level slots, numbered page × 4 + slot. A negative page hides
 * slots 0 and 3, shows a "Tutorial" child, and gives the middle slots -4 and -3.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCell : MonoBehaviour {
	private int index;
	
	public int Index
	{
		get {
			return index;		
		}
		set {
			index = value;	
			// Values above 15 are stored, but the slots and the tutorial title are left as they
			// were.
			if(index > 15)
				return;
			
			// The "Tutorial" child is looked up once, lazily; if there is none, the tutorial
			// toggling is skipped.
			if(tutorialTitle == null)
			{
				Transform t = transform.Find("Tutorial");
				if(t != null)
					tutorialTitle = t.gameObject;
			}
			
			if(index < 0)
			{
				// Slots 0 and 3 are indexed directly, so singleLevelList needs at least four
				// entries.
				singleLevelList[0].gameObject.SetActiveRecursively(false);
				singleLevelList[3].gameObject.SetActiveRecursively(false);	
				if(tutorialTitle != null)
					tutorialTitle.active = true;	
			}
			else
			{
				if(tutorialTitle != null)
					tutorialTitle.active = false;		
			}
			
			for(int i=0;i < singleLevelList.Count;i++)
			{
				if(index < 0)
				{
					if(i == 1)
						singleLevelList[i].Index = -4;
					if(i == 2)
						singleLevelList[i].Index = -3;
				}
				else
				{
					if(!singleLevelList[0].gameObject.active)
						singleLevelList[0].gameObject.SetActiveRecursively(true);
					if(!singleLevelList[3].gameObject.active)
						singleLevelList[3].gameObject.SetActiveRecursively(true);
					
					// For example, page 2 gives the slots 8, 9, 10 and 11.
					singleLevelList[i].Index = Index * 4 + i;
				}
			}
		}
	}
	
	public List<SingleLevel> singleLevelList;
	public List<UISprite> textSpriteList;
	
	private GameObject tutorialTitle;
	
	// Use this for initialization
	void Start () {
	}
}
