/*
 * Laser tool driven by a single touch. Each frame the touch is shifted left and raycast, a beam is
 * drawn from beside the camera to the hit point, burn marks are left along the path and merged by
 * CombineMesh, and any layer-22 object kept under the beam beyond cutTimeInterval is deactivated.
 * ToolBegin must run before ToolFunction: it sets the touch offset, loads the mark prefab, finds
 * or creates the shared merge container and, on low-performance devices, creates a plain
 * LineRenderer that replaces the beam objects. IsChangeOrgan penalises sweeping from one layer-21
 * object to another, and OnDisable merges pending marks and undoes the scale subscription.
 */
using UnityEngine;

public class LazerFunc : ToolInterface
{

    /// <summary>
    /// Minimum seconds between spawned beam-effect clones.
    /// </summary>
    const float effectTimeInterval = 0.1f;

    public GameObject tail;

    public TrailRenderer trailRenderer;

    public GameObject lazerLine;
    public GameObject lazerLine1;

    public GameObject lazerEffect;

    public GameObject smoke;

    private Ray ray;
    private RaycastHit hit;

    private float curTime;

    private Vector3 startPos;
    private Vector3 endPos;

    private GameObject lazerBlack;

    /// <summary>
    /// A 50-pixel shift at 480 wide, scaled with the screen; 960 wide gives 100 pixels.
    /// </summary>
    private float posOffset;

    /// <summary>
    /// Together with curCutTime, times how long a layer-22 object has stayed under the beam.
    /// </summary>
    private bool findTarget;


    /// <summary>
    /// Where the last burn mark was placed. It starts at (100, 100, 100), so the first hit always
    /// gets a mark.
    /// </summary>
    private Vector3 lastPos;

    private float cutTimeInterval;

    private float curCutTime;

    //DrawLine
    private LineRenderer lowEffectLineRenderer;

    public Material blackLineMat;

    /// <summary>
    /// CombineMesh on TweezersCutton.medicineContainer, which is shared and created here if it is
    /// absent.
    /// </summary>
    private CombineMesh combineScript;

    /// <summary>
    /// Last layer-21 object seen under the touch by IsChangeOrgan.
    /// </summary>
    private GameObject oldOrgan;
    
    public override void ToolBegin()
    {
        curTime = 0f;

        posOffset = 50f * (Screen.width / 480f);

        if (OperationCamMov.Instance != null)
        {
            // The matching unsubscribe is in OnDisable.
            OperationCamMov.Instance.OnScaleChange += OnCamScaleChange;
        }
        transform.position = Vector3.one * 100f;

        // The material is set on the loaded prefab's first child, so every later instance shows
        // blackLineMat.
        lazerBlack = Resources.Load("LazerBlack") as GameObject;
        lazerBlack.transform.GetChild(0).GetComponent<MeshRenderer>().material = blackLineMat;
        blackLineMat.SetColor("_MainColor", Color.black);

        lastPos = Vector3.one * 100f;
        findTarget = false;
        cutTimeInterval = 0.3f;

        if (DataManager.Instance.IsLowPerformance)
        {
            lowEffectLineRenderer = ((GameObject) Instantiate(Resources.Load("LowEffectLazer"))).GetComponent<LineRenderer>();
            lowEffectLineRenderer.SetVertexCount(2);
            lowEffectLineRenderer.SetWidth(0.2f,0.2f);
        }

        // The container is created only once and reused by later tool sessions.
        if (TweezersCutton.medicineContainer == null)
        {
            TweezersCutton.medicineContainer=new GameObject("MedcineContainer");
            combineScript = TweezersCutton.medicineContainer.AddComponent<CombineMesh>();
        }
        else
        {
            combineScript = TweezersCutton.medicineContainer.GetComponent<CombineMesh>();
        }

        if (DataManager.Instance.curLevelIndex < 0)
        {
            // Tutorial gesture from the heart target, a fifth of the screen width to the right,
            // played back and forth.
            Vector3 curPos = Camera.mainCamera.WorldToScreenPoint(SelectTool.Instance.heartTutorialGo.transform.position);
            curPos.z = 0;
            UITutorial.Instance.SetMovStraightGesture(curPos, curPos + Vector3.right*Screen.width / 5,UITweener.Style.PingPong );
        }
    }

