/*
 * Drives a wound retractor tool through phases that share curWound, woundMesh, woundCenter and the
 * progress value t. ToolBegin resets the two jaws and the flags. Every third frame, ToolFunction
 * finds the wound nearest a single touch and caches its geometry; once the touch lands within 0.2
 * of the wound centre, it pins the tool there, picks the nearest operate position and stops
 * searching. ToolSelfFunction then grows t from a two-finger spread and opens the wound's UVs and
 * jaws with it. At full retraction it prepares the camera move-in and enables its button, and
 * OnDisable returns the UVs to their closed values.
 */
using UnityEngine;

public class RetractorFunc : ToolInterface
{
    private Camera mainCam;
    private Camera toolCam;
    private GameObject woundContainer;
    private GameObject patientBody;
    private GameObject comPatientBody;

    public GameObject rightGo;
    public GameObject leftGo;
    private GameObject curWound;
    private GameObject oldWound;

    private Ray ray;
    private RaycastHit hit;
    private ToolMove moveScript;
    private Vector3 rightGoOriPos;
    private Vector3 leftGoOriPos;
    /// <summary>
    /// Index into SelectTool's operatePosList and comPatientPosList, set by FindOperatePos; it
    /// keeps its previous value if that list is empty.
    /// </summary>
    public int operatePosIndex;
    private Vector3 gestureLocalPos;

    private bool isMultiTouchSupported;
    private bool canDrag;
    /// <summary>
    /// Retraction progress: reset to 0 on each grab, raised by GetFingerRetract and pinned to 1
    /// when retraction completes.
    /// </summary>
    private float t;
    private bool doOnece;
    private float startDis;
    /// <summary>
    /// True while looking for a wound; clearing it when the tool is pinned hands control from
    /// ToolFunction to ToolSelfFunction.
    /// </summary>
    private bool canSearch;
    private float woundWidth;
    private bool isHitting;

    Vector3 woundCenter;
    Vector3 woundScreenPos;
    MeshFilter woundMesh;
    float angle;
    bool rot;

    void PrepareTutorial()
    {
        // Tutorial only: aims the click hint at the wound child nearest SelectTool.tutorialPos,
        // mapped through the main camera to screen space, then to UI world space and UITutorial
        // local space; with no wound children the hint falls back to the world origin.
        if (DataManager.Instance.curLevelIndex < 0)
        {
            float minDis = 1000.0f;
            Vector3 firstWoundPos = Vector3.zero;
            for (int i = 0; i < woundContainer.transform.childCount; i++)
            {
                float distance = Vector3.Distance(woundContainer.transform.GetChild(i).position, SelectTool.Instance.tutorialPos);
                if (distance < minDis)
                {
                    firstWoundPos = woundContainer.transform.GetChild(i).position;
                    minDis = distance;
                }
            }

            Vector3 firstPos = UICamera.currentCamera.ScreenToWorldPoint(Camera.mainCamera.WorldToScreenPoint(firstWoundPos));
            gestureLocalPos = UITutorial.Instance.transform.InverseTransformPoint(firstPos);
            gestureLocalPos.z = 0.0f;
            UITutorial.Instance.SetClickGesture(gestureLocalPos);
        }
    }


    // Use this for initialization
    private void Start()
    {
        mainCam = SelectTool.Instance.mainCamera;
        toolCam = SelectTool.Instance.toolCamera;
        patientBody = SelectTool.Instance.patientBody;
        comPatientBody = SelectTool.Instance.comPatientBody;
        woundContainer = SelectTool.Instance.knifeWoundContainer;
        
        //The next if clause controls the mov in and mov out
        if (GetComponent<ToolFunMgr>().enabled && OperationCamMov.Instance != null)
        {
            OperationCamMov.Instance.OnMovInFinishListener += OnMoveInFinish;
            OperationCamMov.Instance.OnMovOutFinishListener += OnMoveOutFinish;
        }

        isMultiTouchSupported = Platform.IsMultiTouchSupported();
    }

