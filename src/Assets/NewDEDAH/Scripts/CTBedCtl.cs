using UnityEngine;

//On SelectTool.CTBed in the CTRoom (the patient lies on it). A finger dragging along the bed pushes it into the
//CT machine. When it reaches the machine, the machine starts (S_CTStart) and the scan begins: the push speed shows
//on the bed-speed bar of UIPlaying and has to stay in the swinging green zone. Leaving the zone fails the scan;
//pushing the bed through the machine finishes it.
public class CTBedCtl : MonoBehaviour
{
    //the way the bed is pushed (world), how far it goes to reach the machine, and how far through it
    public Vector3 pushDir = Vector3.back;
    public float machineDis = 4f;
    public float scanDis = 6f;
    //push speed (units a second) that fills the bar
    public float fullSpeed = 3f;

    enum BedState { Push, Scan, Finish }
    BedState state;

    Vector3 startPos;
    float pushedDis;
    float speed;
    bool hasLastPos;
    Vector2 lastPos;
    //the bar has been in the zone since the scan began
    bool hasInZone;

    void Start()
    {
        startPos = transform.position;
        if (UIPlaying.Instance != null)
            ResetBed();
    }

    void ResetBed()
    {
        state = BedState.Push;
        transform.position = startPos;
        pushedDis = 0;
        speed = 0;
        hasInZone = false;
        UIPlaying.Instance.b_CTBedGameFail = false;
        UIPlaying.Instance.SetBedSpeedSlider(0);
    }

    void Update()
    {
        if (UIPlaying.Instance == null || Time.deltaTime <= 0)
            return;

        if (state == BedState.Finish)
        {
            //a failed tutorial scan starts again from the beginning
            if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.CTBegin)
                ResetBed();
            return;
        }

        //the nurse is talking, or the case is open
        if ((DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.backBtn.active) || UIPlaying.Instance.profile.active)
        {
            hasLastPos = false;
            speed = 0;
            UIPlaying.Instance.SetBedSpeedSlider(0);
            return;
        }

        float push = GetPush();
        pushedDis = Mathf.Min(pushedDis + push, machineDis + scanDis);
        transform.position = startPos + pushDir.normalized * pushedDis;
        speed = Mathf.Lerp(speed, push / Time.deltaTime, Mathf.Clamp01(Time.deltaTime * 5f));
        UIPlaying.Instance.SetBedSpeedSlider(speed / fullSpeed);

        if (state == BedState.Push)
        {
            if (push > 0 && DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.CTBegin)
            {
                UITutorial.Instance.HideGesture();
                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.PushBed;
            }
            if (pushedDis >= machineDis)
                StartMachine();
            return;
        }

        if (IsInZone())
        {
            hasInZone = true;
        }
        else if (hasInZone)
        {
            UIPlaying.Instance.b_CTBedGameFail = true;
            FinishScan();
            return;
        }

        if (pushedDis >= machineDis + scanDis)
        {
            UIPlaying.Instance.b_CTBedGameFail = !hasInZone;
            FinishScan();
        }
    }

    //how far the finger pushed the bed this frame, along the bed as the main camera sees it
    float GetPush()
    {
        if (Input.touchCount != 1)
        {
            hasLastPos = false;
            return 0;
        }
        Vector2 pos = Input.touches[0].position;
        Vector2 delta = pos - lastPos;
        bool hasDelta = hasLastPos && Input.touches[0].phase != TouchPhase.Began;
        lastPos = pos;
        hasLastPos = true;
        if (!hasDelta)
            return 0;

        Camera cam = Camera.mainCamera;
        Vector3 a = cam.WorldToScreenPoint(transform.position);
        Vector3 b = cam.WorldToScreenPoint(transform.position + pushDir.normalized);
        Vector2 axis = new Vector2(b.x - a.x, b.y - a.y);
        if (axis.sqrMagnitude < 0.0001f)
            return 0;
        return Mathf.Max(0, Vector2.Dot(delta, axis) / axis.sqrMagnitude);
    }

    //the end of the speed bar lies in the green zone (as UIPlaying judges the AED bar)
    bool IsInZone()
    {
        UIPlaying playing = UIPlaying.Instance;
        float width = playing.bedSpeedSprite.width;
        return Mathf.Abs(playing.bedSpeedSlider.fillAmount * width - playing.CTGameTarArea.transform.localPosition.x - width / 2) < playing.CTGameTarAreaHeight;
    }

    void StartMachine()
    {
        state = BedState.Scan;
        speed = 0;
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_CTStart);
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_CTMachine);
        UIPlaying.Instance.StartCTBedGame();

        if (DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.CTStart);
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.CTStart;
            UITutorial.Instance.backBtn.active = true;
        }
    }

    void FinishScan()
    {
        state = BedState.Finish;
        AudioManager.Instance.StopSound(AudioManager.AudioType.S_CTMachine);
        UIPlaying.Instance.StopCTBedGame();
        UIPlaying.Instance.CTBedGameFinish();
    }
}
