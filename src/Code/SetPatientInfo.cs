/*
 * Fills the patient name, sex, description and operation labels from DataManager, both at Start
 * and at the end of the frame each time the object is enabled. The operation text depends on the
 * scene, the level index and the CT game result. For limb amputation types, the first '#' in the
 * description and operation text becomes leg or arm.
 */
using UnityEngine;
using System.Collections;

public class SetPatientInfo : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel sexLabel;
    public UILabel descriptionLabel;
    public UILabel operationLabel;

    void Start()
    {
        SetLabel();
    }

    void OnEnable()
    {
        StartCoroutine(StartSetLabel());
    }

    IEnumerator StartSetLabel()
    {
        yield return new WaitForEndOfFrame();
        SetLabel();
    }

    void SetLabel()
    {
        string noDiagnosis = "Lack of CT dianosis, can not make case analysis.";

        nameLabel.text = DataManager.Instance.patientName;

        sexLabel.text = DataManager.Instance.patientSex;

        descriptionLabel.text = DataManager.Instance.descriptionStr;

        // In the Normal and CT room scenes, the operation text needs either a won CT game or a
        // negative level index; a lost game and an unfinished one each get their own message.
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.Normal ||
            OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
        {
            if ((DataManager.Instance.finishCTGame && DataManager.Instance.winCTGame)
                || DataManager.Instance.curLevelIndex < 0)
            {
                operationLabel.text = DataManager.Instance.operationStr;
            }
            else if (DataManager.Instance.finishCTGame && !DataManager.Instance.winCTGame)
            {
                operationLabel.text = "CT diagnosis has failed, can not make case analysis.";
            }
            else
            {
                operationLabel.text = noDiagnosis;
            }
        }
        else
        {
            // In other scenes, levels below 11 show the operation text, levels 11 to 20 refer to
            // the CT result, and higher levels get the no-diagnosis message.
            if (DataManager.Instance.curLevelIndex < 11)
            {
                operationLabel.text = DataManager.Instance.operationStr;
            }
            else if (DataManager.Instance.curLevelIndex < 21)
            {
                operationLabel.text = "As shown in the CT dianosis.";
            }
            else
            {
                operationLabel.text = noDiagnosis;
            }
        }

        if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.LegLeft_Amputation ||
            DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.LegRight_Amputation)
        {
            string tmpStr = descriptionLabel.text;
            // Only the first '#' is replaced, so 'Left # fracture' becomes 'Left leg fracture',
            // and text without a '#' stays unchanged.
            int index = tmpStr.IndexOf('#');
            if (index >= 0)
            {
                // Substring(index + 1, Length - index - 1) is all of the text after the '#'.
                descriptionLabel.text = tmpStr.Substring(0, index) + "leg" + tmpStr.Substring(index + 1, tmpStr.Length - index - 1);
            }

            tmpStr = operationLabel.text;
             index = tmpStr.IndexOf('#');
            if (index >= 0)
            {
                operationLabel.text = tmpStr.Substring(0, index) + "leg" + tmpStr.Substring(index + 1, tmpStr.Length - index - 1);
            }
        }
        else if(DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ArmLeft_Amputation ||
            DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ArmRight_Amputation)
        {
            string tmpStr = descriptionLabel.text;
            int index = tmpStr.IndexOf('#');
            if (index >= 0)
            {
                descriptionLabel.text = tmpStr.Substring(0, index) + "arm" + tmpStr.Substring(index + 1, tmpStr.Length - index - 1);
            }

            tmpStr = operationLabel.text;
            index = tmpStr.IndexOf('#');
            if (index >= 0)
            {
                operationLabel.text = tmpStr.Substring(0, index) + "arm" + tmpStr.Substring(index + 1, tmpStr.Length - index - 1);
            }
        }
    }
}
