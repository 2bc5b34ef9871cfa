/*
 * Drives a CT scan minigame in which the player drags one finger to push the bed along pushDir.
 * GetPush turns each frame's finger motion into world distance, and Update moves the bed, smooths
 * that into a speed shown on UIPlaying's slider, and starts the machine after machineDis. During
 * the scan the slider's fill must reach the target area and stay there until the bed has gone
 * scanDis further. The result goes into UIPlaying.b_CTBedGameFail before FinishScan hands over to
 * UIPlaying, and tutorial steps are advanced along the way.
 */
using UnityEngine;

public class CTBedCtl : MonoBehaviour
{
    //push direction, distance to the machine, distance through it
    public Vector3 pushDir = Vector3.back;
    public float machineDis = 4f;
    public float scanDis = 6f;
    public float fullSpeed = 3f;

    enum BedState { Push, Scan, Finish }
    BedState state;

    Vector3 startPos;
    float pushedDis;
    float speed;
    bool hasLastPos;
    Vector2 lastPos;
    bool hasInZone;

    void Start()
    {
        startPos = transform.position;
        // Without UIPlaying the bed keeps its place and Update does nothing.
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
            //the tutorial scan starts again
            if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.CTBegin)
                ResetBed();
            return;
        }

        // While the tutorial's back button or the profile is showing, the bed holds still and the
        // last touch is forgotten, so the next drag does not jump by the whole distance moved
        // meanwhile.
        if ((DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.backBtn.active) || UIPlaying.Instance.profile.active)
        {
            hasLastPos = false;
            speed = 0;
            UIPlaying.Instance.SetBedSpeedSlider(0);
            return;
        }

        float push = GetPush();
        // Distance only grows, since GetPush never returns a negative, and it stops at the end of
        // the scan: 4 + 6 = 10 units with the defaults.
        pushedDis = Mathf.Min(pushedDis + push, machineDis + scanDis);
        transform.position = startPos + pushDir.normalized * pushedDis;
        // Eases the shown speed toward this frame's push rate. At 50 frames a second the weight is
        // 0.02 × 5 = 0.1, so about a tenth of the gap closes each frame, and a steady 3 units a
        // second fills the slider at fullSpeed 3.
        speed = Mathf.Lerp(speed, push / Time.deltaTime, Mathf.Clamp01(Time.deltaTime * 5f));
        UIPlaying.Instance.SetBedSpeedSlider(speed / fullSpeed);

        if (state == BedState.Push)
        {
            if (push > 0 && DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.CTBegin)
            {
                UITutorial.Instance.HideGesture();
                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.PushBed;
            }
            // Crossing machineDis switches to Scan; the zone is first checked on the next frame.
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
            // Reaching the end passes only if the fill was in the zone at some point.
            UIPlaying.Instance.b_CTBedGameFail = !hasInZone;
            FinishScan();
        }
    }

    float GetPush()
    {
        if (Input.touchCount != 1)
        {
            hasLastPos = false;
            return 0;
        }
        Vector2 pos = Input.touches[0].position;
        Vector2 delta = pos - lastPos;
        // A delta counts only between two frames of the same one-finger touch; lastPos is still
        // updated so the next frame has a base.
        bool hasDelta = hasLastPos && Input.touches[0].phase != TouchPhase.Began;
        lastPos = pos;
        hasLastPos = true;
        if (!hasDelta)
            return 0;

        Camera cam = Camera.mainCamera;
        Vector3 a = cam.WorldToScreenPoint(transform.position);
        Vector3 b = cam.WorldToScreenPoint(transform.position + pushDir.normalized);
        // Screen-space length and direction of one world unit along pushDir.
        Vector2 axis = new Vector2(b.x - a.x, b.y - a.y);
        // A pushDir pointing almost straight at the camera leaves no usable axis.
        if (axis.sqrMagnitude < 0.0001f)
            return 0;
        // Projects the finger motion on that axis and divides by its squared length to get world
        // units: with an axis of (0, 100) pixels, a drag of (0, 50) gives 0.5, and dragging
        // backwards gives 0.
        return Mathf.Max(0, Vector2.Dot(delta, axis) / axis.sqrMagnitude);
    }

    bool IsInZone()
    {
        UIPlaying playing = UIPlaying.Instance;
        float width = playing.bedSpeedSprite.width;
        // Measures the fill's end in pixels from the bar's centre against the target area's x.
        // Width 400 and fill 0.75 give 300 − 200 = 100, which is in the zone when the target's x
        // is within CTGameTarAreaHeight of 100.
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
            // Showing the back button also holds the bed still, through the pause check in Update,
            // until it is hidden again.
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
