/*
 * Snaps the level-select scroll panel to whole pages after a one-finger swipe. On touch begin, it
 * records the page under the view in curNum. On touch end, CalculateTarPos picks the target and
 * steps levelSelect.CurIndex, then ReplaceCellInfoOnTouchEnd re-centres on one of three
 * containers. ScrollAuto then eases clipOffset and the panel position to the target over about a
 * third of a second. Nothing happens until canSetPos is set true, because Start clears it.
 */
using UnityEngine;

public class SetScrollViewPos : MonoBehaviour {

	/// <summary>
	/// Each page is 450 units wide, and every page position adds the 9-unit offset.
	/// </summary>
	const int containerWidth = 450;
	const int scrollviewOffset = 9;
		
	private UIPanel scrollView;
	public UILevelSelect levelSelect;
	private bool canMovAuto;
	private int curPos;
	private int tarPos;
	private float t;
	public int curNum;
	public bool canSetPos;
	
	private int oldIndex;
	
	// Use this for initialization
	void Start () {
		if(scrollView == null)
			scrollView = transform.GetComponent<UIPanel>();
		
		canMovAuto = false;
		// curNum stays -2 until the first touch, so CalculateTarPos skips its adjusting block.
		curNum = -2;	
		
		canSetPos = false;
	}
		
	void Update () {
		
		if(!canSetPos)
			return;
		
		if(Input.touchCount == 1)
		{
		   TouchPhase phase = Input.touches[0].phase;
		   if(phase == TouchPhase.Ended)
			{
				curPos = (int)scrollView.clipOffset.x;
				// maxNum 16 keeps CurIndex from going past 15. ReplaceCellInfoOnTouchEnd then
				// overwrites tarPos with a container position.
				tarPos = CalculateTarPos(curPos, containerWidth, scrollviewOffset, 16);
				ReplaceCellInfoOnTouchEnd();		

				canMovAuto = true;	
				
				//PlayAudio() should after ReplaceCellInfoOnTouchEnd();
				PlayAudio();
			}
			else if(phase == TouchPhase.Began)
			{
				canMovAuto = false;
				
				// Integer division floors to a page: a clip offset of 459 gives page 1.
				curNum = (int)scrollView.clipOffset.x / containerWidth;
			}
		}
		
		if(canMovAuto)
		{
			ScrollAuto();
		}
	}
	
	private void ReplaceCellInfoOnTouchEnd()
	{
		// Page -1 uses the first container and page 15 the third. Every other page re-centres on
		// the middle container, whose page sprites are swapped.
		if(levelSelect.CurIndex == -1)
		{
			levelSelect.SetMainContainer(0);
			tarPos = scrollviewOffset;
		}
		else if(levelSelect.CurIndex == 15)
		{
			levelSelect.SetMainContainer(2);
			tarPos = 2 * containerWidth + scrollviewOffset;
		}
		else
		{
			levelSelect.SetMainContainer(1);
			ResetScrollPanelPos();
			tarPos = 1 * containerWidth + scrollviewOffset;
		}
		
		if(!DataManager.Instance.HasShowChangePageTutorial && levelSelect.CurIndex > -1)
		{
			DataManager.Instance.HasShowChangePageTutorial = true;
		}
	}
	
	/// <summary>
	/// Example: curpos 559 becomes 550, so index 1 and x 100. With curNum 1, x exceeds 45, so
	/// CurIndex advances and 909 is returned. Dragging back leaves index below curNum; if x exceeds
	/// 405 the view snaps back to curNum, otherwise CurIndex drops by one. Every path records
	/// oldIndex and restarts t.
	/// </summary>
	private int CalculateTarPos(int curpos, int width, int offset, int maxNum)
	{
		//prepare
		curpos -= offset;
		
		int index = curpos/width;
		int x = curpos - index * width;
		t = 0;
		
		//may adjust
		if(curNum >= 0)
		{
			if(index >= curNum)
			{
				if(x > (int)(width * 0.1f))
				{
					if(levelSelect.CurIndex + 1 < maxNum)
					{
						oldIndex = levelSelect.CurIndex;
						levelSelect.CurIndex ++;
						return (index+1) * width + offset;	
					}
				}
			}
			else
			{
				if(x > (int)(width * 0.9f))
				{
					oldIndex = levelSelect.CurIndex;
					return curNum * width + offset;	
				}		
			}
		}
	
		//normal ones
		if(index < curNum)
		{
			oldIndex = levelSelect.CurIndex;
			levelSelect.CurIndex --;		
		}
		else
		{
			oldIndex = levelSelect.CurIndex;
		}	
		
		return index * width + offset;
	}
	
