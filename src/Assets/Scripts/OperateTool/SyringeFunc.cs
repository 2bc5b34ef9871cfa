/*
 * Syringe tool: the player holds one finger still on the target for InjectTime seconds to inject.
 * Progress builds while the ray from the needle hits the target layer and the finger stays near
 * where it first touched, and UIPlaying shows it. On completion, OnInjected records the point with
 * SelectTool and advances the advice and tutorial.
 */
using UnityEngine;

//麻醉针
public class SyringeFunc : ToolInterface
{
    public GameObject operatePos;

    const float InjectTime = 1f;

    private Ray ray;
    private RaycastHit hit;
    private Vector3 startTouchPos;
    private float injectCeof;
    private bool injectFinish;

    public override void ToolBegin()
    {
        //高级麻醉针
        bool isLowTool = !DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.NeedleA);
        transform.GetChild(0).Find("blue").gameObject.active = !isLowTool;
        transform.GetChild(0).Find("gray").gameObject.active = isLowTool;

        injectCeof = 0;
        injectFinish = false;

        if (DataManager.Instance.curLevelIndex < 0)
        {
            // Turns the tutorial's screen spot into UI world space, flattens z, and hands the
            // gesture a position local to the tutorial panel.
            Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(SelectTool.Instance.TutorialScreenPos);
            worldPos.z = 0.0f;
            UITutorial.Instance.SetClickGesture(UITutorial.Instance.transform.InverseTransformPoint(worldPos), null);
        }
    }

    public override void ToolFunction()
    {
        if (Input.touchCount != 1)
        {
            injectCeof = 0;
            return;
        }

        // A new touch starts a new injection and re-arms a finished one.
        if (Input.touches[0].phase == TouchPhase.Began)
        {
            startTouchPos = Input.touches[0].position;
            injectCeof = 0;
            injectFinish = false;
        }
        if (injectFinish)
        {
            return;
        }

        ray = ChangeRayFromCam1ToCam2(SelectTool.Instance.toolCamera, Camera.mainCamera, operatePos.transform.position);
        // The finger may drift less than an eighth of the screen height, which is 80 pixels on a
        // 640-pixel screen; drifting further or missing the target resets progress.
        if (Physics.Raycast(ray, out hit, 100, 1 << 12) && Vector3.Distance(Input.touches[0].position, startTouchPos) < Screen.height / 8)
        {
            // With InjectTime 1, about 60 frames of steady contact at 60 frames a second reach 1.
            injectCeof += Time.deltaTime / InjectTime;
            UIPlaying.Instance.SetCompletePercentLabel(injectCeof);
            if (injectCeof >= 1)
            {
                injectFinish = true;
                OnInjected(hit.point);
            }
        }
        else
        {
            injectCeof = 0;
        }
    }

    void OnInjected(Vector3 pos)
    {
        SelectTool.Instance.SetAnethesiaPos(pos);

        if (UIPlaying.Instance.needAdvice && UIPlaying.Instance.adviceIndex < UIPlaying.Instance.toolAdviceList.Count
            && UIPlaying.Instance.toolAdviceList[UIPlaying.Instance.adviceIndex] == ToolFunMgr.ToolType.Syringe)
        {
            UIPlaying.Instance.adviceIndex++;
        }

        // The tutorial advances only for an injection within one unit of SelectTool.tutorialPos.
        if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectSyrine
            && Vector3.Distance(SelectTool.Instance.tutorialPos, pos) < 1)
        {
            UITutorial.Instance.HideGesture();
            UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.SelectKnife);
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectKnife;
        }
    }
}
