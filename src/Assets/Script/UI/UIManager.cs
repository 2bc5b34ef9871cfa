/*
 * Opens and closes the game's UI panels as prefabs under the first UIRoot and keeps their draw
 * depths in order. Each opened panel is recorded in openPanels with a depth ten above the highest
 * open one. Only stacked types also go into panelList, move the UIDisable backdrop to just below
 * themselves and raise OnGeneratePanel or OnDisablePanel. The single instance lives across scene
 * loads, and LoadScence clears all panels before going through the Loading scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
	public enum UIPanelType
	{
		Null,
		MainTable,
		Playing,
		LevelSelect,
		Shop,
		Purchase,
		Energy,
		Cash,
		PlayerProfile,
		Setting,
		Credits,
		DailyBonus,
		Sale,
		Exit,
		Notice,
		Warning,
		Tutorial,
		SBTutorial,
		SBAdvice,
		SBConfirm,
		Pause,
		GiveUpComfirm,
		GameWin,
		GameFail,
		Rating,
	}

	public delegate void PanelDelegate();

	class OpenPanel
	{
		public UIPanelType type;
		public GameObject go;
		public int depth;
	}

	const int PanelDepthStep = 10;
	const int NoDisableDepth = -1;

	public static UIManager Instance;

	public string[] scenceNames;   //build order
	public int loadLevel;

	public List<GameObject> panelList = new List<GameObject>();

	List<OpenPanel> openPanels = new List<OpenPanel>();

	public event PanelDelegate OnGeneratePanel;
	public event PanelDelegate OnDisablePanel;

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// A later copy is destroyed together with its whole object, other components on it
			// included, so the first instance's state survives scene reloads.
			Destroy(gameObject);
		}
	}

	public bool IsFirstPlay
	{
		get { return DataManager.Instance.IsFirstPlay; }
		set { DataManager.Instance.IsFirstPlay = value; }
	}

	public int PanelNum
	{
		get
		{
			// Counts only stacked panels, after dropping destroyed ones.
			RemoveDestroyedPanels();
			return panelList.Count;
		}
	}

	public UIPanelType TopPanelType
	{
		get
		{
			RemoveDestroyedPanels();
			// Searches from the newest entry, so the last stacked panel opened is the top.
			for (int i = openPanels.Count - 1; i >= 0; i--)
			{
				if (IsStacked(openPanels[i].type))
				{
					return openPanels[i].type;
				}
			}
			return UIPanelType.Null;
		}
	}

	//the base panels and the tutorial overlays are not stacked
	static bool IsStacked(UIPanelType type)
	{
		return type != UIPanelType.Null && type != UIPanelType.MainTable && type != UIPanelType.Playing
			&& type != UIPanelType.Tutorial && type != UIPanelType.SBTutorial;
	}

	public void EnableUIPanel(UIPanelType type)
	{
		RemoveDestroyedPanels();
		// Opening a type that is already open does nothing.
		if (type == UIPanelType.Null || FindPanel(type) != null)
		{
			return;
		}

		OpenPanel panel = new OpenPanel();
		panel.type = type;
		// Example: with no open panels the first gets depth 10 and the next 20, and the backdrop
		// then sits at 19.
		panel.depth = GetPanelDepth(type);

		// The prefab path is the enum name, such as UIPanel/Shop.
		panel.go = Instantiate(Resources.Load("UIPanel/" + type)) as GameObject;
		panel.go.name = type.ToString();
		// Setting the parent keeps the world transform, so the prefab's own values are saved here
		// and put back afterwards.
		Vector3 localPos = panel.go.transform.localPosition;
		Quaternion localRot = panel.go.transform.rotation;
		Vector3 localScale = panel.go.transform.localScale;
		panel.go.transform.parent = UIRoot.list[0].transform;
		panel.go.transform.localPosition = localPos;
		panel.go.transform.localRotation = localRot;
		panel.go.transform.localScale = localScale;

		UIPanelFunc panelFunc = panel.go.GetComponent<UIPanelFunc>();
		if (panelFunc != null)
		{
			panelFunc.curPanelType = type;
			panelFunc.Depth = panel.depth;
		}
		else if (panel.go.GetComponent<UIPanel>() != null)
		{
			panel.go.GetComponent<UIPanel>().depth = panel.depth;
		}

		// Tutorial and base types are tracked for depth and lookup only; they do not move the
		// backdrop or raise the event.
		openPanels.Add(panel);
		if (!IsStacked(type))
		{
			return;
		}
		panelList.Add(panel.go);
		SetDisableDepth(panel.depth - 1);

		if (OnGeneratePanel != null)
		{
			OnGeneratePanel();
		}
	}

	public void DisableUIPanel(UIPanelType type)
	{
		RemoveDestroyedPanels();
		OpenPanel panel = FindPanel(type);
		if (panel == null)
		{
			return;
		}

		openPanels.Remove(panel);
		Destroy(panel.go);
		if (!IsStacked(type))
		{
			return;
		}
		panelList.Remove(panel.go);
		UIPanelType topType = TopPanelType;
		// The backdrop goes under the new top panel, or to NoDisableDepth when no stacked panel is
		// left.
		SetDisableDepth(topType == UIPanelType.Null ? NoDisableDepth : FindPanel(topType).depth - 1);

		if (OnDisablePanel != null)
		{
			OnDisablePanel();
		}
	}

	public void ClearAllUIPanel()
	{
		// Leaves the backdrop depth as it is and raises no events.
		for (int i = 0; i < openPanels.Count; i++)
		{
			if (openPanels[i].go != null)
			{
				Destroy(openPanels[i].go);
			}
		}
		openPanels.Clear();
		panelList.Clear();
	}

	public int GetPanelDepth(UIPanelType type)
	{
		// A type that is already open keeps its depth.
		OpenPanel panel = FindPanel(type);
		if (panel != null)
		{
			return panel.depth;
		}

		int topDepth = 0;
		for (int i = 0; i < openPanels.Count; i++)
		{
			topDepth = Mathf.Max(topDepth, openPanels[i].depth);
		}
		return topDepth + PanelDepthStep;
	}

	public void SetDisableDepth(int depth)
	{
		if (UIRoot.list.Count == 0)
		{
			return;
		}

		// Only the first UIDisable under the first root is moved.
		UIDisable[] disables = UIRoot.list[0].GetComponentsInChildren<UIDisable>();
		if (disables.Length > 0)
		{
			disables[0].Depth = depth;
		}
	}

	public void LoadScence(string scenceName)
	{
		// The position in the build list is stored in loadLevel; a name missing from scenceNames
		// is logged and nothing loads.
		int index = System.Array.IndexOf(scenceNames, scenceName);
		if (index < 0)
		{
			Debug.LogError("UIManager: scence " + scenceName + " is not in scenceNames");
			return;
		}

		loadLevel = index;
		ClearAllUIPanel();
		Application.LoadLevel("Loading");
	}

	OpenPanel FindPanel(UIPanelType type)
	{
		for (int i = 0; i < openPanels.Count; i++)
		{
			if (openPanels[i].type == type)
			{
				return openPanels[i];
			}
		}
		return null;
	}

	void RemoveDestroyedPanels()
	{
		// Panels destroyed by other code compare equal to null in Unity, so their entries are
		// dropped here before any lookup or count.
		for (int i = openPanels.Count - 1; i >= 0; i--)
		{
			if (openPanels[i].go == null)
			{
				openPanels.RemoveAt(i);
			}
		}
		for (int i = panelList.Count - 1; i >= 0; i--)
		{
			if (panelList[i] == null)
			{
				panelList.RemoveAt(i);
			}
		}
	}
}