	//UIPanel.Refresh cann't smooth net moving..so do it by myself
	private void ScrollAuto()
	{
		// t grows by 3 per second, about 0.33 s to reach 1, and squaring it eases the motion in.
		t += Time.deltaTime * 3f;
		if(t > 1)
		{
			canMovAuto = false;
			t = 1;
			
			bool hasUnclock = false;
			// Scans the PlayerPrefs keys "Unlock4" to "Unlock62". The finger hint shows only on
			// page 0 and only if any of those keys exists.
			for(int i=4;i<63;i++)
			{
				if(PlayerPrefs.HasKey("Unlock" + i.ToString()))
				{
					hasUnclock = true;
					break;
				}
			}
			
			if(levelSelect.CurIndex == 0 && hasUnclock)
				levelSelect.firstPageFinger.gameObject.active = true;
			else
				levelSelect.firstPageFinger.gameObject.active = false;
			
			// Neighbour pages are generated only when the page changed and the new page is not an
			// end page (-1 or 15).
			if(oldIndex != levelSelect.CurIndex)
			{
				if(levelSelect.CurIndex != -1 && levelSelect.CurIndex != 15)
					levelSelect.GenratePreAndNextIndex();
			}
		}
		
		float tween = t*t;
		
		// The transform moves opposite to clipOffset, as SetScrollPanelPos does.
		scrollView.transform.localPosition = - Vector3.Lerp(Vector3.right * curPos, Vector3.right * tarPos, tween);
		scrollView.clipOffset = Vector2.Lerp(Vector2.right * curPos, Vector2.right * tarPos, tween);
	}

	//init clip offset and transform.localPosition
	private void ResetScrollPanelPos()
	{	
		if(oldIndex == -1 || oldIndex == 15)	
			return;
		
		// Going back shifts both the position and the clip offset by +450, and going forward by
		// -450. curPos is re-read so the easing starts from the shifted spot.
		if(oldIndex > levelSelect.CurIndex)
		{
			scrollView.transform.localPosition -= -Vector3.right * containerWidth;
			scrollView.clipOffset += Vector2.right * containerWidth;
			curPos = (int)scrollView.clipOffset.x;
			levelSelect.SetPreviousPageSpriteIndex();
		}
		else if(oldIndex < levelSelect.CurIndex)
		{
			scrollView.transform.localPosition += -Vector3.right * containerWidth;
			scrollView.clipOffset -= Vector2.right * containerWidth;
			curPos = (int)scrollView.clipOffset.x;
			levelSelect.SetNextPageSpriteIndex();			
		}
	}
	
	public void SetScrollPanelPos(int index)
	{	
		if(scrollView == null)
			scrollView = transform.GetComponent<UIPanel>();
		
		index = Mathf.Clamp(index, 0, 3);
		
		// For example, index 1 gives 1 × 450 + 9 = 459.
		float xTarget = index * containerWidth + scrollviewOffset;
		
		scrollView.transform.localPosition = -Vector3.right * xTarget;
		scrollView.clipOffset = Vector3.right * xTarget;			
	}
	
	private void PlayAudio()
	{
		// oldIndex is set in CalculateTarPos, which is why Update plays the sound only after it.
		if(oldIndex != levelSelect.CurIndex)
			AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Page);
	}
}
