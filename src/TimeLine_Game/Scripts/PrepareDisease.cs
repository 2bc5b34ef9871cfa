/*
 * On Start, spawns the organ prefab for DiseaseMgr's current disease under this object and adds it
 * to SelectTool's tool list. It then refreshes the tool count and grid in UIPlaying.
 */
using UnityEngine;

public class PrepareDisease : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		SetToolsReadyForCurOperation (DiseaseMgr.Instance.curDiseaseType);
	}
	
	void SetToolsReadyForCurOperation(DiseaseMgr.DiseaseType disease)
	{
		GameObject org = null;
		string prefsPath = "Tools/Organ/";
		// Every organ is placed at local (0,0,4) relative to this object. Disease types not listed
		// leave org null, so nothing is spawned for them.
		switch(disease)
		{
		case DiseaseMgr.DiseaseType.Heart_Change:
			org = (GameObject)Instantiate(Resources.Load(prefsPath + "Heart"));
			org.transform.parent = transform;
			org.transform.localPosition = new Vector3(0,0,4);
			break;
		case DiseaseMgr.DiseaseType.KidneyLeft_Change:
			org = (GameObject)Instantiate(Resources.Load(prefsPath + "KidneyLeft"));
			org.transform.parent = transform;
			org.transform.localPosition = new Vector3(0,0,4);
			break;
		case DiseaseMgr.DiseaseType.KidneyRight_Change:
			org = (GameObject)Instantiate(Resources.Load(prefsPath + "KidneyRight"));
			org.transform.parent = transform;
			org.transform.localPosition = new Vector3(0,0,4);
			break;
		case DiseaseMgr.DiseaseType.Brain_Change:
			org = (GameObject)Instantiate(Resources.Load(prefsPath + "Brain"));
			org.transform.parent = transform;
			org.transform.localPosition = new Vector3(0,0,4);
			break;
		case DiseaseMgr.DiseaseType.Liver_Change:
			org = (GameObject)Instantiate(Resources.Load(prefsPath + "Liver"));
			org.transform.parent = transform;
			org.transform.localPosition = new Vector3(0,0,4);
			break;
		case DiseaseMgr.DiseaseType.Pelvis_Left_Change:
		case DiseaseMgr.DiseaseType.Pelvis_Right_Change:
		case DiseaseMgr.DiseaseType.Eyeball_Left_Change:
		case DiseaseMgr.DiseaseType.Eyeball_Right_Change:
		case DiseaseMgr.DiseaseType.Stomach_Change:
			// The prefab name is taken from the enum name: Pelvis_Left_Change becomes PelvisLeft
			// and Stomach_Change becomes Stomach, so these prefabs must be named to match.
			org = (GameObject)Instantiate(Resources.Load(prefsPath + disease.ToString().Replace("_Change", "").Replace("_", "")));
			org.transform.parent = transform;
			org.transform.localPosition = new Vector3(0,0,4);
			break;
		}
		if(org != null)
		{
			SelectTool.Instance.toolList.Add(org);
			UIPlaying.Instance.AdaptToolNumber();
			UIPlaying.Instance.toolGrid.Reposition();
		}
		else
		{
			UIPlaying.Instance.AdaptToolNumber();
			UIPlaying.Instance.toolGrid.Reposition();
		}
	}
}
