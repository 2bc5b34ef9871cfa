/*
 * Drives one level button in the level-select grid. Setting Index reads the unlock flag and saved
 * stars, picks the level and sub-level sprites and the shown number, and, for index -4 during the
 * tutorial, registers the button for highlighting. Non-negative indexes run in groups of four
 * where the fourth is a battle level; the other three are compressed through index/4*3 + index%4
 * to look up DataManager.levelTypeList and the description lines. Negative indexes -4 to -1 are
 * fixed special levels. A click either opens the Notice panel for a locked level, or picks a
 * disease and patient, fills the patient texts, checks energy and tools, and loads the scene for
 * the level type.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingleLevel : MonoBehaviour
{
    /// <summary>
    /// Star sprites for the earned rating; StarNumber touches the first three, so at least three
    /// must be assigned.
    /// </summary>
    public UISprite[] stars;
    public UISprite levelPic;
    public UISprite subLevelPic;
    /// <summary>
    /// Lock overlay for locked levels; its first child must carry the UILabel used for the
    /// stars-needed text.
    /// </summary>
    public UISprite lockSprite;
    public UILabel levelIndexLabel;
    /// <summary>
    /// Click area: Start builds the button on its GameObject, SetLock toggles it, and the tutorial
    /// highlights it for index -4.
    /// </summary>
    public BoxCollider btnBoxCollider;

    /// <summary>
    /// Filled lazily by SetLock from lockSprite's first child.
    /// </summary>
    private UILabel unlockStarNumLabel;
    /// <summary>
    /// If left unassigned, UpdateInfo finds it under the first UIRoot at the child LevelSelect and
    /// keeps it for later calls.
    /// </summary>
    public UILevelSelect levelSelectSprite;

    private int levelType;

    public int LevelType
    {
        get
        {
            return levelType;
        }
        set
        {
            levelType = value;
        }
    }

    /// <summary>
    /// Raw level index; assigning this field directly skips all the refreshing done by the Index
    /// setter.
    /// </summary>
    public int index;
    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            // Order matters: SetLock runs first and zeros the stars when locked, then StarNumber
            // below runs unconditionally, so the final star display always comes from
            // GetLevelStar.
            index = value;
            // A level counts as locked when no PlayerPrefs key "Unlock" plus the index exists,
            // e.g. "Unlock5" for index 5.
            SetLock(!PlayerPrefs.HasKey("Unlock" + index));
            // The -4 button becomes the highlighted click target only during the tutorial's
            // SelectLevel step.
            if (index == -4 && UITutorial.Instance != null && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectLevel)
            {
                UITutorial.Instance.SetDisplayBtn(btnBoxCollider.gameObject, UITutorial.DisplayBtnType.TutorialLevel_1);
                UITutorial.Instance.ShowHighLightBtn(UITutorial.DisplayBtnType.TutorialLevel_1, UITutorial.GestureType.Click);
            }
            // Index -1 is always shown unlocked, overriding the PlayerPrefs check above.
            if (index == -1)
            {
                SetLock(false);
            }
            StarNumber(DataManager.Instance.GetLevelStar(index));
            UpdateInfo();
            if (levelIndexLabel != null)
            {
                if (index < -2)
                {
                    // Indexes -4 and -3 read Ex. 1 and Ex. 2.
                    levelIndexLabel.text = "Ex. " + (index + 5);
                }
                else if(index == -2)
                {
                    levelIndexLabel.text = "No. 1";
                }
                else
                {
                    // Numbers skip one per group of four, e.g. index 9 gives 9/4*3 + 9%4 + 1 =
                    // 6+1+1 = 8; index -1 gives 0 + (-1) + 1 = 0.
                    int num = index / 4 * 3 + index % 4 + 1;
                    levelIndexLabel.text = "No. " + num;

                }
            }
        }
    }


    private bool IsLocked;

    /// <summary>
    /// Negative indexes use fixed sprite names and return early; others combine a per-level sprite
    /// number with the level type.
    /// </summary>
    void UpdateInfo()
    {
        switch (index)
        {
            case -4:
                levelPic.spriteName = "operation1";
                break;
            case -3:
                levelPic.spriteName = "operation2";
                break;
            case -2:
                levelPic.spriteName = "operation1";
                break;
        }

        if (index < 0)
        {
            if (subLevelPic != null)
            {
                // (index+4)%3+1 cycles 1, 2, 3, 1 for indexes -4, -3, -2, -1.
                subLevelPic.spriteName = "ambulance" + ((index + 4) % 3 + 1);
            }
            return;
        }
        if (levelSelectSprite == null)
        {
            levelSelectSprite = UIRoot.list[0].transform.Find("LevelSelect").GetComponent<UILevelSelect>();
        }
        
        // spriteNameIndexList needs an entry for every non-negative index shown.
        int spriteIndex = levelSelectSprite.spriteNameIndexList[index];
        // Every fourth slot (index 3, 7, 11, ...) is a battle level and gets no sub-level picture.
        if (index % 4 == 3)
        {
            levelPic.spriteName = "battle" + spriteIndex;
        }
        else
        {
            // Counts only non-battle slots: index 9 becomes 2*3+1 = 7, which must lie within
            // levelTypeList.
            int tempIndex = index / 4 * 3 + index % 4;
            // Types 1, 2 and 3 pick operation, elevator or ambulance art; any other value leaves
            // the sprites unchanged.
            switch (DataManager.Instance.levelTypeList[tempIndex])
            {
                case 1:
                    levelPic.spriteName = "operation" + spriteIndex;
                    if (subLevelPic != null)
                    {
                        // Alternates 1 and 2: spriteIndex 1 gives 2%2+1 = 1, spriteIndex 2 gives
                        // 2.
                        subLevelPic.spriteName = "elevator" + ((spriteIndex + 1) % 2 + 1);
                    }
                    break;
                case 2:
                    levelPic.spriteName = "elevator" + spriteIndex;
                    if (subLevelPic != null)
                    {
                        // Cycles 1 to 3: spriteIndex 1 gives 3, 2 gives 1, 3 gives 2.
                        subLevelPic.spriteName = "ambulance" + ((spriteIndex + 1) % 3 + 1);
                    }
                    break;
                case 3:
                    levelPic.spriteName = "ambulance" + spriteIndex;
                    if (subLevelPic != null)
                    {
                        subLevelPic.spriteName = "battle" + ((spriteIndex + 1) % 3 + 1);
                    }
                    break;
            }
        }
    }

    void Start()
    {
        ButtonBase levelButton = UIPanelFunc.InitSingleButton(btnBoxCollider.transform.gameObject);
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnBtnClick);
        levelButton.Init(false, true, true);
    }
    /// <summary>
    /// Sets DiseaseMgr's current disease and patient number; the patient number's parity later
    /// decides the patient's sex in GeneratePatientInfo.
    /// </summary>
    public void SelectDiseaseAndPatient()
    {
        // Default patient 1 to 10, kept unless a case below overrides it.
        DiseaseMgr.Instance.patientIndex = UnityEngine.Random.Range(1, 11);
        // Switches on the one-based level, so cases -3, -2, -1 are indexes -4, -3, -2 and case 1
        // is index 0; index -1 (case 0) and unlisted numbers leave curDiseaseType unchanged.
        switch (index + 1)
        {
            case -3:
            case -2:
            case -1:
            case 1:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Heart_Change;//Heart_Change
                // Patient 1 is odd, so these fixed levels always get a male patient.
                DiseaseMgr.Instance.patientIndex = 1;
                break;
            case 13:
            case 31:
            case 36:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Heart_Change; //Heart_Change;
                break;
            case 38:
            case 47:
            case 63:
            case 64:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Brain_Change; //Brain_Change
                break;
            case 3:
            case 9:
            case 44:
            case 53:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Appendix_Excise; //Appendix_Excise
                break;
            case 17:
            case 24:
            case 33:
            case 42:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Pancreas_Excise; //Pancreas_Excise
                break;
            case 16:
            case 30:
            case 37:
            case 46:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Stomach_Change; //Stomach_Change
                break;
            case 11:
            case 20:
            case 25:
            case 58:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Spleen_Excise; //Spleen_Excise
                break;
            case 2:
            case 7:
            case 8:
            case 22:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.ForeignBody; //ForeignBody
                break;
            case 19:
            case 26:
            case 41:
            case 60:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Liver_Change; //Liver_Change
                break;
            case 6:
            case 18:
            case 45:
            case 48:
                // Range(0, 2) returns 0 or 1, so these groups pick either variant with equal
                // chance.
                DiseaseMgr.Instance.curDiseaseType = UnityEngine.Random.Range(0, 2) == 0 ? DiseaseMgr.DiseaseType.Kidney_Change_Left : DiseaseMgr.DiseaseType.Kidney_Change_Right; //Kidney_Change
                break;
            case 14:
            case 27:
            case 51:
            case 56:
                DiseaseMgr.Instance.curDiseaseType = UnityEngine.Random.Range(0, 2) == 0 ? DiseaseMgr.DiseaseType.Rug_Washing : DiseaseMgr.DiseaseType.Bladder_Cut; //Rug_Washing,Bladder_Cut
                break;
            case 23:
            case 40:
            case 55:
            case 57:
                DiseaseMgr.Instance.curDiseaseType = UnityEngine.Random.Range(0, 2) == 0 ? DiseaseMgr.DiseaseType.Hysterectomy : DiseaseMgr.DiseaseType.Gynecology_OutLine;
                break;
            case 28:
            case 34:
            case 54:
            case 59:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.GallBladder_Excise; //Gallbladder_Excise

                break;
            case 10:
            case 21:
            case 32:
            case 50:
                DiseaseMgr.Instance.curDiseaseType = UnityEngine.Random.Range(0, 2) == 0 ? DiseaseMgr.DiseaseType.Duodenum_Reconstruct : DiseaseMgr.DiseaseType.Stomach_Full_Excise; //Duodenum_Reconstruct,Gastrectomy
                break;
            case 39:
            case 43:
            case 52:
            case 61:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Dachang_ForeignBody; //ForeignBody
                break;
            case 5:
            case 12:
            case 15:
            case 35:
                DiseaseMgr.Instance.curDiseaseType = SelectLungOperationType();
                // Range(0, 5)*2+1 yields only odd numbers 1 to 9, so these patients are always
                // male.
                DiseaseMgr.Instance.patientIndex = UnityEngine.Random.Range(0, 5) * 2 + 1;
                break;
            case 4:
            case 29:
            case 49:
            case 62:
                DiseaseMgr.Instance.curDiseaseType = SelectAmputationType();
                // Range(11, 13) yields 11 or 12.
                DiseaseMgr.Instance.patientIndex = UnityEngine.Random.Range(11, 13);
                break;
        }
    }

    /// <summary>
    /// Picks one of four limbs with equal chance; integer Random.Range excludes its upper bound, so
    /// rannum is 0 to 3.
    /// </summary>
    DiseaseMgr.DiseaseType SelectAmputationType()
    {
        int rannum = UnityEngine.Random.Range(0, 4);
        switch (rannum)
        {
            case 0:
                return DiseaseMgr.DiseaseType.ArmLeft_Amputation;
            case 1:
                return DiseaseMgr.DiseaseType.ArmRight_Amputation;
            case 2:
                return DiseaseMgr.DiseaseType.LegLeft_Amputation;
            default:
                return DiseaseMgr.DiseaseType.LegRight_Amputation;
        }
    }

    DiseaseMgr.DiseaseType SelectLungOperationType()
    {
        int rannum = UnityEngine.Random.Range(0, 4);
        switch (rannum)
        {
            case 0:
                return DiseaseMgr.DiseaseType.LungLeftMin_Cut;
            case 1:
                return DiseaseMgr.DiseaseType.LungRightMin_Cut;
            case 2:
                return DiseaseMgr.DiseaseType.LungLeftMax_Cut;
            case 3:
                return DiseaseMgr.DiseaseType.LungRightMax_Cut;
            case 4:
                return DiseaseMgr.DiseaseType.LungLeft_Excise;
            case 5:
                return DiseaseMgr.DiseaseType.LungRight_Excise;
            default:
                return DiseaseMgr.DiseaseType.LungLeft_Excise;
        }
    }


    void OnBtnClick(ButtonBase btnBase)
    {
        // Locked levels that are still clickable (see SetLock) only record themselves in
        // DataManager and open the Notice panel.
        if (IsLocked)
        {
            DataManager.Instance.curLevelIndex = index;
            DataManager.Instance.singleLevel = this;
            UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Notice);
            return;
        }

        DataManager.Instance.milliSecPast = 0;
        DataManager.Instance.curLevelIndex = index;
        DataManager.Instance.finishCTGame = false;
        DataManager.Instance.winCTGame = false;
        DataManager.Instance.isFirstIn = false;

        DiseaseMgr.Instance.foreignBodyNum = 3;
        DiseaseMgr.Instance.foreignBodyAppear = 0;

        if (UIManager.Instance.IsFirstPlay)
        {
            UIManager.Instance.IsFirstPlay = false;
        }

        // Must run before GeneratePatientInfo, which reads the patientIndex set here.
        SelectDiseaseAndPatient();

        // Indexes -4, -3 and -2 start with no energy or tool check and spend no energy; -1 takes
        // the normal path below.
        if (index <= -2)
        {
            GeneratePatientInfo();
            switch (index)
            {
                case -4:
                case -3:
                    UIManager.Instance.LoadScence("OperationScence");
                    break;
                case -2:
                    UIManager.Instance.LoadScence("CTRoom");
                    break;
            }
            SetFlurryInfo();
        }
        else
        {
            // With no energy left nothing is generated and the Energy panel opens.
            if (DataManager.Instance.EnergyNum < 1)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Energy);
                return;
            }

            GeneratePatientInfo();

            // If any shop tool is short, the Warning panel opens and no energy is spent, though
            // the patient info is already filled.
            List<DataManager.ShopToolType> tempNotEnough = DataManager.Instance.CheckShopToolNum();
            if (tempNotEnough.Count != 0)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Warning);
                return;
            }
            else
            {
                // Energy is spent and the operation counted only after both checks pass.
                SetFlurryInfo();

                DataManager.Instance.TotalOperationNum += 1;
                DataManager.Instance.EnergyNum -= 1;
                // Battle slots load BattleFieldHospital; other levels pick the scene by
                // levelTypeList through the same compressed index as UpdateInfo.
                if (index % 4 == 3)
                {
                    UIManager.Instance.LoadScence("BattleFieldHospital");
                }
                else
                {
                    int tempIndex = index / 4 * 3 + index % 4;

                    switch (DataManager.Instance.levelTypeList[tempIndex])
                    {
                        case 1:
                            UIManager.Instance.LoadScence("OperationScence");
                            break;
                        case 2:
                            UIManager.Instance.LoadScence("ElevatorScence");
                            break;
                        case 3:
                            UIManager.Instance.LoadScence("Ambulance");
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Logs a level start every time and a first-play event once per level, remembered by the
    /// PlayerPrefs key FirstPlay plus the level index.
    /// </summary>
    void SetFlurryInfo()
    {
        Platform.Flurry_LevelStart(DataManager.Instance.curLevelIndex);
        string firstPlayStr = "FirstPlay" + DataManager.Instance.curLevelIndex;

        if (!PlayerPrefs.HasKey(firstPlayStr))
        {
            Platform.Flurry_LevelFirstPlay(DataManager.Instance.curLevelIndex);

            // Only the key's presence is checked, so the stored value does not matter.
            PlayerPrefs.SetInt(firstPlayStr, 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Applies locked or unlocked visuals and records the state in IsLocked, which OnBtnClick
    /// reads.
    /// </summary>
    public void SetLock(bool isLocked)
    {
        if (isLocked)
        {
            // Locked art is dimmed to about a third of full brightness.
            Color lockColor = new Color(0.32f, 0.32f, 0.32f, 1f);
            lockSprite.gameObject.SetActiveRecursively(true);
            // A locked button stays clickable once Unlock0 exists, so taps reach OnBtnClick's
            // Notice path; before that it ignores taps.
            btnBoxCollider.enabled = PlayerPrefs.HasKey("Unlock0");
            levelPic.color = lockColor;
            if (subLevelPic != null)
            {
                subLevelPic.color = lockColor;
            }
            if (unlockStarNumLabel == null)
            {
                unlockStarNumLabel = lockSprite.transform.GetChild(0).GetComponent<UILabel>();
            }
            // Stars-needed text is 3 for -3, 6 for -2, and unlockStarNumList for non-negative
            // indexes; -4 and -1 keep the label's current text.
            if (index == -3)
            {
                unlockStarNumLabel.text = "3";
            }
            else if (index == -2)
            {
                unlockStarNumLabel.text = "6";
            }
            else if (index >= 0)
            {
                unlockStarNumLabel.text = DataManager.Instance.unlockStarNumList[index] + "";
            }
            StarNumber(0);
        }
        else
        {
            lockSprite.gameObject.SetActiveRecursively(false);
            btnBoxCollider.enabled = true;
            levelPic.color = Color.white;
            if (subLevelPic != null)
            {
                subLevelPic.color = Color.white;
            }
        }

        IsLocked = isLocked;
    }

    /// <summary>
    /// Shows the first num star sprites and hides the rest after clamping to 0..3: 5 shows three,
    /// -1 shows none.
    /// </summary>
    public void StarNumber(int num)
    {
        num = Mathf.Clamp(num, 0, 3);

        for (int i = 0; i < 3; i++)
        {
            if (i < num)
            {
                stars[i].enabled = true;
            }
            else
            {
                stars[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Fills DataManager's patient sex, name, description and operation text from the patientIndex
    /// chosen by SelectDiseaseAndPatient.
    /// </summary>
    void GeneratePatientInfo()
    {
        // 设置患者性别
        bool male = DiseaseMgr.Instance.patientIndex % 2 == 1;
        // Odd patient numbers are male: 11 gives Male, 12 Female.
        DataManager.Instance.patientSex = male ? "Male" : "Female";
        // 设置患者姓名
        DataManager.Instance.patientName = GeneratePatientName(male);
        // 设置患者描述

        int tempIndex = Mathf.Max(0, index);
        // Line index into both text files: -4 and -3 use 0, -2 and -1 use 34, battle slots use 48
        // plus their group (index 7 gives 49), others the compressed index (index 9 gives 7).
        int descriptionIndex = 0;

        if (index < 0)
        {
            if (index < -2)
            {
                descriptionIndex = 0;
            }
            else
            {
                descriptionIndex = 34;
            }
        }
        else if (tempIndex % 4 == 3)
        {
            descriptionIndex = 48 + tempIndex / 4;
        }
        else
        {
            descriptionIndex = tempIndex / 4 * 3 + tempIndex % 4;
        }
        DataManager.Instance.descriptionStr = GetDiseaseDescription(descriptionIndex);
        DataManager.Instance.operationStr = GetOperationStr(descriptionIndex);

    }

    /// <summary>
    /// Returns "given family" built from random newline-separated lines of FamilyName and of
    /// ManName or WomanName.
    /// </summary>
    string GeneratePatientName(bool isMale)
    {
        TextAsset txt = Resources.Load("FamilyName") as TextAsset;
        string[] familyName = txt.text.Split('\n');
        string familyNameStr = familyName[UnityEngine.Random.Range(0, familyName.Length)];
        if (isMale)
            txt = Resources.Load("ManName") as TextAsset;
        else
            txt = Resources.Load("WomanName") as TextAsset;
        string[] nameList = txt.text.Split('\n');
        string nameStr = nameList[UnityEngine.Random.Range(0, nameList.Length)];
        familyName = null;
        nameList = null;
        txt = null;
        return nameStr + " " + familyNameStr;
    }
    /// <summary>
    /// Returns one newline-separated line of DiseaseDescription; GetOperationStr uses the same
    /// index on Operation, so both files must keep matching line order.
    /// </summary>
    string GetDiseaseDescription(int strIndex)
    {
        TextAsset txt = Resources.Load("DiseaseDescription") as TextAsset;
        string[] nameList = txt.text.Split('\n');
        return nameList[strIndex];
    }
    /// <summary>
    /// Loads and splits the Operation resource on every call.
    /// </summary>
    string GetOperationStr(int strIndex)
    {
        TextAsset txt = Resources.Load("Operation") as TextAsset;
        string[] nameList = txt.text.Split('\n');

        return nameList[strIndex];
    }
}