    void SetDragGesture()
    {
        if (DataManager.Instance.curLevelIndex >= 0)
        {
            return;
        }
        if (UITutorial.Instance == null)
        {
            return;
        }
        UITutorial.Instance.SetLeftAndRightDragGesture(gestureLocalPos, Vector3.right, 80);
    }

    private void OnDisable()
    {
        if (OperationCamMov.Instance != null)
        {
            OperationCamMov.Instance.OnMovInFinishListener -= OnMoveInFinish;
        }

        // If the tool goes away while the camera is not moved in, the move button is disabled
        // again.
        if (OperationCamMov.Instance != null && !OperationCamMov.Instance.isIn && UIPlaying.Instance != null)
        {
            UIPlaying.Instance.DisableCamMovBtn();
        }

        if (OperationCamMov.Instance != null)
        {
            OperationCamMov.Instance.UnlockTwoFinger();
        }
        // Restores the look RetractWound gives at zero progress: in each triangle, the u of the
        // second and third vertices returns to 0.15 and 0.85; the uv array is a copy and has to be
        // assigned back.
        if (woundMesh != null)
        {
            Vector2[] uvs = woundMesh.mesh.uv;
            for (int i = 0; i < woundMesh.mesh.vertices.Length; i += 3)
            {
                uvs[i + 1].x = 0.15f;
                uvs[i + 2].x = 0.85f;
            }
            woundMesh.mesh.uv = uvs;
        }
        
    }

    private void OnMoveOutFinish()
    {
        if (UIPlaying.Instance != null)
        {
            UIPlaying.Instance.OnMovInBtnClick -= OperationCamMov.Instance.CanMoveIn;
            UIPlaying.Instance.OnMovOutBtnClick -= OperationCamMov.Instance.CanMoveOut;
        }
    }

    private void OnMoveInFinish()
    {
        if (transform.parent != null)
        {
            return;
        }

        rightGo.transform.localEulerAngles = Vector3.zero;
        leftGo.transform.localEulerAngles = Vector3.up * 180;

        rightGo.transform.localPosition = Vector3.forward * -1.026f;
        leftGo.transform.localPosition = Vector3.forward * 1.026f;

        // Same jaw reset as ToolBegin, re-arming the search so another wound can be grabbed; it
        // relies on moveScript having been assigned by ToolBegin.
        rightGoOriPos = rightGo.transform.localPosition;
        leftGoOriPos = leftGo.transform.localPosition;

        transform.eulerAngles = new Vector3(0, 311.4f, 88.5f);

        canSearch = true;
        doOnece = true;
        transform.up = -Vector3.forward;
        moveScript.enabled = true;
    }

    public override void ToolBegin()
    {
        rightGo.transform.localEulerAngles = Vector3.zero;
        leftGo.transform.localEulerAngles = Vector3.up * 180;

        // The jaws start mirrored 1.026 along local forward; these positions become the origins
        // that RetractWound offsets from.
        rightGo.transform.localPosition = Vector3.forward * -1.026f;
        leftGo.transform.localPosition = Vector3.forward * 1.026f;

        rightGoOriPos = rightGo.transform.localPosition;
        leftGoOriPos = leftGo.transform.localPosition;

        transform.eulerAngles = new Vector3(0, 311.4f, 88.5f);
        moveScript = transform.GetComponent<ToolMove>();

        canSearch = true;
        canDrag = true;
        doOnece = true;
        transform.up = -Vector3.forward;

        PrepareTutorial();
    }

