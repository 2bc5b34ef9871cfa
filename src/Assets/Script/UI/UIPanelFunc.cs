/*
 * Base for the UI panels: Unity's Awake, Start and Update call the overridable PanelAwake,
 * PanelStart and PanelUpdate hooks. Start first stretches the panel to the screen aspect. Update
 * first handles Escape for the panel allowed to react. It also holds the panel depth and shared
 * button and scale-tween helpers.
 */
using UnityEngine;

public class UIPanelFunc : MonoBehaviour 
{
	public UIManager.UIPanelType curPanelType;

	private UIPanel curPanelScript;

	/// <summary>
	/// Reads -1 until the setter has found and cached the UIPanel; each set then calls
	/// OnPanelDepthSet.
	/// </summary>
	public int Depth
	{
		get
		{
			if (curPanelScript == null)
			{
				return -1;
			}

			return curPanelScript.depth;
		}
		set
		{
			if (curPanelScript == null)
			{
				curPanelScript = transform.GetComponent<UIPanel>();
			}

			if (curPanelScript != null)
			{
				curPanelScript.depth = value;

				OnPanelDepthSet();
			}
		}
	}

	protected virtual void OnPanelDepthSet()
    {
        
    }

	void Awake()
	{
        PanelAwake();
	}

    protected virtual void PanelAwake()
    {
        
    }

	// Use this for initialization
	void Start()
	{
        PanelScreenAdapt(gameObject);
		PanelStart();
	}

	protected virtual void PanelStart()
	{
		
	}

    protected void PanelScreenAdapt(GameObject obj)
    {
        // X scale is aspect over 0.6: 1080 by 1920 gives 0.9375, 768 by 1024 gives 1.25.
        float newRatio = Screen.width * 1.0f / Screen.height;
        float oriRatio = 0.6f; 
        obj.transform.localScale = new Vector3(newRatio / oriRatio, 1.0f, 1.0f);
    }

	protected virtual void InitAllButton()
	{
		
	}

	static public ButtonBase InitSingleButton(GameObject obj)
	{
		ButtonBase tmpButton = obj.GetComponent<ButtonBase>();
		if (tmpButton == null)
		{
			tmpButton = obj.AddComponent<ButtonBase>();
		}
		
		return tmpButton;
	}

	protected bool IsTouch()
	{
		return true;
	}

	protected virtual void OnEscapeKeyBtnClick()
	{
		UIManager.Instance.DisableUIPanel(curPanelType);
	}

	/// <summary>
	/// MainTable and Playing react only when no panel is counted open; others only when on top.
	/// </summary>
	bool CheckIfMainUILeft()
	{
		if ((curPanelType == UIManager.UIPanelType.MainTable) || (curPanelType == UIManager.UIPanelType.Playing))
		{
			return UIManager.Instance.PanelNum == 0;
		}
		else
		{
			return UIManager.Instance.TopPanelType == curPanelType;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Escape is ignored during first play.
		if (GetEscapeKey() && CheckIfMainUILeft() && !UIManager.Instance.IsFirstPlay)
		{
	
			OnEscapeKeyBtnClick();		
		}

		PanelUpdate();
	}

	protected virtual void PanelUpdate()
	{
		
	}

	protected bool GetEscapeKey()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return (Input.GetKeyUp(KeyCode.Escape));
		}
		else
		{
			if (Input.GetKeyUp(KeyCode.Escape))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Defaults to the first child; with no child or no TweenScale it does nothing. Scale grows
	/// from 0.8 to 1.
	/// </summary>
	protected virtual void StartTweenScale(float duration = 0.2f, GameObject obj = null)
	{
		if (obj == null)
		{
			if (transform.childCount == 0)
			{
				return;
			}
			obj = transform.GetChild(0).gameObject;
		}
		TweenScale ts = obj.GetComponent<TweenScale>();
		if (ts == null)
		{
			return;
		}

		ts.from = Vector3.one * 0.8f;
		ts.to = Vector3.one;
		ts.duration = duration;
		ts.ResetToBeginning();
		ts.PlayForward();
		Invoke("PlaySound", 0.1f);
	}

	void PlaySound()
	{
	}
}
