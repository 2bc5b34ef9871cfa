/*
 * Spray tool that works on the particle emitters under WrongBloodMgr. ToolBegin picks the model
 * for the equipped spray and fetches the manager. Each frame with one finger down, ToolFunction
 * casts from the nozzle into the main scene and moves the spray point to the hit. Once two seconds
 * of hits have added up and no child emitter is still emitting, it advances the advice and
 * tutorial a single time.
 */
using UnityEngine;

public class SprayFunc : ToolInterface
{
    public GameObject operatePos;

    const float SprayTime = 2f;

    private Ray ray;
    private RaycastHit hit;
    private WrongBloodMgr wrongBloodMgr;
    private float sprayTime;
    private bool hasStopped;

    public override void ToolBegin()
    {
        //高级喷雾
        bool isLowTool = !DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Spray);
        transform.Find("Blue").gameObject.active = !isLowTool;
        transform.Find("Gray").gameObject.active = isLowTool;

        toolOperateLayer.value = (1 << 12) | (1 << 17) | (1 << 20) | (1 << 21) | (1 << 29);

        wrongBloodMgr = SelectTool.Instance.wrongOptBloodContainer.GetComponent<WrongBloodMgr>();
        wrongBloodMgr.GetAllScripts();
        sprayTime = 0;
        hasStopped = false;

        if (DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.SetMovAroundGesture(Camera.mainCamera.WorldToScreenPoint(SelectTool.Instance.heartOriPos));
        }
    }

    public override void ToolFunction()
    {
        if (Input.touchCount != 1)
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
            return;
        }

        // The nozzle's point in the tool camera's view is turned into a ray for the main camera,
        // so the hit lies in the main scene.
        ray = ChangeRayFromCam1ToCam2(SelectTool.Instance.toolCamera, Camera.mainCamera, operatePos.transform.position);
        if (Physics.Raycast(ray, out hit, 100, toolOperateLayer.value))
        {
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Spray);
            wrongBloodMgr.SetSprayPos(hit.point);
            // Time adds up across hits and is not reset by a miss or a new touch, only by
            // ToolBegin.
            sprayTime += Time.deltaTime;
            // hasStopped makes this fire once per ToolBegin.
            if (!hasStopped && sprayTime >= SprayTime && IsBleedingStopped())
            {
                OnBleedingStopped();
            }
        }
        else
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
        }

        // Lifting the finger stops the sound and resets the blood particles through WrongBloodMgr.
        if (Input.touches[0].phase == TouchPhase.Ended)
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
            wrongBloodMgr.ResetBloodParticle();
        }
    }

    bool IsBleedingStopped()
    {
        // Any child with an emitting ParticleSystem means bleeding goes on; with no children, it
        // counts as stopped.
        for (int i = 0; i < wrongBloodMgr.transform.childCount; i++)
        {
            ParticleSystem blood = wrongBloodMgr.transform.GetChild(i).particleSystem;
            if (blood != null && blood.enableEmission)
            {
                return false;
            }
        }
        return true;
    }

    void OnBleedingStopped()
    {
        hasStopped = true;

        // The advice moves on only when the current suggested tool is the spray.
        if (UIPlaying.Instance.needAdvice && UIPlaying.Instance.adviceIndex < UIPlaying.Instance.toolAdviceList.Count
            && UIPlaying.Instance.toolAdviceList[UIPlaying.Instance.adviceIndex] == ToolFunMgr.ToolType.Spray)
        {
            UIPlaying.Instance.adviceIndex++;
        }

        if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectSpray)
        {
            UITutorial.Instance.HideGesture();
            UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.ChooseHeart);
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectHeart;
        }
    }

    void OnDisable()
    {
        // Stops the spray loop whenever this component is disabled; the null check covers a
        // missing AudioManager.
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
        }
    }
}