    public override void ToolFunction()
    {
        //in 3 frames, once search the position
        if ((Time.frameCount % 3) != 0)
        {
            return;
        }

        if (canSearch)
        {
            SearchWound();

            if (curWound != null)
            {
                if (curWound != oldWound)
                {
                    GetWoundInfo(curWound);
                }

                if (Input.touchCount == 1)
                {
                    ray = Camera.mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
                    if (Physics.Raycast(ray, out hit, 100, 1 << 12))
                    {
                        // Replacing the centre's height with the touched surface height makes the
                        // 0.2 test measure across the surface, and the changed centre is also
                        // where HoldPosition later places the tool.
                        woundCenter.y = hit.point.y;

                        if (Vector3.Distance(hit.point, woundCenter) < 0.2f)
                        {
                            transform.position = woundScreenPos;
                            moveScript.enabled = false;

                            t = 0.0f;

                            //Find out the operation position
                            FindOperatePos(woundCenter);

                            CheckOperate();

                            canSearch = false;

                            SetDragGesture(); 
                        }
                    }
                }

                oldWound = curWound;
            }
        }
    }

    protected override bool IsRightOperate()
    {
        return true;
    }

    protected override void RightOptPunish()
    {
        UIPlaying.Instance.LoseHealthVal++;
        UIPlaying.Instance.CurHalth -= 10.0f;
    }

    private void FindOperatePos(Vector3 woundPos)
    {
        // Keeps the nearest entry by strict comparison, so the lower index wins a tie and entries
        // 1000 or more away are never chosen.
        float minDis = 1000f;
        for (int i = 0; i < SelectTool.Instance.operatePosList.Count; i++)
        {
            float dis = Vector3.Distance(SelectTool.Instance.operatePosList[i], woundPos);
            if (dis < minDis)
            {
                minDis = dis;
                operatePosIndex = i;
            }
        }
    }

    public override void ToolSelfFunction()
    {
        if (!canSearch)
        {
            if (doOnece)
            {
                doOnece = false;
                transform.localScale = Vector3.one;
            }

            if (canDrag)
            {
                GetFingerRetract();

                // Completion runs once: t is pinned to 1, the camera path is stored, and canDrag
                // is cleared so later frames only hold position.
                if (t > 1)
                {
                    t = 1;
                    if (UIPlaying.Instance != null)
                    {
                        // The camera starts 5 units above the chosen operate position and ends 14
                        // above the wound's mapped point on the comparison body; the wound's own
                        // position becomes the midpoint.
                        Vector3 camPos = SelectTool.Instance.operatePosList[operatePosIndex];
                        camPos.y += 5;
                        UIPlaying.Instance.camStartPos = camPos;

                        camPos = GetCamMovInTarPos(curWound.transform.position);
                        camPos.y += 14;
                        UIPlaying.Instance.camTarPos = camPos;

                        // The wound direction runs from vertex 0 to the third-from-last vertex,
                        // flattened to the horizontal plane.
                        Vector3 woundDir = woundMesh.mesh.vertices[woundMesh.mesh.vertices.Length - 3] - woundMesh.mesh.vertices[0];
                        woundDir.y = 0;

                        Vector3 d1 = SelectTool.Instance.patientBody.transform.up;
                        d1.y = 0;
                        float angle1 = Vector3.Angle(woundDir, SelectTool.Instance.patientBody.transform.up);
                        float angle2 = Vector3.Angle(d1, -Vector3.forward);

                        Debug.Log("AngleBegin:" + angle1);

                        Vector3 ct1 = Vector3.Cross(woundDir, SelectTool.Instance.patientBody.transform.up);
                        Vector3 ct2 = Vector3.Cross(d1, -Vector3.forward);

                        // Vector3.Angle is unsigned, 0 to 180; this folds it into a signed -90 to
                        // 90 by the sign of the cross product's y, e.g. 120 becomes 60 when y < 0
                        // and -60 otherwise, and 30 becomes -30 when y < 0. A direction and its
                        // reverse give the same result.
                        if (angle1 > 90)
                        {
                            if (ct1.y < 0)
                            {
                                angle1 = 180 - angle1;
                            }
                            else
                            {
                                angle1 = angle1 - 180;
                            }
                        }
                        else
                        {
                            if (ct1.y < 0)
                            {
                                angle1 = -angle1;
                            }
                        }

                        if (angle2 > 90)
                        {
                            if (ct2.y < 0)
                            {
                                angle2 = 180 - angle2;
                            }
                            else
                            {
                                angle2 = angle2 - 180;
                            }
                        }
                        else
                        {
                            if (ct2.y < 0)
                            {
                                angle2 = -angle2;
                            }
                        }

                        Debug.Log("Angle:" + angle1);
                        // Sum of the wound's angle to the body's up axis and the angle of the
                        // body's flattened up axis to -forward.
                        OperationCamMov.Instance.moveInZAngle = angle1 + angle2; 

                        UIPlaying.Instance.camMidPos = curWound.transform.position;

                        UIPlaying.Instance.OnMovInBtnClick += OperationCamMov.Instance.CanMoveIn;
                        UIPlaying.Instance.OnMovOutBtnClick += OperationCamMov.Instance.CanMoveOut;
                    }

                    canDrag = false;
                    if (UIPlaying.Instance != null)
                    {
                        UIPlaying.Instance.EnableCamMovBtn();
                    }

                    if (curWound != null)
                    {
                        curWound.GetComponent<KnifeWoundMgr>().isRetracted = true;
                    }

                    TutorialOnDragFinish();
                }

                // Label and UVs update on every dragging frame; on the completing frame t has just
                // been pinned to 1, so the wound is drawn fully open.
                if (UIPlaying.Instance != null)
                {
                    UIPlaying.Instance.SetCompletePercentLabel(t);
                }
                RetractWound(t);
            }

            HoldPosition();
        }
    }

