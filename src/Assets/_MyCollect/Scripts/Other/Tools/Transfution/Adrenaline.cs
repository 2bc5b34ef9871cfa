/*
 * Adrenaline injection tool: while one finger stays still over the injection site, the Medicine
 * fill rises and fills in 5 seconds. Any break resets it to 0. Reaching full adds 3000 health
 * once, marks adrenaline as used, takes one NeedleB from stock outside the tutorial and advances
 * the tutorial. The Medicine setter drives SetMedicine, which moves the plunger and shrinks the
 * liquid to match. ToolBegin resets the state, and in the tutorial it also frames the camera on
 * the patient.
 */
using UnityEngine;

public class Adrenaline : ToolInterface
{
    public GameObject operatePos;
    public GameObject medicine;
    public GameObject tuijinGo;

    Ray ray;
    RaycastHit hit;

    Vector3 tuijinStartPos;
    Vector3 tuijinTargetPos;
    float medicineCeof;
    /// <summary>
    /// The setter clamps to the range 0 to 1, runs the completion steps once when the value passes
    /// 1, and ignores all writes after completion until injectFinish is cleared.
    /// </summary>
    float Medicine
    {
        get
        {
            return medicineCeof;
        }
        set
        {
            if (injectFinish)
            {
                return;
            }

            if (value > 1)
            {
                value = 1;
                injectFinish = true;
                UIPlaying.Instance.CurHalth += 3000f;
                DataManager.Instance.HasUsedAdrenaline = true;
				if(UITutorial.Instance == null)
				{
					DataManager.Instance.SetToolNum(DataManager.ShopToolType.NeedleB, -1);
				}
                SelectTool.Instance.UpdateToolNum();

                if (UITutorial.Instance != null)
                {
                    UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.AdrenalineEnd;
                    UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.AdrenalineEnd);
                    UITutorial.Instance.backBtn.SetActive(true);
                }
            }
            else if (value < 0)
            {
                value = 0;
            }

            // Values near zero leave the progress label as it is.
            if (value > 0.001f)
            {
                UIPlaying.Instance.SetCompletePercentLabel(value);
            }
            medicineCeof = value;
            SetMedicine(medicineCeof);
        }
    }
    bool injectFinish = false;

    Vector3 startTouchPos;
    public override void ToolBegin()
    {
        // The plunger's local z runs from -1 (empty press) to -0.2 (fully pressed).
        tuijinStartPos = Vector3.forward * -1;
        tuijinTargetPos = Vector3.forward * -0.2f;

        injectFinish = false;
        Medicine = 0;

        if (UITutorial.Instance != null)
        {
            UITutorial.Instance.HideGesture();
            OperationCamMov.Instance.LockFinger();
            Vector3 posUp = SelectTool.Instance.patientBody.transform.TransformPoint(SelectTool.Instance.chuChanLocalPos);
            // The tutorial camera looks straight down from 7.4 units above the patient's chuChan
            // point. It is then rolled by the angle between its up vector and the patient's up
            // vector.
            OperationCamMov.Instance.transform.position = posUp + Vector3.up * 7.4f;
            OperationCamMov.Instance.transform.eulerAngles = new Vector3(90, 180, 0);

            float angle = Vector3.Angle(OperationCamMov.Instance.transform.up, SelectTool.Instance.patientBody.transform.up);
            OperationCamMov.Instance.transform.Rotate(Vector3.forward, angle, Space.World);

            transform.localScale = Vector3.one * 1.5f;
            UIPlaying.Instance.toolCancelBoxCollider.enabled = false;
            OperationCamMov.Instance.maskGo.SetActive(false);

            if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.Normal || OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.BattlefiledHospital)
            {
                // Adds layer 27 to the main camera's culling mask in the Normal and Battlefield
                // scenes only.
                Camera.mainCamera.cullingMask |= 1 << 27;
            }
            UIPlaying.Instance.arrowBoxCollider.enabled = false;
        }
    }

    public override void ToolFunction()
    {
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Canceled)
            {
                // Clearing injectFinish first lets the zero pass the setter's guard, which also
                // re-enables injection after a finish.
                injectFinish = false;
                Medicine = 0;
            }
            else
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    startTouchPos = Input.touches[0].position;
                }
                ray = ChangeRayFromCam1ToCam2(SelectTool.Instance.toolCamera, Camera.mainCamera, operatePos.transform.position);
                // The ray must hit layer 12 within 100 units, and the finger must stay within
                // Screen.height/8 pixels of where it touched down (integer division: 1080 gives
                // 135).
                if (Physics.Raycast(ray, out hit, 100f, 1 << 12) && Vector3.Distance(Input.touches[0].position, startTouchPos) < Screen.height / 8)
                {
                    // Adds a fifth of the frame time, so about 5 seconds of steady contact fill
                    // the syringe.
                    Medicine += Time.deltaTime / 5;
                }
                else
                {
                    injectFinish = false;
                    Medicine = 0;
                }
            }
        }
        else
        {
            injectFinish = false;
            Medicine = 0;
        }
    }

    void SetMedicine(float ceof)
    {
        Vector3 localScale = medicine.transform.localScale;
        tuijinGo.transform.localPosition = Vector3.Lerp(tuijinStartPos, tuijinTargetPos, ceof);
        // At ceof 0.5 the plunger z is -0.6, so the liquid's y scale is 0.4 - 0.4/2 = 0.2 and its
        // z position is 0.65 - 0.2 = 0.45. A full press gives a scale of 0 at 0.65.
        localScale.y = 0.4f - (tuijinGo.transform.localPosition.z - tuijinStartPos.z) / 2;
        medicine.transform.localScale = localScale;
        localScale = Vector3.forward * (0.65f - localScale.y);
        medicine.transform.localPosition = localScale;
    }
}