    public override void ToolFunction()
    {
        if (Input.touchCount == 1)
        {
            Vector3 temPos = Input.GetTouch(0).position;
            temPos.x -= posOffset;
            ray = Camera.mainCamera.ScreenPointToRay(temPos);

            if (Physics.Raycast(ray, out hit))
            {
                // The beam starts 5 units to the camera's left.
                startPos = Camera.mainCamera.transform.position - Camera.mainCamera.transform.right*5f;
                endPos = hit.point;
                GenerateLazerLine(startPos, endPos);

                // No mark is placed if the hit is less than 0.05 from the last mark.
                GenerateLazerBlackLine(lastPos, hit.point);

                AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Lazer);

                // The target must stay under the beam for over 0.3 s without interruption; any
                // frame on another layer, or a miss, resets findTarget and the timer.
                if (hit.transform.gameObject.layer == 22)
                {
                    if (!findTarget)
                    {
                        curCutTime = Time.time;
                        findTarget = true;
                    }
                    else
                    {
                        if (Time.time - curCutTime > cutTimeInterval)
                        {
                            hit.transform.gameObject.active = false;
                            findTarget = false;
                            if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectLazer)
                            {
                                UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.StopBleeding);
                                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectSpray;
                            }
                        }
                    }
                }
                else
                {
                    findTarget = false;
                }