    private Vector3 GetCamMovInTarPos(Vector3 woundPos)
    {
        // Inside the patient's organ rect, the wound is mapped proportionally onto the comparison
        // body; outside it, the stored comparison position for the operate index is used.
        if (IsPosInRect(SelectTool.Instance.patientOrganRect, woundPos))
        {
            // The offset is taken in patient-local space from rect[4], with z snapped to
            // rect[0].z.
            woundPos = patientBody.transform.InverseTransformPoint(woundPos);
            woundPos.z = SelectTool.Instance.patientOrganRect[0].z;
            Vector3 localPos = woundPos - SelectTool.Instance.patientOrganRect[4];
            // The x scale is the ratio of the 2–3 edges, e.g. a comparison edge of 4 over a
            // patient edge of 2 turns a local x of 0.5 into 1.0; the y scale uses the 4–1 or 4–0
            // distances, depending on whether the wound lies in the quad 4, 1, 2, 3.
            float disx = Vector3.Distance(SelectTool.Instance.comOrganRect[2], SelectTool.Instance.comOrganRect[3]) / Vector3.Distance(SelectTool.Instance.patientOrganRect[2], SelectTool.Instance.patientOrganRect[3]);
         
            float disy = 0;
            if (SelectTool.IsInRect(SelectTool.Instance.patientOrganRect[4], SelectTool.Instance.patientOrganRect[1], SelectTool.Instance.patientOrganRect[2], SelectTool.Instance.patientOrganRect[3], woundPos))
            {
                disy = Vector3.Distance(SelectTool.Instance.comOrganRect[4], SelectTool.Instance.comOrganRect[1]) / Vector3.Distance(SelectTool.Instance.patientOrganRect[4], SelectTool.Instance.patientOrganRect[1]);
            }
            else
            {
                disy = Vector3.Distance(SelectTool.Instance.comOrganRect[4], SelectTool.Instance.comOrganRect[0]) / Vector3.Distance(SelectTool.Instance.patientOrganRect[4], SelectTool.Instance.patientOrganRect[0]);
            }

            localPos.x *= disx;
            localPos.y *= disy;
            return SelectTool.Instance.comPatientBody.transform.TransformPoint(SelectTool.Instance.comOrganRect[4] + localPos);
        }
        else
        {
            return SelectTool.Instance.comPatientPosList[operatePosIndex];
        }
    }

