using UnityEngine;

//止血喷雾 (Tools/Spray): sprayed on the body, it stops the blood blobs near the spray point. WrongBloodMgr finds
//the blobs, MarkNum stops them bit by bit and takes what it stopped off the bleeding itself.
public class SprayFunc : ToolInterface
{
    //the nozzle
    public GameObject operatePos;

    //seconds of spraying before the bleeding counts as stopped (a blob stops in MarkNum.stopTime)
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

        ray = ChangeRayFromCam1ToCam2(SelectTool.Instance.toolCamera, Camera.mainCamera, operatePos.transform.position);
        if (Physics.Raycast(ray, out hit, 100, toolOperateLayer.value))
        {
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Spray);
            wrongBloodMgr.SetSprayPos(hit.point);
            sprayTime += Time.deltaTime;
            if (!hasStopped && sprayTime >= SprayTime && IsBleedingStopped())
            {
                OnBleedingStopped();
            }
        }
        else
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
        }

        if (Input.touches[0].phase == TouchPhase.Ended)
        {
            //the blobs not stopped yet go on bleeding
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
            wrongBloodMgr.ResetBloodParticle();
        }
    }

    //no blood blob is left bleeding
    bool IsBleedingStopped()
    {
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
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Spray);
        }
    }
}
