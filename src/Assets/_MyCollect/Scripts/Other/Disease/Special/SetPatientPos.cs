/*
 * Places the patient model for the current scene, registers it with SelectTool, tints the diseased
 * limb for the four amputation diseases, and makes the head blink through the shader float
 * "_WinkCtl". Start runs once: it finds the blink renderer, then either only places the model in
 * the CT room or runs SetPos, SetOperationInfo and SetShadow in that order. Update then calls Wink
 * every frame. Wink and SetEyeState share isEyeOpen, timeMark and openTime to time the open and
 * closed phases.
 */
using UnityEngine;

public class SetPatientPos : MonoBehaviour
{
    /// <summary>
    /// Seconds the eyes stay shut between open phases.
    /// </summary>
    const float closeTime = 0.15f;
    /// <summary>
    /// Each scene array holds the world position at index 0 and the Euler angles at index 1.
    /// </summary>
    public Vector3[] normalOperationPos;
    public Vector3[] elevatorPos;
    public Vector3[] ambulancePos;
    public Vector3[] battleFieldPos;
    public Vector3[] ctRoomPos;

    public GameObject sickBody;
    public GameObject sickBodyPart;
    /// <summary>
    /// Handed to SelectTool in SetPos, so they must be set in the Inspector before Start runs.
    /// </summary>
    public Vector3 chuChanLocalPos;
    public Vector3 chuChanLocalEuler;

    public Vector3 shadowPos;
    public Vector3 shadowScale;

    public GameObject tutorialPosGo;

    public GameObject amputationBlood;

    /// <summary>
    /// Loaded from Resources in SetOperationInfo and put on the limb meshes.
    /// </summary>
    Material badMat;
    public Material cutMat;

    public Vector3[] organRect;

    /// <summary>
    /// Taken from the "Head" child, or from this object if the head has no MeshRenderer; when it is
    /// null, SetEyeState does nothing.
    /// </summary>
    MeshRenderer winkMeshRenderer;

    public GameObject shadowGo;
    /// <summary>
    /// openTime is how long the current open phase lasts, and timeMark is the Time.time of the last
    /// eye change.
    /// </summary>
    float openTime = 0;
    float timeMark = 0;
    bool isEyeOpen = false;
    
	// Use this for initialization
	void Start () 
    {
        // Cleared so that diseases that are not amputations leave both null; SetOperationInfo
        // fills them in only for amputations.
        sickBody = null;
        sickBodyPart = null;

        Transform headTrans = transform.Find("Head");
        GameObject headGo = headTrans != null ? headTrans.gameObject : null;
        if (headGo != null)
        {
            // The fallback to this object's own renderer is tried only when a "Head" child exists.
            winkMeshRenderer = headGo.GetComponent<MeshRenderer>();
            if (winkMeshRenderer == null)
            {
                winkMeshRenderer = transform.GetComponent<MeshRenderer>();
            }

            if (winkMeshRenderer != null)
            {
                timeMark = Time.time;
                // Opens the eyes at once, which also picks the first random open duration.
                SetEyeState(true);
            }
        }

        // The CT room only gets a position and rotation, with no SelectTool registration, disease
        // setup or shadow handling.
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
        {
            transform.position = ctRoomPos[0];
            transform.eulerAngles = ctRoomPos[1];
            return;
        }

        // SetPos registers the patient with SelectTool before SetOperationInfo writes
        // amputationPos to the same singleton.
        SetPos();

        SetOperationInfo();

        SetShadow();
	}

    void SetShadow()
    {
        if (shadowGo == null)
        {
            // A "Shadow" child is required when no shadow object is assigned in the Inspector.
            shadowGo = transform.Find("Shadow").gameObject;
        }

        if (DataManager.Instance.IsLowPerformance)
        {
            shadowGo.SetActive(false);
        }
    }

    void SetPos()
    {
        // Other tools read the patient body and the chuChan offsets from SelectTool.
        SelectTool.Instance.patientBody = gameObject;
        SelectTool.Instance.chuChanLocalPos = chuChanLocalPos;
        SelectTool.Instance.chuChanLocalEuler = chuChanLocalEuler;

        switch (OperationCamMov.Instance.curScence)
        {
            case OperationCamMov.ScenceName.Normal:
                transform.position = normalOperationPos[0];
                transform.eulerAngles = normalOperationPos[1];
                break;
            case OperationCamMov.ScenceName.Ambulance:
                transform.position = ambulancePos[0];
                transform.eulerAngles = ambulancePos[1];
                break;
            case OperationCamMov.ScenceName.BattlefiledHospital:
                transform.position = battleFieldPos[0];
                transform.eulerAngles = battleFieldPos[1];
                break;
            case OperationCamMov.ScenceName.Elevator:
                transform.position = elevatorPos[0];
                transform.eulerAngles = elevatorPos[1];
                break;
            case OperationCamMov.ScenceName.CTRoom:
                transform.position = ctRoomPos[0];
                transform.eulerAngles = ctRoomPos[1];
                break;
        }

        if (SelectTool.Instance != null)
        {
            // A negative level index selects the tutorial: tutorialPosGo's local position is
            // treated as an offset from the patient and turned into a world point.
            if (DataManager.Instance.curLevelIndex < 0)
            {
                SelectTool.Instance.tutorialPos = transform.TransformPoint(tutorialPosGo.transform.localPosition);
            }
        }
    }