    private bool IsPosInRect(Vector3[] rect, Vector3 pos)
    {
        // A downward ray from 5 units above, 10 long, on layer 12; hitting BodyLeft or BodyRight
        // counts as inside without the corner test.
        Ray ray = new Ray(pos + Vector3.up * 5, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10.0f, 1 << 12))
        {
            Debug.Log("Name:" + hit.transform.name);
            if (hit.transform.name == "BodyLeft" || hit.transform.name == "BodyRight")
            {
                return true;
            }
        }
        // Flattened to the rect's height, pos counts as inside when it sees any two corners at an
        // obtuse angle (negative dot product), i.e. it lies strictly inside a circle that has
        // those corners as its diameter. For rectangle corners this covers the interior plus a
        // margin past each edge. A point midway between rect[0] and rect[1] gives opposite v1 and
        // v2 and returns true.
        pos.y = rect[0].y;
        Vector3 v1 = pos - rect[0];
        Vector3 v2 = pos - rect[1];
        Vector3 v3 = pos - rect[2];
        Vector3 v4 = pos - rect[3];

        if (Vector3.Dot(v1, v2) < 0)
        {
            return true;
        }
        if (Vector3.Dot(v1, v3) < 0)
        {
            return true;
        }
        if (Vector3.Dot(v1, v4) < 0)
        {
            return true;
        }
        if (Vector3.Dot(v2, v3) < 0)
        {
            return true;
        }
        if (Vector3.Dot(v2, v4) < 0)
        {
            return true;
        }
        if (Vector3.Dot(v3, v4) < 0)
        {
            return true;
        }