                // The effect spawns at most once every 0.1 s.
                if (Time.time - curTime > effectTimeInterval)
                {
                    curTime = Time.time;
                    GenerateLazerEffect();
                }
            }
            else
            {
                AudioManager.Instance.StopSound(AudioManager.AudioType.S_Lazer);
                HideLazerLine();
                findTarget = false;
            }

            // Ending the touch hides the beam and merges marks with the true flag; a new touch
            // runs the base CheckOperate.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                HideLazerLine();
                AudioManager.Instance.StopSound(AudioManager.AudioType.S_Lazer);
                findTarget = false;
                combineScript.CombineChildMesh(blackLineMat,true);
            }
            else if (Input.touches[0].phase == TouchPhase.Began)
            {
                CheckOperate();
            }

            // Moving between two different layer-21 objects costs 100 health and adds 5 to
            // LoseHealthVal.
            if (IsChangeOrgan())
            {
                RightOptPunish();
            }
        }
        else
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Lazer);
            HideLazerLine();
        }
    }

    void GenerateLazerLine(Vector3 _startPos,Vector3 _endPos)
    {
        if (DataManager.Instance.IsLowPerformance)
        {
            lowEffectLineRenderer.SetVertexCount(2);
            lowEffectLineRenderer.SetPosition(0,_startPos);
            lowEffectLineRenderer.SetPosition(1,_endPos);
            return;
        }

        // Reads the field hit from ToolFunction's raycast; the smoke sits 0.4 behind the surface
        // along the normal.
        smoke.transform.position = hit.point - hit.normal*0.4f;
        smoke.transform.forward = Camera.mainCamera.transform.up;

        lazerLine.transform.position = _endPos;
        // The beam pivots at the hit point and points toward the start, with its y scale stretched
        // to the beam length.
        lazerLine.transform.up = _startPos - _endPos;
        Vector3 tScale = lazerLine.transform.localScale;
        tScale.y = Vector3.Distance(_startPos, _endPos);

        lazerLine.transform.localScale = tScale;

        tail.transform.position = _endPos;
    }

    void GenerateLazerEffect()
    {
        if(DataManager.Instance.IsLowPerformance)
            return;
        GameObject lazerLineClone =  Instantiate(lazerEffect) as GameObject;

        lazerLineClone.transform.parent = lazerLine.transform;
        // One local unit along the beam's up axis, which the beam's y scale stretches.
        lazerLineClone.transform.localPosition = Vector3.up;
    }

    void HideLazerLine()
    {
        if (DataManager.Instance.IsLowPerformance)
        {
            // Collapsing both points to the origin hides the low-performance line without
            // disabling it.
            lowEffectLineRenderer.SetPosition(0,Vector3.zero);
            lowEffectLineRenderer.SetPosition(1,Vector3.zero);
            return ;
        }

        // Moved to the same parked position used in ToolBegin.
        lazerLine.transform.position = Vector3.one * 100;
        lazerLine.transform.localScale = Vector3.one;

        smoke.transform.position = Vector3.one*100;
    }

    /// <summary>
    /// True when the camera is not zoomed in, tools are usable and the touch ray hits layer 12
    /// within 100 units.
    /// </summary>
    protected override bool IsBadOperate()
    {
        int lm = 1 << 12;

        ray = Camera.mainCamera.ScreenPointToRay(Input.touches[0].position);

        return !OperationCamMov.Instance.isIn
            && UIPlaying.Instance.CanToolUsed
            && Physics.Raycast(ray, 100f, lm);
    }

    bool IsChangeOrgan()
    {
        // The nearest hit on layer 12, 20 or 21 decides. The first layer-21 hit only records the
        // object; true is returned only when a different layer-21 object follows, and other layers
        // leave oldOrgan unchanged.
        int lm = 1 << 12 | 1 << 20 | 1 << 21;
        ray = Camera.mainCamera.ScreenPointToRay(Input.touches[0].position);

        RaycastHit tHit;
        if (Physics.Raycast(ray, out tHit, 100f, lm))
        {
            if (tHit.transform.gameObject.layer == 21)
            {
                if (oldOrgan == null)
                {
                    oldOrgan = tHit.transform.gameObject;
                }
                else
                {
                    if (oldOrgan != tHit.transform.gameObject)
                    {
                        oldOrgan = tHit.transform.gameObject;

                        return true;
                    }
                }
            }
        }

        return false;
    }

    protected override void WrongOptPunish()
    {
        // Costs 200 health, twice the cost in RightOptPunish.
        UIPlaying.Instance.CurHalth -= 200f;

        UIPlaying.Instance.LoseHealthVal += 5;
    }

    protected override bool IsRightOperate()
    {
        int lm = 1 << 21 | 1 << 22;
        ray = Camera.mainCamera.ScreenPointToRay(Input.touches[0].position);

        // True when zoomed in, tools are usable and the touch ray hits layer 21 or 22.
        return OperationCamMov.Instance.isIn
            && UIPlaying.Instance.CanToolUsed
            && Physics.Raycast(ray, 100f, lm);
    }

    protected override void RightOptPunish()
    {
        UIPlaying.Instance.CurHalth -= 100f;

        UIPlaying.Instance.LoseHealthVal += 5;
    }

    void OnDisable()
    {
        if (combineScript != null)
        {
            combineScript.CombineChildMesh(blackLineMat, true);
        }

        AudioManager.Instance.StopSound(AudioManager.AudioType.S_Lazer);
        if (OperationCamMov.Instance != null)
        {
            OperationCamMov.Instance.OnScaleChange -= OnCamScaleChange;
        }

        // Clearing the prefab reference makes GenerateLazerBlackLine place nothing until ToolBegin
        // reloads it.
        lazerBlack = null;
    }

    void OnDestroy()
    {
        if (lowEffectLineRenderer != null)
        {
            // The low-performance line is a separate root instance, so it is destroyed explicitly.
            Destroy(lowEffectLineRenderer.gameObject);
        }
    }


    /// <summary>
    /// ceof from 0 to 1 blends the beam's thickness. lazerLine x goes from 0.1 to 0.4 with its y
    /// and z kept; lazerLine1 x goes from 0.1 to 0.2 with y 1; smoke goes from 0.5 to 1. At ceof
    /// 0.5, lazerLine x is 0.25.
    /// </summary>
    void OnCamScaleChange(float ceof)
    {
        Vector3 newScale = lazerLine.transform.localScale;
        Vector3 oldScale = newScale;
        newScale.x = 0.4f;
        oldScale.x = 0.1f;
        lazerLine.transform.localScale = Vector3.Lerp(oldScale, newScale, ceof);

        newScale.y = 1f;
        oldScale.y = 1f;
        newScale.x = 0.2f;
        oldScale.x = 0.1f;
        lazerLine1.transform.localScale = Vector3.Lerp(oldScale, newScale, ceof);

        smoke.transform.localScale = Vector3.Lerp(Vector3.one*0.5f,Vector3.one,ceof);
    }

    void GenerateLazerBlackLine(Vector3 sPos, Vector3 ePos)
    {


        float distance = Vector3.Distance(sPos, ePos);
        if (distance < 0.05f)
            return;

        if (lazerBlack != null)
        {
            // The mark faces the surface normal. Its child moves into the shared container and the
            // wrapper is destroyed; Destroy is deferred, so the wrapper still exists for the rest
            // of this call, and the merge then folds the new child into the combined mesh.
            GameObject go= (GameObject)Instantiate(lazerBlack,hit.point,Quaternion.identity);
            go.transform.forward = hit.normal;
            go.transform.GetChild(0).parent = TweezersCutton.medicineContainer.transform;
            Destroy(go);

            combineScript.CombineChildMesh(blackLineMat, false);

            go.transform.forward = hit.normal;
            lastPos = hit.point;
        }
    }
}