    void SetOperationInfo()
    {
        // Reset first, so a disease that is not an amputation leaves the amputation point at zero.
        SelectTool.Instance.amputationPos = Vector3.zero;

        switch (DiseaseMgr.Instance.curDiseaseType)
        {
            case DiseaseMgr.DiseaseType.ArmLeft_Amputation:
                sickBody = transform.FindChild("ArmLeft").gameObject;
                sickBodyPart = transform.FindChild("BodyLeft").gameObject;
                amputationBlood = transform.FindChild("ArmLeftBlood").gameObject;
                break;
            case DiseaseMgr.DiseaseType.ArmRight_Amputation:
                sickBody = transform.FindChild("ArmRight").gameObject;
                sickBodyPart = transform.FindChild("BodyRight").gameObject;
                amputationBlood = transform.FindChild("ArmRightBlood").gameObject;
                break;
            case DiseaseMgr.DiseaseType.LegLeft_Amputation:
                sickBody = transform.FindChild("LegLeft").gameObject;
                sickBodyPart = transform.FindChild("LegLeftUp").gameObject;
                amputationBlood = transform.FindChild("LegLeftBlood").gameObject;
                break;
            case DiseaseMgr.DiseaseType.LegRight_Amputation:
                sickBody = transform.FindChild("LegRight").gameObject;
                sickBodyPart = transform.FindChild("LegRightUp").gameObject;
                amputationBlood = transform.FindChild("LegRightBlood").gameObject;
                break;
            // Other diseases return here, before any materials are loaded.
            default:
                return;
        }
        // The amputation point is the world position of the limb's blood object.
        SelectTool.Instance.amputationPos = amputationBlood.transform.position;

        string matPath = "PatientPrefab/Materials/";
        // Patient index 11 gets the "Man" materials and every other index gets the "Woman" ones.
        if (DiseaseMgr.Instance.patientIndex == 11)
        {
            badMat = Resources.Load(matPath + "BadMan") as Material;
            cutMat = Resources.Load(matPath + "CutMan") as Material;
        }
        else
        {
            badMat = Resources.Load(matPath + "BadWoman") as Material;
            cutMat = Resources.Load(matPath + "CutWoman") as Material;
        }

        if (sickBody != null)
        {
            sickBody.GetComponent<MeshRenderer>().material = badMat;
        }

        if (sickBodyPart != null)
        {
            sickBodyPart.GetComponent<MeshRenderer>().material = badMat;
        }
    }
	
	// Update is called once per frame
    void Update()
    {
        Wink();
	}

    void GenerateOpenTime()
    {
        // The int overload of Random.Range excludes the maximum, so the open phase lasts a whole 1
        // to 5 seconds.
        openTime = Random.Range(1, 6);
    }

    void Wink()
    {
        // Low health (below 1333) or the CT room forces the eyes shut. Because this also resets
        // timeMark on every frame, the eyes reopen only after closeTime has passed once the
        // condition clears.
        if (UIPlaying.Instance.CurHalth < 1333 || OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
        {
            SetEyeState(false);
            return;
        }

        // Open eyes close once openTime has elapsed, and closed eyes reopen after closeTime, so
        // the blink repeats.
        if (isEyeOpen)
        {
            if (Time.time - timeMark < openTime)
            {
                return;
            }
            SetEyeState(false);
        }
        else
        {
            if (Time.time - timeMark < closeTime)
            {
                return;
            }
            SetEyeState(true);
        }
    }

    void SetEyeState(bool openEye)
    {
        if (winkMeshRenderer == null)
        {
            return;
        }

        if (openEye)
        {
            // A value of 0 shows open eyes and 1 shows closed eyes; each opening draws a new open
            // duration.
            winkMeshRenderer.material.SetFloat("_WinkCtl", 0f);
            GenerateOpenTime();
        }
        else
        {
            winkMeshRenderer.material.SetFloat("_WinkCtl", 1f);
        }

        isEyeOpen = openEye;
        // Every change of state restarts the phase timer that Wink compares against.
        timeMark = Time.time;
    }
}
