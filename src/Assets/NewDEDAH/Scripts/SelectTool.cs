/*
 * Drives tool selection and the patient setup for the operating scene: one instance is kept in the
 * static Instance, and Start spawns the patient, then defers most setup to end-of-frame
 * coroutines. PrepareToolListForTutorial reorders toolList for the level and then calls
 * InitialAllMember, which builds generateList in that order and fills toolMap from it. Every later
 * lookup depends on that order: GenerateSelectedTool, UpdateToolNum and UPdateToolEquipState all
 * index generateList through toolMap. Once the patient prefab exists, ParsePatientOperationPos and
 * GetOrganRect work out world positions so that highlight meshes drawn in the reference body's
 * coordinates land on the spawned patient.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class SelectTool : MonoBehaviour {
    /// <summary>
    /// Set in Awake only when still empty, so the first instance wins; OnDisable clears it again.
    /// </summary>
    public static SelectTool Instance;
    /// <summary>
    /// Index into toolList of the tool in hand; Start sets it to -1 so the first pick, even of
    /// index 0, passes the inequality check in ToolIndex.
    /// </summary>
    public int toolIndex;
    public GameObject toolCam;
    public GameObject throwContainer;
    public GameObject curTool;

    public List<GameObject> toolList;

    public List<Vector3> anesthesiaPosList;
    public List<Vector3> disinfectionPosList;

    /// <summary>
    /// GenerateToolByName components of toolList, in toolList order after sorting; entries without
    /// the component are skipped, so its indices only line up with toolList when every entry has
    /// one.
    /// </summary>
    public List<GenerateToolByName> generateList;
    public GameObject wrongOptBloodContainer;
    public GameObject wrongOptBloodPrb;

    public delegate void ToolDelegate();
    /// <summary>
    /// Raised through SetToolStateIfIn and SetToolStateIfOut after the camera finishes moving in or
    /// out, and only when the level index is not negative; SetState raises SetStateIfOut once
    /// directly.
    /// </summary>
    public event ToolDelegate SetStateIfIn;
    public event ToolDelegate SetStateIfOut;

    /// <summary>
    /// generateList index of the first entry named "ChuChan", set by GetShopToolIndex.
    /// </summary>
    public int AEDIndex;

    public Vector3 foreignBodyPos;
    public List<ParticleSystem> bloodParticleList;
    /// <summary>
    /// Write cursor for anesthesiaPosList once it holds 100 entries; disinfPosIndex plays the same
    /// role for disinfectionPosList.
    /// </summary>
    int posIndex;
    int disinfPosIndex;
    /// <summary>
    /// Private copy of the organ effect material, so tinting it leaves the loaded asset unchanged.
    /// </summary>
    public Material curOrganMat;
    public GameObject centerBone;
    public GameObject tutorialBone;
    public GameObject heartTutorialGo;
    public List<Vector3> comPatientPosList;
    public List<Vector3> operatePosList;
    public GameObject bandageContainer;
    public Vector3 tutorialPos;
    public GameObject cureWoundContainer;
    public Camera toolCamera;
    public Camera mainCamera;
    public GameObject knifeWoundContainer;
    public GameObject surturePromptContainer;
    public GameObject CTBed;
    public OperationCamMov camMovScript;

    public GameObject patientBody;
    public GameObject comPatientBody;
    public Material lineMat;
    public Vector3 brainOriPos;
    public Vector3 liverOriPos;
    public Vector3 heartOriPos;
    public Vector3 kidneyLOriPos;
    public Vector3 kidneyROriPos;
    public Vector3 stomachOriPos;
    public Quaternion brainOriRot;
    public Quaternion liverOriRot;
    public Quaternion heartOriRot;
    public Quaternion kidneyLOriRot;
    public Quaternion kidneyROriRot;
    public Quaternion stomachOriRot;
    public GameObject brain;
    public GameObject liver;
    public GameObject heart;
    public GameObject stomach;
    public GameObject kidneyLeft;
    public GameObject kidneyRight;

    public Vector3 amputationPos;
    public Vector3 chuChanLocalPos;
    public Vector3 chuChanLocalEuler;

    public enum OrganType
    {
        Heart = 1
    }

    //tool name order from shop interface [Knife, Clip=Syrine, Forceps=TweezersCutton, Spray, Bandage, Anesthesia, High-speedDrill, ElectricKnife]
    private string[] shopToolNameList = {"Knife","Syrine", "TweezersCutton", "Spray", "Bandage", "Adrenaline", "zhuanlun1", "Drill"};
    /// <summary>
    /// Slot i holds the generateList index of the tool whose name is shopToolNameList[i], which is
    /// shop tool type i + 1; these inline values stay in place for any name GetShopToolIndex cannot
    /// find.
    /// </summary>
    public int[] toolMap = {3,9,10,11,0,14,6,8};

    /// <summary>
    /// Keeps at most 100 positions. The first 100 are appended, and after that each new position
    /// overwrites the oldest slot: the 101st goes to index 0 and moves the cursor to 1, and after
    /// index 99 is written the cursor wraps back to 0.
    /// </summary>
    public void SetAnethesiaPos(Vector3 pos)
    {
        if (anesthesiaPosList.Count >= 100)
        {
            anesthesiaPosList[posIndex] = pos;
            posIndex++;
            if (posIndex > 99)
                posIndex = 0;
        }
        else
            anesthesiaPosList.Add(pos);
    }

    /// <summary>
    /// Same 100-entry ring as SetAnethesiaPos, with its own cursor.
    /// </summary>
    public void SetDisinfectionPos(Vector3 pos)
    {
        if (disinfectionPosList.Count >= 100)
        {
            disinfectionPosList[disinfPosIndex] = pos;
            disinfPosIndex++;
            if (disinfPosIndex > 99)
                disinfPosIndex = 0;
        }
        else
            disinfectionPosList.Add(pos);
    }

    /// <summary>
    /// Subscribed to the camera's move-in event in Start; tutorial levels have negative indices and
    /// skip the event.
    /// </summary>
    void SetToolStateIfIn()
    {
        if (DataManager.Instance.curLevelIndex < 0)
            return;
        SetStateIfIn();
    }

    void SetToolStateIfOut()
    {
        if (DataManager.Instance.curLevelIndex < 0)
            return;
        SetStateIfOut();
    }

    /// <summary>
    /// Waits until the end of the frame, then reorders toolList by level, and only after that
    /// builds the member lists. InitialAllMember must come last, because generateList and toolMap
    /// take their order from toolList.
    /// </summary>
    IEnumerator PrepareToolListForTutorial()
    {
        yield return new WaitForEndOfFrame();

        //tool index : 10, 9, 3, 4, (wait for foot), 5, 0, 1, 2, 11, 15 

        //long cut : 3,11,10,9
        //lap: 3,4
        //lung: 3,1,11
        //brain: 5,0,1,2
        //plantar: 5,0,2,4,15

        if (DataManager.Instance.curLevelIndex == -4)
        {
            // The swaps run in sequence, so each one sees the result of the one before; here slots
            // 0 to 4 end up holding original tools 10, 9, 3, 4 and 2.
            SwapToolList(0, 10);
            SwapToolList(1, 9);
            SwapToolList(2, 3);
            SwapToolList(3, 4);
        }
        else if(DataManager.Instance.curLevelIndex == -3)
        {
            // Traced in order, slots 0 to 5 end up holding original tools 1, 2, 11, 15, 5 and 0,
            // and original tool 4 moves to slot 11. Any other negative level keeps the inspector
            // order.
            SwapToolList(4, 5);
            SwapToolList(5, 0);
            SwapToolList(0, 1);
            SwapToolList(1, 2);
            SwapToolList(2, 11);
            SwapToolList(3, 15);
        }
        else if (DataManager.Instance.curLevelIndex >= 0)
        {
            SortToolList();
        }

        InitialAllMember();
    }

    /// <summary>
    /// Rebuilds toolList from a snapshot, so reading and writing the same list cannot overwrite
    /// entries before they are read. indexMap has 15 entries. With more than 15 tools, the last
    /// tool moves to slot 0 and the map shifts down by one: with 16 tools, slot 1 gets original 10
    /// and slot 15 gets original 8.
    /// </summary>
    void SortToolList()
    {
        //10, 9, 3, 4, (wait for foot), 5, 0, 11, 2, 1, 12, 13, 14, 7, 6, 8
        List<GameObject> oriList = new List<GameObject>();
        
        int[] indexMap = {10, 9, 3, 4, 5, 0, 11, 2, 1, 12, 13, 14, 7, 6, 8}; //level10 list

        for (int i = 0; i < toolList.Count; ++i )
        {
            oriList.Add(toolList[i]);
        }
        int j = 0;
        if(oriList.Count>15)
        {
            toolList[0] = oriList[oriList.Count-1];
            j = 1;
        }
        for (int i = j; i < oriList.Count; ++i)
        {
            toolList[i] = oriList[indexMap[i-j]];
        }
    }

    /// <summary>
    /// For each of the eight shop names, takes the first generateList index with that toolName;
    /// because of the break, duplicates further on are ignored.
    /// </summary>
    void GetShopToolIndex()
    {
        for (int i = 0; i < 8; ++i)
        {
            for (int j = 0; j < generateList.Count; ++j)
            {
                if (generateList[j].toolName == shopToolNameList[i])
                {
                    toolMap[i] = j;
                    break;
                }
            }
        }

        for(int i = 0; i < generateList.Count; ++i)
        {
            if(generateList[i].toolName =="ChuChan")
            {
                AEDIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Exchanges two toolList slots; both indices must be inside the list.
    /// </summary>
    void SwapToolList(int a, int b)
    {
        GameObject temp = toolList[a];
        toolList[a] = toolList[b];
        toolList[b] = temp;
    }

    /// <summary>
    /// The setter only acts on a value from 0 up to the child count that differs from the current
    /// index, so picking the same tool again neither respawns it nor uses up another copy.
    /// </summary>
    public int ToolIndex
    {
        get
        {
            return toolIndex;
        }
        set
        {
            if (value >=0 && value < gameObject.transform.childCount && value != toolIndex)
            {
                toolIndex = value;
                GenerateSelectedTool(toolIndex);
            }
        }
    }

    /// <summary>
    /// Destroys the held tool first, then stops if the chosen toolList entry is inactive. In
    /// non-tutorial levels, a tool that maps to one of the first five shop types is consumed the
    /// first time it is picked: an infinite tool is only marked used, while an equipped one that is
    /// not yet used is marked and has -1 passed to SetToolNum. The prefab is then loaded from
    /// Resources by the entry's toolName.
    /// </summary>
    void GenerateSelectedTool(int index)
    {
        if(curTool != null)
        {
            Destroy(curTool);
        }

        if (!toolList[index].active)
            return;
        if (DataManager.Instance.curLevelIndex >= 0)
        {
            for (int i = 0; i < 5; ++i)
            {
                if (toolMap[i] == index)
                {
                    if (DataManager.Instance.IsToolInfinity((DataManager.ShopToolType)(i + 1)))
                        DataManager.Instance.SetToolUsed((DataManager.ShopToolType)(i + 1));
                    else if (!DataManager.Instance.IsToolUsed((DataManager.ShopToolType)(i + 1))
                        && DataManager.Instance.IsToolEquipped((DataManager.ShopToolType)(i + 1)))
                    {
                        DataManager.Instance.SetToolUsed((DataManager.ShopToolType)(i + 1));
                        DataManager.Instance.SetToolNum((DataManager.ShopToolType)(i + 1), -1);
                    }
                    break;
                }
            }
        }

        // The tool's name is read from toolList, while the shop check above matches the index
        // against toolMap, which holds generateList indices; the two refer to the same tool only
        // when the lists line up.
        string toolName = toolList[index].GetComponent<GenerateToolByName>().toolName;
        //it's better to cache prefab
        curTool = Instantiate(Resources.Load("Tools/" + toolName)) as GameObject;
        // Saw and Knife get no ToolMove component, so they are not given toolCam.
        if (toolName != "Saw" && toolName != "Knife")
        {
            ToolMove moveScript = curTool.AddComponent<ToolMove>();
            moveScript.toolCam = toolCam;
        }

        ToolFunMgr funScript = curTool.GetComponent<ToolFunMgr>();
        funScript.enabled = true;
        // Compares the picked tool's type with the currently advised step. A match is reported
        // through Platform, and a mismatch opens the SBConfirm panel; both happen only while
        // advice is on and advice steps remain.
        if (UIPlaying.Instance.adviceIndex < UIPlaying.Instance.toolAdviceList.Count)
        {
            if (funScript.curType == UIPlaying.Instance.toolAdviceList[UIPlaying.Instance.adviceIndex])
            {
                if (UIPlaying.Instance.needAdvice)
                {
                    Platform.Flurry_WastData(DataManager.Instance.curLevelIndex, UIPlaying.Instance.adviceIndex);
                }
            }
            else
            {
                if (UIPlaying.Instance.needAdvice)
                    UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.SBConfirm);
            }
        }
    }

    void Awake()
    {
        if(Instance == null)
        Instance = this;
    }

    /// <summary>
    /// Refreshes the equip state of the first five shop tools; this depends on generateList and
    /// toolMap having been built by InitialAllMember.
    /// </summary>
    public void UPdateToolEquipState()
    {
        for (int i = 0; i < 5; ++i)
        {
            generateList[toolMap[i]].UpdateEquipState();
        }
    }


    /// <summary>
    /// Enables or disables each of the eight shop tools, and the first rule that fits wins. An
    /// infinite tool is enabled, except zhuanlun1 while the camera is in. The last two shop types
    /// are disabled when their count is at most 0 and they are unused. Type 6 is disabled at a
    /// count of 0 or less, and if it is Adrenaline the active tool is also cancelled. Drill is
    /// disabled while the camera is in, and anything else is enabled.
    /// </summary>
    public void UpdateToolNum()
    {
        if (DataManager.Instance.curLevelIndex < 0)
            return;

        UPdateToolEquipState();
        for (int i = 0; i < 8; ++i)
        {
            if (DataManager.Instance.IsToolInfinity((DataManager.ShopToolType)(i + 1)))
            {
                if (generateList[toolMap[i]].toolName == shopToolNameList[6] &&
                    OperationCamMov.Instance.isIn)
                    generateList[toolMap[i]].SetToolState(false);
                else
                    generateList[toolMap[i]].SetToolState(true);
            }
                
            else if (i > 5 && i <8 && DataManager.Instance.GetToolNum((DataManager.ShopToolType)(i + 1)) <= 0 &&
                !DataManager.Instance.IsToolUsed((DataManager.ShopToolType)(i + 1)))
                generateList[toolMap[i]].SetToolState(false);
            //if anesthesia has no num and anesthesia tool is now using, cancel the tool
            else if (i + 1 == 6 && DataManager.Instance.GetToolNum((DataManager.ShopToolType)(i + 1)) <= 0)
            {
                generateList[toolMap[i]].SetToolState(false);
                if(generateList[toolMap[i]].toolName == shopToolNameList[5])
                    UIPlaying.Instance.OnToolCancelBtnClick(null);
            }
                
            else if (generateList[toolMap[i]].toolName == shopToolNameList[7] && OperationCamMov.Instance.isIn)
                generateList[toolMap[i]].SetToolState(false);
            else
                generateList[toolMap[i]].SetToolState(true); //inorder to update the tool info when the game loading

        }
    }

    /// <summary>
    /// The patient is spawned at once because the end-of-frame steps need patientBody. The CT room
    /// stops after that, so it gets no camera listeners, material or position parsing, although the
    /// tool list is still prepared.
    /// </summary>
    void Start()
    {
        StartCoroutine(PrepareToolListForTutorial());
        GeneratePatient(DiseaseMgr.Instance.patientIndex);
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
            return;
        toolIndex = -1;
        curTool = null;
        OperationCamMov.Instance.OnMovInFinishListener += SetToolStateIfIn;
        OperationCamMov.Instance.OnMovOutFinishListener += SetToolStateIfOut;      
        StartCoroutine(SetState());
        SelectMaterial();
        bloodParticleList = new List<ParticleSystem>();
        StartCoroutine(ExitAtEndOfFrame());
    }

    /// <summary>
    /// Fills comOrganRect with fixed reference points (0 top, 1 bottom, 2 and 3 the two sides, 4
    /// centre) and copies the patient prefab's matching five points. Points 1 to 4 take point 0's
    /// depth so that all five lie in one plane.
    /// </summary>
    void GetOrganRect()
    {
        Transform father = transform.parent.Find("nan");
        comOrganRect[0] = new Vector3(0f, 78f, 0f);
        comOrganRect[1] = new Vector3(0f, 55f, 0f);
        comOrganRect[2] = new Vector3(7.4f, 70f, 0f);
        comOrganRect[3] = new Vector3(-7.4f, 70f, 0f);
        comOrganRect[4] = new Vector3(0f, 68.1f, 0f);
        SetPatientPos patientScript = patientBody.GetComponent<SetPatientPos>();
        for (int i = 0; i < 5; ++i)
        {
            patientOrganRect[i] = patientScript.organRect[i];
            if (i != 0)
            {
                patientOrganRect[i].z = patientOrganRect[0].z;
            }
        }
    }


    /// <summary>
    /// Runs after the first frame, once the patient prefab and the tool lists exist.
    /// </summary>
    IEnumerator ExitAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        ParsePatientOperationPos(DiseaseMgr.Instance.patientIndex);
        GetOrganRect();
        UPdateToolEquipState();
    }

    /// <summary>
    /// Maps a reference-body point onto the patient. The point is flattened to the reference plane
    /// and taken relative to the centre (0, 68.1); x is scaled by patient width over the reference
    /// width of 14.8. y uses the lower half ratio, divided by 13.1, when the point lies below the
    /// centre, and the upper half ratio, divided by 9.9, otherwise. The offset is added to the
    /// patient's centre and converted to world space.
    /// </summary>
    Vector3 TransformPointFromCom2Patient(Vector3 pos)
    {
        pos.z = comOrganRect[1].z;
        Vector3 temp = pos - comOrganRect[4];
        float yScalingFactor = 0;
        float xScalingFactor = Vector3.Distance(patientOrganRect[2], patientOrganRect[3]) / Vector3.Distance(comOrganRect[2], comOrganRect[3]);
        if (IsInRect(comOrganRect[4], comOrganRect[1], comOrganRect[2], comOrganRect[3], pos))
        {
            yScalingFactor = Vector3.Distance(patientOrganRect[4], patientOrganRect[1]) / Vector3.Distance(comOrganRect[4], comOrganRect[1]);
        }
        else
            yScalingFactor = Vector3.Distance(patientOrganRect[0], patientOrganRect[4]) / Vector3.Distance(comOrganRect[0], comOrganRect[4]);
        
        temp.x *= xScalingFactor;
        temp.y *= yScalingFactor;
        return patientBody.transform.TransformPoint(patientOrganRect[4] + temp);
    }

    /// <summary>
    /// Checks only which side the point is on: it is true when pos lies beyond up in the direction
    /// of down, and false for points level with up or on the other side.
    /// </summary>
    public static bool IsInRect(Vector3 up, Vector3 down, Vector3 left, Vector3 right, Vector3 pos)
    {
        Vector3 pv = pos - up;
        Vector3 dv = down - up;
        return Vector3.Dot(pv, dv) > 0;
    }

    /// <summary>
    /// Reference-body outline in the point order described for GetOrganRect; patientOrganRect holds
    /// the same points for the spawned patient.
    /// </summary>
    public Vector3[] comOrganRect = new Vector3[5];
    public Vector3[] patientOrganRect = new Vector3[5];

    /// <summary>
    /// Picks the pair of prompt points for the current disease, maps both onto the patient, then
    /// shortens the segment to 1.2 units from the start along its direction; endpoints 3 units
    /// apart end 1.2 from the start. If both map to the same spot, the normalized direction is zero
    /// and ePos equals sPos. Unlisted diseases give two zero vectors.
    /// </summary>
    void GetTarAreaStartEndPos(out Vector3 sPos, out Vector3 ePos)
    {
        switch(DiseaseMgr.Instance.curDiseaseType)
        {
            case DiseaseMgr.DiseaseType.Heart_Change:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[0]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[1]);
                 Vector3 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.KidneyLeft_Change:
            case DiseaseMgr.DiseaseType.AdrinalGlandLeft_Excise:
            case DiseaseMgr.DiseaseType.KidneyLeft_Excise:
            case DiseaseMgr.DiseaseType.GallBladder_Excise:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[14]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[15]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
             case DiseaseMgr.DiseaseType.LiverLeft_Cut:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[10]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[11]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
             case DiseaseMgr.DiseaseType.Liver_Change:
             case DiseaseMgr.DiseaseType.LiverRight_Cut:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[12]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[13]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.Spleen_Excise:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[26]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[27]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.KidneyRight_Change:
            case DiseaseMgr.DiseaseType.AdrinalGlandRight_Excise:
            case DiseaseMgr.DiseaseType.KidneyRight_Excise:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[16]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[17]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.Pancreas_Excise:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[20]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[21]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.Stomach_Change:
            case DiseaseMgr.DiseaseType.ForeignBody:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[18]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[19]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.Dachang_ForeignBody:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[22]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[23]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            case DiseaseMgr.DiseaseType.Appendix_Excise:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[24]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[25]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
             case DiseaseMgr.DiseaseType.LungLeftMax_Cut:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[2]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[3]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
             case DiseaseMgr.DiseaseType.LungLeftMin_Cut:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[4]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[5]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
             case DiseaseMgr.DiseaseType.LungRightMax_Cut:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[6]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[7]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
             case DiseaseMgr.DiseaseType.LungRightMin_Cut:
                 sPos = TransformPointFromCom2Patient(PromptAreaList[8]);
                 ePos = TransformPointFromCom2Patient(PromptAreaList[9]);
                 direction = (ePos - sPos).normalized;
                 ePos = sPos + direction * 1.2f;
                 break;
            default:
                sPos = Vector3.zero;
                ePos = Vector3.zero;
                break;
        }
    }

    /// <summary>
    /// Start and end points stored in pairs at indices 2k and 2k+1, in reference-body coordinates,
    /// for GetTarAreaStartEndPos.
    /// </summary>
    private Vector3[] PromptAreaList = {
                                          new Vector3(-0.065f,76.14f,1f), new Vector3(-0.23087f,71.48f,1.7f), //3.2
                                          new Vector3(1.85f,74f,1f), new Vector3(4.12f,74f,1.68f),//6.8
                                          new Vector3(1.6f,71.32f,1f), new Vector3(4.46f,71.6f,1.7f),//6.8
                                          new Vector3(-1.87f,74.44f,1f), new Vector3(-3.47f,75f,1.27f), //7.1
                                          new Vector3(-2.342f,71.558f,1f), new Vector3(-4.7f,71.3f,1.28f), //7.3
                                          new Vector3(2.839f,69f,1f), new Vector3(2.966f,66.15f,1.31f), //2.9
                                          new Vector3(1.354f,68.5f,1f), new Vector3(-1.4339f,68.63f,1.3f), //2.9
                                          new Vector3(2f,66.5f,1f),new Vector3(1.6f,64.5f,1.31f),
                                          new Vector3(-1.72f,66.5f,1f), new Vector3(-1.9f,64.5f,1.31f),
                                          new Vector3(-2.13f,67.1f,1f), new Vector3(-0.55f,64.5f,1.31f),
                                          new Vector3(-2.14f,65.2f,1f), new Vector3(1f,64.6f,1.31f),
                                          new Vector3(3.36f,63.6f,1f),new Vector3(3.726f,61.13f,1.33f),
                                          new Vector3(1.328f,57.875f,1f),new Vector3(2.808f,57f,1.3476f),
                                          new Vector3(-2.5f,68f,0f),new Vector3(-3.5f,66.5f,0f)
                                      };

    /// <summary>
    /// Returns null in low-performance mode, so callers must handle a missing object. Otherwise it
    /// builds a 0.4-wide strip along the target segment on layer 9 and lowers it by 0.1 so it sits
    /// under the tool; tutorials first move it to tutorialPos.
    /// </summary>
    public GameObject DrawBandageTarArea()
    {
        if(DataManager.Instance.IsLowPerformance)
            return null;
        Vector3 sPos, ePos;
        GetTarAreaStartEndPos(out sPos, out ePos);
        GameObject go = new GameObject("BandageTarArea");
        go.AddComponent<MeshRenderer>();
        go.layer = 9;
        MeshFilter mf = go.AddComponent<MeshFilter>();
        mf.renderer.material = Resources.Load("BandageTarArea") as Material;
        mf.mesh = UIPlaying.DrawMesh(mf, sPos, ePos, 0.4f,false);//do not use shader effect
        go.AddComponent<SetTransVal>();
        if (DataManager.Instance.curLevelIndex < 0)
        {
            go.transform.position = tutorialPos;
        }
         

        go.transform.position -= Vector3.up * 0.1f;
        return go;
    }


    /// <summary>
    /// Same as DrawBandageTarArea but with a 0.2-wide strip and no SetTransVal component.
    /// </summary>
    public GameObject DrawKnifeTarArea()
    {
        if (DataManager.Instance.IsLowPerformance)
            return null;
        Vector3 sPos, ePos;
        GetTarAreaStartEndPos(out sPos, out ePos);
        GameObject go = new GameObject("KnifeTarArea");
        go.AddComponent<MeshRenderer>();
        go.layer = 9;
        MeshFilter mf = go.AddComponent<MeshFilter>();
        mf.renderer.material = Resources.Load("KnifeTarArea") as Material;
        mf.mesh = UIPlaying.DrawMesh(mf, sPos, ePos, 0.2f,false);
        if (DataManager.Instance.curLevelIndex < 0)
        {
            go.transform.position = tutorialPos;
        }
        go.transform.position -= Vector3.up * 0.1f;
        return go;
    }

    /// <summary>
    /// The tint is applied to the private copy through the shader property name each effect uses.
    /// The reference body gets the loaded asset itself, not the tinted copy.
    /// </summary>
    void SelectMaterial()
    {
        Material mat;
        if (DataManager.Instance.IsLowPerformance)
        {
            mat = Resources.Load("LowEffect") as Material;
            curOrganMat = Instantiate(mat) as Material;
            curOrganMat.color = new Color(0.165f, 0.216f, 0.41f, 0.2f);
        }
        else
        {
            mat = Resources.Load("HighEffect") as Material;
            curOrganMat = Instantiate(mat) as Material;
            curOrganMat.SetColor("_node_5318", new Color(0.612f, 0f, 0.165f, 1f));
        }

        MeshRenderer comRend = comPatientBody.GetComponent<MeshRenderer>();
        if(comRend != null)
        {
            comRend.material = mat;
        }
    }

    /// <summary>
    /// Waits until the end of the frame so listeners added in their own Start are in place. This
    /// raises the event directly, bypassing the tutorial check in SetToolStateIfOut.
    /// </summary>
    IEnumerator SetState()
    {
        yield return new WaitForEndOfFrame();

        SetStateIfOut();
    }

    /// <summary>
    /// Loads the prefab named by the patient index; in the CT room it becomes a child of the CT
    /// bed.
    /// </summary>
    void GeneratePatient(int index)
    {
        patientBody = Instantiate(Resources.Load("PatientPrefab/patient" + index.ToString())) as GameObject;
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
            patientBody.transform.parent = CTBed.transform;
    }

    /// <summary>
    /// Records each organ's starting world pose, creates any container that was left unassigned,
    /// and, for the liver-change disease, makes the liver a kinematic, gravity-free body under
    /// throwContainer on the Throw layer. After resetting both position rings, it rebuilds
    /// generateList from the already ordered toolList and resolves the shop indices. The tool
    /// counts are applied at the end of the frame.
    /// </summary>
    void InitialAllMember()
    {
        brainOriPos = brain.transform.position;
        liverOriPos = liver.transform.position;
        heartOriPos = heart.transform.position;
        kidneyLOriPos = kidneyLeft.transform.position;
        kidneyROriPos = kidneyRight.transform.position;
        stomachOriPos = stomach.transform.position;

        brainOriRot = brain.transform.rotation;
        liverOriRot = liver.transform.rotation;
        heartOriRot = heart.transform.rotation;
        kidneyLOriRot = kidneyLeft.transform.rotation;
        kidneyROriRot = kidneyRight.transform.rotation;
        stomachOriRot = stomach.transform.rotation;

        if (knifeWoundContainer == null)
        {
            knifeWoundContainer = new GameObject("KnifeWoundContainer");
        }
        if (cureWoundContainer == null)
        {
            cureWoundContainer = new GameObject("CureWoundContainer");
        }
        if(surturePromptContainer == null)
        {
            surturePromptContainer = new GameObject("SurturePromptContainer");
        }
        if(bandageContainer == null)
        {
            bandageContainer = new GameObject("BandageContainer");
        }
        if(wrongOptBloodContainer == null)
        {
            wrongOptBloodContainer = new GameObject("WrongOptBloodContainer");
            wrongOptBloodContainer.AddComponent<WrongBloodMgr>();
        }
        wrongOptBloodPrb = Resources.Load("WrongOptBlood") as GameObject;


        if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.Liver_Change)
        {
            liver.transform.parent = throwContainer.transform;
            liver.AddComponent<Rigidbody>();
            liver.rigidbody.useGravity = false;
            liver.rigidbody.isKinematic = true;
            liver.rigidbody.mass = 3f;
            SetLayerRecursively(liver,LayerMask.NameToLayer("Throw"));
        }

        posIndex = 0;
        anesthesiaPosList = new List<Vector3>();
        disinfPosIndex = 0;
        disinfectionPosList = new List<Vector3>();
        generateList = new List<GenerateToolByName>();
        for(int i = 0; i < toolList.Count; ++i)
        {
            GenerateToolByName temp = toolList[i].GetComponent<GenerateToolByName>();
            if(temp!=null)
            {
                generateList.Add(temp);
            }
        }
        GetShopToolIndex();
        StartCoroutine(WaitForStartEnd());
    }

    void ParsePatientOperationPos(int patientIndex)
    {
        TextAsset patientText = Resources.Load("PatientOperatePos") as TextAsset;
        if(comPatientPosList == null)
        {
            comPatientPosList = new List<Vector3>();
        }
        if(operatePosList == null)
        {
            operatePosList = new List<Vector3>();
        }
        string[] splitText = patientText.text.Split('\n');
        if (splitText.Length <= patientIndex)
            return;
        string[] patientPosText = splitText[0].Split(' ');

        for (int i = 0; i < patientPosText.Length; ++i)
        {
            string[] posText = patientPosText[i].Split(',');
            Vector3 pos = new Vector3(float.Parse(posText[0], CultureInfo.InvariantCulture), float.Parse(posText[1], CultureInfo.InvariantCulture), float.Parse(posText[2], CultureInfo.InvariantCulture));
            if (i < patientPosText.Length - 8)
            {
                comPatientPosList.Add(comPatientBody.transform.TransformPoint(pos));
                pos.x = -pos.x;
                comPatientPosList.Add(comPatientBody.transform.TransformPoint(pos));
            }
            else
                comPatientPosList.Add(comPatientBody.transform.TransformPoint(pos));
        }

        patientPosText = splitText[patientIndex].Split(' ');

        for (int i = 0; i < patientPosText.Length; ++i)
        {
            string[] posText = patientPosText[i].Split(',');
            Vector3 pos = new Vector3(float.Parse(posText[0], CultureInfo.InvariantCulture), float.Parse(posText[1], CultureInfo.InvariantCulture), float.Parse(posText[2], CultureInfo.InvariantCulture));
            if (i < patientPosText.Length - 8)
            {
                operatePosList.Add(patientBody.transform.TransformPoint(pos));
                pos.x = -pos.x;
                operatePosList.Add(patientBody.transform.TransformPoint(pos));
            }
            else
                operatePosList.Add(patientBody.transform.TransformPoint(pos));
        }

        // Entries 23 and 25 are overwritten with entry 21's position after parsing.
        operatePosList[23] = operatePosList[21];
        operatePosList[25] = operatePosList[21];


    }

    IEnumerator WaitForStartEnd()
    {
        yield return new WaitForEndOfFrame();


        UpdateToolNum();
    }

    void SelectToolUsed()
    {
    }

    void PrepareOperationScence()
    {
    }

    void OnDisable()
    {
        Instance = null;
    }

    /// <summary>
    /// Stops at null or at any object named CutPoint, so that object and all its children keep
    /// their current layer.
    /// </summary>
    public void SetLayerRecursively(GameObject go, int layer)
    {
        if (go == null || go.name == "CutPoint")
            return;
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Projects tutorialPos to screen coordinates with the main camera.
    /// </summary>
    public Vector3 TutorialScreenPos
    {
        get
        {
            return Camera.mainCamera.WorldToScreenPoint(tutorialPos);  
        }
    }
}
