/*
 * Holds the current disease type and the foreign-body counters for a surgery. They are reached
 * through a static Instance set by the first object to wake, and Start resets them to three
 * foreign bodies with none shown yet.
 */
using UnityEngine;

public class DiseaseMgr : MonoBehaviour {

	public enum DiseaseType
	{
		Heart_Change,
		KidneyLeft_Change,
		KidneyRight_Change,
		Brain_Change,
		Liver_Change,
		Stomach_Change,
		Appendix_Excise,
		AdrinalGlandLeft_Excise,
		AdrinalGlandRight_Excise,
		KidneyLeft_Excise,
		KidneyRight_Excise,
		GallBladder_Excise,
		Pancreas_Excise,
		LungLeft_Excise,
		LungRight_Excise,
		Spleen_Excise,
		LiverLeft_Cut,
		LiverRight_Cut,
		LungLeftMin_Cut,
		LungLeftMax_Cut,
		LungRightMin_Cut,
		LungRightMax_Cut,
		ArmLeft_Amputation,
		ArmRight_Amputation,
		LegLeft_Amputation,
		LegRight_Amputation,
		ForeignBody,
		Dachang_ForeignBody,
		Pelvis_Left_Change,
		Pelvis_Right_Change,
		Eyeball_Right_Change,
		Eyeball_Left_Change,
		Ovary_Left_Excise,
		Ovary_Right_Excise,
		Rug_Washing,
		Bladder_Cut,
		Hysterectomy,
		Gynecology_OutLine,
		Duodenum_Reconstruct,
		Stomach_Full_Excise,
		/// <summary>
		/// These aliases share values with earlier members, e.g. Kidney_Left_Excise equals
		/// KidneyLeft_Excise (9). A switch cannot list both names, and ToString may return either
		/// one.
		/// </summary>
		Kidney_Left_Excise = KidneyLeft_Excise,
		Kidney_Right_Excise = KidneyRight_Excise,
		Kidney_Change_Left = KidneyLeft_Change,
		Kidney_Change_Right = KidneyRight_Change,
	}
	
	public static DiseaseMgr Instance;
	public DiseaseType curDiseaseType;
	public int foreignBodyNum;           // 异物的数量
	public int foreignBodyAppear;        // 已经出现的异物数量(不是指手术中拿到的，而是手术过程中出现的)
	public int patientIndex;

	
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	private void Start()
	{
		// Runs after every Awake, so values set on the object before Start are overwritten.
		foreignBodyNum = 3;
		foreignBodyAppear = 0;
	}
}