        return false;
    }

    private void GetFingerRetract()
    {
        OperationCamMov.Instance.LockTwoFinger();
        if (isMultiTouchSupported)
        {
            if (Input.touchCount == 2)
            {
                if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
                {
                    startDis = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
                }

                // Spread gained since the baseline adds growth divided by twice the screen width
                // to t, then becomes the new baseline; pinching in is ignored. Example: on a
                // 1000-pixel-wide screen, a 200-pixel spread adds 0.1.
                if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
                {
                    float curDis = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
                    if (curDis > startDis)
                    {
                        t += (curDis - startDis) / (Screen.width * 2);
                        startDis = curDis;
                    }
                }
            }
        }
        else
        {
            // Without multitouch, progress runs on time at 0.5 per second, so retraction completes
            // after about two seconds.
            t += Time.deltaTime * 0.5f;
        }
    }

    void TutorialOnDragFinish()
    {
        // Levels 0 and 1 show level-specific advice; the rest runs only in the tutorial, where the
        // arrow's collider is disabled and the camera-move button is highlighted.
        if (DataManager.Instance.curLevelIndex == 0 && UISBTutorial.Instance != null)
        {
            UISBTutorial.Instance.ShowAdvice(0, true, 9, true);
        }
        else if (DataManager.Instance.curLevelIndex == 1 && UISBTutorial.Instance != null)
        {
            UISBTutorial.Instance.ShowAdvice(0, true, 6, true);
        }

        if (DataManager.Instance.curLevelIndex >= 0)
        {
            return;
        }
        BoxCollider arrowCollider = UIPlaying.Instance.arrowScript.gameObject.GetComponent<BoxCollider>();
        if (arrowCollider != null)
        {
            arrowCollider.enabled = false;
        }
        UITutorial.Instance.ShowHighLightBtn(UITutorial.DisplayBtnType.CamMovBtn, UITutorial.GestureType.Click);
        UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.GetIn);
    }

    private void SearchWound()
    {
        float minDis = 1000;
        // Cleared first, so a frame without a single touch or a surface hit leaves curWound null
        // and ToolFunction skips the wound logic.
        curWound = null;
        if (Input.touchCount == 1)
        {
            ray = Camera.mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
            if (!Physics.Raycast(ray, out hit, 100.0f, 1 << 12))
            {
                isHitting = false;
                return;
            }
            else
            {
                isHitting = true;
            }

            for (int i = 0; i < woundContainer.transform.childCount; i++)
            {
                float distance = Vector3.Distance(hit.point, woundContainer.transform.GetChild(i).position);
                // Keeps the nearest wound child within 2 units of the touched point; strict
                // comparison keeps the first on ties.
                if (distance < 2 && distance < minDis)
                {
                    minDis = distance;
                    curWound = woundContainer.transform.GetChild(i).gameObject;
                }
            }
        }
        else
        {
            isHitting = false;
        }
    }

    private void HoldPosition()
    {
        transform.position = woundCenter;
        // Up is reset before rotating, so the turn by angle is absolute rather than added each
        // frame; rot picks the direction.
        transform.up = Vector3.up;

        Vector3 rotDir = rot ? Vector3.up : -Vector3.up;

        transform.Rotate(rotDir * angle);

    }

    private void GetWoundInfo(GameObject wound)
    {
        woundMesh = wound.GetComponent<MeshFilter>();
        // Width is the distance between the first two vertices; RetractWound scales the jaws'
        // travel by it.
        woundWidth = Vector3.Distance(woundMesh.mesh.vertices[0], woundMesh.mesh.vertices[1]);
        Vector3 p1 = woundMesh.mesh.vertices[0] + wound.transform.position;
        Vector3 p2 = woundMesh.mesh.vertices[woundMesh.mesh.vertices.Length - 3] + wound.transform.position;
        // Index (count/6)*3 is the first vertex of the middle triangle, e.g. 30 vertices give 10
        // triangles and index 15, which starts triangle 5; vertices are offset by the wound's
        // position only.
        woundCenter = woundMesh.mesh.vertices[(woundMesh.mesh.vertices.Length / 6) * 3] + wound.transform.position;
        woundScreenPos = mainCam.WorldToScreenPoint(woundCenter);
        // Maps the screen point to a tool-camera offset spanning plus or minus 10 vertically and
        // 10 times the aspect ratio horizontally, 2 units ahead. At 1920x1080, scaleX is about
        // 17.78, so x = 1440 gives (480/960) * 17.78, about 8.89.
        int w = Screen.width >> 1;
        int h = Screen.height >> 1;
        float scaleX = 10f * Screen.width / Screen.height;
        woundScreenPos.x = (woundScreenPos.x - w) / w * scaleX;
        woundScreenPos.y = (woundScreenPos.y - h) / h * 10;
        woundScreenPos.z = 2;
        woundScreenPos = toolCam.transform.position + woundScreenPos;
        p1.y = 0;
        p2.y = 0;
        // Angle of the flattened wound line to -forward, folded to 0–90 with rot flipped when
        // folded so the line's direction does not matter, then increased by 90; e.g. 135 with rot
        // false becomes 45 with rot true, then 135.
        angle = Vector3.Angle(p1 - p2, -Vector3.forward);
        rot = Vector3.Dot(p1 - p2, Vector3.right) < 0;
        if (angle > 90)
        {
            angle = Mathf.Abs(angle - 180);
            rot = !rot;
        }
        angle = angle + 90; 
    }

    private void RetractWound(float ceof)
    {
        // Progress is clamped to 0..1. Per triangle, the second vertex's u moves from 0.15 to 0.3
        // and the third's from 0.85 to 0.7, e.g. 0.225 and 0.775 at 0.5; this assumes the vertex
        // count is a multiple of three.
        ceof = Mathf.Clamp01(ceof);
        float oriCeof = 0.3f;
        Vector2[] uvs = woundMesh.mesh.uv;
        for (int i = 0; i < woundMesh.mesh.vertices.Length; i += 3)
        {
            uvs[i + 1].x = Mathf.Lerp(0.15f, oriCeof, ceof);
            uvs[i + 2].x = Mathf.Lerp(0.85f, 1 - oriCeof, ceof);
        }
        woundMesh.mesh.uv = uvs;

        // Each jaw moves woundWidth * 0.6 * progress outward from its origin, the left along
        // +forward and the right along -forward; a width of 1 at full progress moves each jaw 0.6.
        float distance = (woundWidth * oriCeof / 0.5f) * ceof;
        leftGo.transform.localPosition = leftGoOriPos + distance * Vector3.forward;
        rightGo.transform.localPosition = rightGoOriPos - distance * Vector3.forward;
    }
}
