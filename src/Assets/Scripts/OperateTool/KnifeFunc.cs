/*
 * Turns a one-finger drag into a cut mesh on the body under the camera, then scores the cut.
 * ToolBegin picks the knife model, loads the wound prefab and resets the per-cut lists.
 * ToolFunction runs every frame: it creates a wound object when a touch begins, rebuilds that
 * wound's mesh through DrawWoundMesh while the finger moves, and on release builds the target and
 * suture-prompt areas and runs the scoring checks. DrawWoundMesh samples the drag with screen
 * rays, resamples it along a straight world-space line, and adds left and right edges to make a
 * triangle strip. Other methods judge cut length by that mesh's vertex count. The punish overrides
 * reduce health and store undo values in DataManager, and foreign bodies are placed at fixed
 * fractions of the mesh for the two foreign-body disease types.
 */
using UnityEngine;
using System.Collections.Generic;


public class KnifeFunc : ToolInterface
{
    /// <summary>
    /// Prefab loaded in ToolBegin; a fresh copy is instantiated for every touch that begins.
    /// </summary>
    GameObject wound;
    GameObject cureWoundContainer;
    /// <summary>
    /// The mesh has three vertices per sample, so 240 vertices is 80 centre samples. At
    /// DrawWoundMesh's 0.015 spacing, that spans about 1.2 world units when every ray hits.
    /// </summary>
    const int MaxTutorialVerticesLength = 240;

    //各类粒子特效
    public GameObject bleedingParticle;


    /// <summary>
    /// Screen-space ends of the current drag. The start is fixed when the touch begins; the end
    /// follows the finger every frame.
    /// </summary>
    Vector3 woundScreenStartPos;
    Vector3 woundScreenEndPos;

    /// <summary>
    /// After ToolBegin this holds the prefab's filter. During a drag it holds the current wound
    /// instance's filter. It is set to null on release, so later frames cannot rebuild a finished
    /// wound.
    /// </summary>
    MeshFilter woundMeshFilter;

    OperationCamMov camMovScript;
    GameObject knifeWoundContainer;


    //所有刀划出的伤口的父节点
    static GameObject tarArea;

    //刀划出的所有的伤口碰撞射线，用于生成mesh
    Ray ray;
    RaycastHit hit;
    /// <summary>
    /// The most recently created wound. It is kept after release so that scoring, tutorial checks
    /// and the undo record can still refer to it.
    /// </summary>
    GameObject curWound;
    bool isTouching;
    /// <summary>
    /// Screen-pixel spacing of the coarse rays in DrawWoundMesh, scaled by screen area in
    /// ToolBegin.
    /// </summary>
    float rayStep;
    int cnt;
    /// <summary>
    /// Manager component on the current wound; it receives bleeding and foreign-body counts. It is
    /// set to null on release, which stops mesh rebuilding in ToolFunction.
    /// </summary>
    KnifeWoundMgr woundMgrScript;

    //单个伤口上生成的异物数量
    int foreignBodyNumSingleWound;
    //异物prefab
    GameObject foreignBodyGo;

    Material surturePromtMat;

    //高级工具
    bool isLowTool;

    //本次切割是否扣血（伤口生成后不变）
    bool canLoseBlood;
    /// <summary>
    /// Bleeding amount set by the punish overrides and copied onto the wound manager when a cut is
    /// finished.
    /// </summary>
    int knifeBleeding;

    /// <summary>
    /// World distance between the first and last coarse hits of the latest rebuild. It sets the
    /// fine resampling count and caps the edge half-width.
    /// </summary>
    float woundLen;
    /// <summary>
    /// Four lists refilled by every DrawWoundMesh call. The first two share an index per centre
    /// sample; the edge lists grow alongside them until an edge ray misses.
    /// </summary>
    List<Vector3> woundPos;
    List<Vector3> woundNor;
    List<Vector3> leftWoundPos;
    List<Vector3> rightWoundPos;

    /// <summary>
    /// Once a drag spans more than three ray steps, its direction is frozen. After that, finger
    /// wobble only lengthens the cut along the same line, and the knife is placed by DrawWoundMesh
    /// instead of by the finger raycast.
    /// </summary>
    bool lockWoundDir;
    Vector3 woundDir;
    /// <summary>
    /// Longest projection of the drag onto the locked direction. Moving the finger back never
    /// shortens the cut.
    /// </summary>
    float maxWoundLen;

    /// <summary>
    /// Must run before ToolFunction, because it creates the lists and loads the prefabs that
    /// ToolFunction and DrawWoundMesh use.
    /// </summary>
    public override void ToolBegin()
    {

        //判断该刀是不是高价刀
        if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Knife))
        {
            // The equipped and unequipped branches swap which child model is shown and set
            // isLowTool. isLowTool picks the higher costs in the punish methods.
            this.transform.GetChild(0).Find("Knife").gameObject.active = false;
            this.transform.GetChild(0).Find("LowKnife").gameObject.active = true;
            this.isLowTool = false;
        }
        else
        {
            this.transform.GetChild(0).Find("Knife").gameObject.active = true;
            this.transform.GetChild(0).Find("LowKnife").gameObject.active = false;
            this.isLowTool = true;
        }


        //创建一片提示区域，要刀划到这里
        if (tarArea == null)
        {
            // tarArea is static, so every instance shares one target area. It is created once,
            // shown here and hidden again in OnDisable.
            tarArea = SelectTool.Instance.DrawKnifeTarArea();
        }
        if (tarArea != null)
        {
            tarArea.active = true;
        }




        //初始化wound prefab
        wound = Resources.Load("Assistant/Wound") as GameObject;
        surturePromtMat = Resources.Load("SurturePrompt") as Material;
        // Until a touch begins this points at the prefab's filter; the Began branch replaces it
        // with the instance's filter.
        woundMeshFilter = wound.GetComponent<MeshFilter>();

        //初始化所有伤口的容器
        cureWoundContainer = SelectTool.Instance.cureWoundContainer;
        camMovScript = SelectTool.Instance.camMovScript;
        knifeWoundContainer = SelectTool.Instance.knifeWoundContainer;

        woundLen = 0;
        // The lists are recreated here because OnDisable sets them to null.
        woundNor = new List<Vector3>();
        woundPos = new List<Vector3>();
        leftWoundPos = new List<Vector3>();
        rightWoundPos = new List<Vector3>();
        cnt = 0;
        // Example: a 640×600 screen (384000 pixels) gives 4 pixels per step, and a 1280×1200
        // screen gives 16.
        rayStep = 4 * ((float)Screen.height * Screen.width / 384000.0f);

        maxWoundLen = 0.0f;


        //异物数量初始化
        foreignBodyNumSingleWound = 0;
        foreignBodyGo = Resources.Load("ForeignBody/ring") as GameObject;


        //播放声音
        if (DataManager.Instance.curLevelIndex < 0)
        {
            // A negative level index marks the tutorial. The looping swipe hint runs from 40
            // pixels above the tutorial screen point to 40 pixels below it.
            int deltaY = 40;
            Vector3 tempUp = SelectTool.Instance.TutorialScreenPos + Vector3.up * deltaY;
            Vector3 tempDown = tempUp - Vector3.up * deltaY * 2;
            UITutorial.Instance.SetMovStraightGesture(tempUp, tempDown, UITweener.Style.Loop);
        }

        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Knife);
    }



    //改变伤口形状并渲染，算法：增量技术
    public override void ToolFunction()
    {
        //声音判断
        if (Input.touchCount == 1)
        {
            // Only an exact single touch drives the knife. Two or more fingers take the else
            // branch, which hides the knife and stops sound and bleeding.
            isTouching = true;
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                woundScreenStartPos = Input.GetTouch(0).position;
                woundScreenEndPos = woundScreenStartPos;

                // Each new touch makes its own wound object under knifeWoundContainer. That
                // container's child count is later used as the number of cuts in RightOptPunish.
                curWound = Instantiate(wound) as GameObject;
                curWound.transform.parent = knifeWoundContainer.transform;
                woundMeshFilter = curWound.GetComponent<MeshFilter>();
                woundMgrScript = curWound.GetComponent<KnifeWoundMgr>();
                woundMgrScript.enabled = true;
                woundMgrScript.cureWoundContainer = cureWoundContainer;
                // Clearing the lock and max length means the new cut picks its own direction from
                // the first few frames of this drag.
                lockWoundDir = false;
                maxWoundLen = 0;

                //异物数量初始化
                foreignBodyNumSingleWound = 0;

                // Sampled once at touch start, so the scoring decision for this cut does not
                // change during the drag.
                canLoseBlood = UIPlaying.Instance.CanToolUsed;
            }
            else
            {
                // Only the end point moves. DrawWoundMesh rebuilds the whole cut from the fixed
                // start on every frame.
                woundScreenEndPos = Input.GetTouch(0).position;
            }


            //获得屏幕触碰的点，检查是否点到了身体皮肤上
            ray = Camera.mainCamera.ScreenPointToRay(woundScreenEndPos);
            // On release, the wound is finished only if its mesh has more than 12 vertices, that
            // is, at least five samples; shorter cuts skip the target area, the prompt and
            // analytics.
            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                if (curWound != null && woundMgrScript != null && woundMeshFilter.mesh.vertices.Length > 12)
                {
                    //生成区域
                    woundMgrScript.GenerateTargetArea();
                    woundMgrScript.knifeBleeding = knifeBleeding;
                    GenerateSurturePromptArea(woundMeshFilter);

                    //教程刀是否划够了
                    KnifeTutorialFinish();

                    //flurry:第一刀时间统计
                    if (DataManager.Instance.knifeTimesValid && DataManager.Instance.curLevelIndex >= 0 && DataManager.Instance.curLevelIndex < 3)
                    {
                        // Counts finished cuts in levels 0 to 2. Level 1 reports once the count
                        // passes 2, other levels once it passes 1, and clearing knifeTimesValid
                        // makes the report fire only once.
                        DataManager.Instance.knifeTimes++;
                        if (DataManager.Instance.curLevelIndex == 1 && DataManager.Instance.knifeTimes > 2)
                        {
                            DataManager.Instance.knifeTimesValid = false;
                            Platform.Flurry_SpecialKnife(DataManager.Instance.curLevelIndex);
                        }
                        else if (DataManager.Instance.curLevelIndex != 1 && DataManager.Instance.knifeTimes > 1)
                        {
                            DataManager.Instance.knifeTimesValid = false;
                            Platform.Flurry_SpecialKnife(DataManager.Instance.curLevelIndex);
                        }
                    }
                }
                // Moving the knife to (100,100,100) is how this class hides it; the same value is
                // used on a miss and on no touch.
                this.transform.position = Vector3.one * 100;
                AudioManager.Instance.StopSound(AudioManager.AudioType.S_Open);

                // The scoring checks run only when the cut started while UIPlaying allowed tool
                // use.
                if (canLoseBlood)
                {
                    CheckOperate();
                }

                // Runs before woundMeshFilter is set to null, because it reads the finished mesh's
                // vertex count.
                CheckTutorialOperate();

                canLoseBlood = false;
                foreignBodyNumSingleWound = 0;
                isTouching = false;

                // With the manager set to null, the check before the rebuild returns early on
                // every frame until the next touch begins. curWound stays set.
                woundMgrScript = null;
                woundMeshFilter = null;
            }


            //判断手指下是否有物体
            if (Physics.Raycast(ray, out hit, 100, (1 << 12) | (1 << 17) | (1 << 21) | (1 << 29)))
            {
                //位置移动
                if (!lockWoundDir)
                {
                    this.transform.position = hit.point;
                    this.transform.up = -hit.normal;
                }
                //声音
                if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Open);
                }
                //开启大量血
                bleedingParticle.transform.particleSystem.enableEmission = true;
            }
            else
            {
                AudioManager.Instance.StopSound(AudioManager.AudioType.S_Open);
                this.transform.position = Vector3.one * 100;

                bleedingParticle.transform.particleSystem.enableEmission = false;
            }

            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                AudioManager.Instance.StopSound(AudioManager.AudioType.S_Open);
            }
        }
        else
        {
            // Reached with zero or several touches. isTouching is cleared so the rebuild below is
            // skipped.
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Open);
            this.transform.position = Vector3.one * 100;

            isTouching = false;
            bleedingParticle.transform.particleSystem.enableEmission = false;
        }



        // Nothing is rebuilt unless a single touch is active and a wound manager exists from a
        // touch that began.
        if (!isTouching || woundMgrScript == null)
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Open);
            return;
        }

        //生成伤口
        Mesh oldMesh = woundMeshFilter.mesh;
        // Each frame replaces the mesh. The old one is destroyed so meshes do not pile up, except
        // when DrawWoundMesh hands back the current mesh unchanged.
        woundMeshFilter.mesh = DrawWoundMesh(woundScreenStartPos, woundScreenEndPos);
        if (woundMeshFilter.mesh != oldMesh)
        {
            Destroy(oldMesh);
        }
    }


    //刀划完伤口后，教程
    void KnifeTutorialFinish()
    {
        //当前是否是教程
        if (DataManager.Instance.curLevelIndex >= 0)
        {
            return;
        }

        //离安全区近不近
        if (Vector3.Distance(curWound.transform.position, SelectTool.Instance.tutorialPos) > 1.0f)
        {
            return;
        }

        //判断是否够长
        if (woundMeshFilter.mesh.vertices.Length < MaxTutorialVerticesLength)
        {
            return;
        }

        // Reached only in the tutorial, when the wound centre is within 1 unit of tutorialPos and
        // the mesh has at least 240 vertices. This method runs on release and also from
        // DrawWoundMesh, so the tutorial step can complete mid-drag.
        UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.OpenCut);
        UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectRetractor;

        // The scoring check runs here directly, then the cancel-button handler is called.
        CheckOperate();
        UIPlaying.Instance.OnToolCancelBtnClick(null);
    }


    //划刀后创建的缝合提示区域
    void GenerateSurturePromptArea(MeshFilter woundMesh)
    {
        // Builds one small quad for every 30 wound samples and attaches it, hidden, under the
        // suture-prompt container, matching the wound's position and rotation.
        GameObject p = new GameObject("SurturePrompt");
        p.transform.parent = SelectTool.Instance.surturePromptContainer.transform;
        p.transform.position = woundMesh.transform.position;
        p.transform.rotation = woundMesh.transform.rotation;
        p.layer = 9;
        MeshFilter mf = p.AddComponent<MeshFilter>();
        p.AddComponent<MeshRenderer>();
        mf.renderer.material = surturePromtMat;

        const int threshold = 30;
        // Example: a 270-vertex wound has 90 samples, giving 3 quads, 12 vertices and 18 triangle
        // indices. Under 30 samples the mesh is empty.
        int len = woundMesh.mesh.vertices.Length / 3 / threshold;
        len *= 4;
        Vector3[] pos = new Vector3[len];
        Vector3[] nor = new Vector3[len];
        Vector2[] uvs = new Vector2[len];
        int[] tris = new int[len / 4 * 6];

        float height = 0.025f;

        // Vertex 0 and vertex Length-3 are the first and last centre points, so the quads are
        // raised along the cut line.
        Vector3 cutDir = (woundMesh.mesh.vertices[woundMesh.mesh.vertices.Length - 3] - woundMesh.mesh.vertices[0]).normalized;
        int curPrcessing = len / 4;
        for (int j = 0; j < curPrcessing; j++)
        {
            // Each quad sits at the middle sample of its block of 30; for j=0 that is sample 15,
            // vertex 45.
            int curIndex = (j * threshold + threshold / 2) * 3;
            int posOffset = j * 4;
            Vector3 tempWidth = (woundMesh.mesh.vertices[curIndex + 1] - woundMesh.mesh.vertices[curIndex]);
            // The left corner is pushed past the left edge by the centre-to-left offset, and the
            // right corner is pushed past the right edge by the same offset. Each corner is then
            // copied 0.025 units along the cut.
            pos[posOffset] = woundMesh.mesh.vertices[curIndex + 1] + tempWidth;
            pos[posOffset + 1] = woundMesh.mesh.vertices[curIndex + 2] - tempWidth;

            pos[posOffset + 2] = pos[posOffset] + cutDir * height;
            pos[posOffset + 3] = pos[posOffset + 1] + cutDir * height;

            nor[posOffset] = woundMesh.mesh.normals[curIndex + 1];
            nor[posOffset + 1] = woundMesh.mesh.normals[curIndex + 2];
            nor[posOffset + 2] = nor[posOffset];
            nor[posOffset + 3] = nor[posOffset + 1];

            uvs[posOffset] = new Vector2(1, 1);
            uvs[posOffset + 1] = new Vector2(0, 1);
            uvs[posOffset + 2] = new Vector2(1, 0);
            uvs[posOffset + 3] = new Vector2(0, 0);
        }

        // Two triangles per quad, (0,2,1) and (1,2,3), relative to the quad's first vertex.
        for (int index = 0; index < tris.Length; index += 6)
        {
            int startIndexInTriangles = index / 6 * 4;
            tris[index] = startIndexInTriangles;
            tris[index + 1] = startIndexInTriangles + 2;
            tris[index + 2] = startIndexInTriangles + 1;
            tris[index + 3] = startIndexInTriangles + 1;
            tris[index + 4] = startIndexInTriangles + 2;
            tris[index + 5] = startIndexInTriangles + 3;
        }

        mf.mesh.vertices = pos;
        mf.mesh.normals = nor;
        mf.mesh.uv = uvs;
        mf.mesh.triangles = tris;
        // The prompt starts inactive.
        p.active = false;
    }




    //首先根据屏幕的起始两个点生成刀的伤口的轨迹
    //然后在轨迹的渲染过程中，对每个三角面片的计算
    Mesh DrawWoundMesh(Vector3 screenStart, Vector3 screenEnd)
    {
        // Rebuilds the whole wound from the two screen points in two passes. Coarse rays in screen
        // space find where the drag enters the body; fine rays from the camera toward a straight
        // world line place centre points, and edge rays place the sides. It returns an empty mesh
        // whenever too few hits are found.
        Mesh mesh = new Mesh();

        // The caller installs this empty mesh, so the wound shows no geometry while the camera
        // moves.
        if (OperationCamMov.Instance.isMoving)
        {
            return mesh;
        }

        //生成过程中伤口并不是在皮肤的表面，而是在皮肤上以一定距离向下的一个点
        int mask = (1 << 12)
            | (1 << 16)
            | (1 << 20)
            | (1 << 29);

        // Hits on layers 12, 17 and 29 count as surface. Layers 16 and 20 are in the mask only so
        // they can stop the coarse march after the cut has entered the surface. Layer 17 is added
        // only for the foreign-body disease types.
        if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ForeignBody 
            || DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.Dachang_ForeignBody)
        {
            mask |= 1 << 17;
        }



        // The lists are shared fields, so they must be emptied before each rebuild.
        woundPos.Clear();
        woundNor.Clear();
        leftWoundPos.Clear();
        rightWoundPos.Clear();

        float threshold = 0.2f;

        //初始表面伤口的长度
        Vector3 dir;
        if (!lockWoundDir)
        {
            dir = (screenEnd - screenStart).normalized;
        }
        else
        {
            dir = woundDir;
        }
        // Example: start (100,100), end (180,100) gives direction (1,0) and projection 80, which
        // is 20 rays at rayStep 4. If the finger then moves back to x=150 with the direction
        // locked, the projection is 50 but 80 is kept.
        maxWoundLen = Mathf.Max(Vector3.Dot(screenEnd - screenStart, dir), maxWoundLen);
        int rayCount = (int)(maxWoundLen / rayStep);
        //进入蒙皮，说明划到了
        bool goinside = false;
        // Locking happens on the first frame with more than three coarse rays and is kept until
        // the next touch begins.
        if (rayCount > 3 && !lockWoundDir)
        {
            lockWoundDir = true;
            woundDir = dir;
        }
        // The march starts at the drag start. After the first surface hit, a miss or a hit on a
        // non-surface layer ends it, so a cut cannot jump over a gap.
        for (int i = 0; i < rayCount; i++)
        {
            ray = Camera.mainCamera.ScreenPointToRay(screenStart + i * rayStep * dir);
            if (Physics.Raycast(ray, out hit, 100, mask))
            {
                if (hit.transform.gameObject.layer == 12
                    || hit.transform.gameObject.layer == 17
                    || hit.transform.gameObject.layer == 29)
                {
                    woundPos.Add(hit.point);
                    goinside = true;
                }
                else
                {
                    if (goinside)
                    {
                        break;
                    }
                }
            }
            else
            {
                if (goinside)
                {
                    break;
                }
            }
        }
        // With fewer than three coarse hits, the wound object is moved to the origin and gets an
        // empty mesh.
        if (woundPos.Count < 3)
        {
            this.woundMeshFilter.transform.position = Vector3.zero;
            return mesh;
        }

        // The direction and length come only from the first and last coarse hits; points in
        // between are discarded by the Clear below.
        Vector3 cutDir = (woundPos[woundPos.Count - 1] - woundPos[0]).normalized;
        woundLen = Vector3.Distance(woundPos[0], woundPos[woundPos.Count - 1]);



        //生成精确的伤口
        //伤口的宽度
        //计算伤口两边的wound宽度,防止划到皮肤边缘的特殊处理
        float tempThre = 0.2f;
        if (OperationCamMov.Instance.isIn)
        {
            tempThre = 0.4f;
        }
        // Half-width is 10% of the cut length, capped at 0.2, or 0.4 when isIn is true. Example:
        // length 1.5 gives 0.15; length 3 gives 0.2, or 0.3 when isIn is true.
        threshold = Mathf.Min(tempThre, 0.1f * woundLen);

        Vector3 endWoundPos = woundPos[0];
        float rayPerThreshold = 0.015f;
        woundPos.Clear();
        // Example: a 1.5-unit cut gives 100 fine rays spaced 0.015 apart. A ray that misses is
        // simply skipped.
        rayCount = (int)(woundLen / rayPerThreshold);

        //渲染实际的伤口
        for (int i = 0; i < rayCount; i++)
        {
            // Rays are aimed from the camera at points on the straight world line, so each hit
            // lands on the surface seen behind that point.
            ray.origin = Camera.mainCamera.transform.position;
            ray.direction = endWoundPos + cutDir * rayPerThreshold * i - ray.origin;
            if(Physics.Raycast(ray, out hit, 100, mask))
            {
                if (hit.transform.gameObject.layer == 12
                    || hit.transform.gameObject.layer == 17
                    || hit.transform.gameObject.layer == 29)
                {
                    woundPos.Add(hit.point);
                    woundNor.Add(hit.normal);
                }
            }
        }


        Vector3 normal = Vector3.zero;
        for (int i = 0; i < woundPos.Count; i++)
        {
            // Running mean: after i=1 the normal is (n0+n1)/2, the average of all normals so far.
            // It is not renormalised, so the cross product below gets shorter wherever the normals
            // differ.
            normal = normal * i + woundNor[i];
            normal /= (i + 1);//取平均，防止大幅度抖动
            woundNor[i] = normal;

            // widthHalf lies across the cut on the surface. Its length also depends on the angle
            // between the normal and cutDir.
            Vector3 widthHalf = Vector3.Cross(normal, cutDir);
            Vector3 tempStartPos = woundPos[i] - widthHalf * threshold;
            Vector3 tempEndPos = woundPos[i] + widthHalf * threshold;

            ray.origin = Camera.mainCamera.transform.position;
            ray.direction = tempStartPos - ray.origin;
            if (Physics.Raycast(ray, out hit, 100, mask))
            {
                if (hit.transform.gameObject.layer == 12
                    || hit.transform.gameObject.layer == 17
                    || hit.transform.gameObject.layer == 29)
                {
                    leftWoundPos.Add(hit.point);
                }
            }
            else
            {
                // The first edge ray that hits nothing ends the edge pass, so a cut running off
                // the body keeps only the part before that point.
                break;
            }

            ray.origin = Camera.mainCamera.transform.position;
            ray.direction = tempEndPos - ray.origin;
            if (Physics.Raycast(ray, out hit, 100, mask))
            {
                if (hit.transform.gameObject.layer == 12
                    || hit.transform.gameObject.layer == 17
                    || hit.transform.gameObject.layer == 29)
                {
                    rightWoundPos.Add(hit.point);
                }
            }
            else
            {
                break;
            }
        }

        // Only as many samples as the shorter edge list are meshed; fewer than three gives an
        // empty mesh and resets the position, as in the coarse pass.
        int usingLen = Mathf.Min(rightWoundPos.Count, leftWoundPos.Count);
        if (usingLen < 3)
        {
            this.woundMeshFilter.transform.position = Vector3.zero;
            return mesh;
        }



        //算法核心
        //从中心到左边和右边生成两条线，得到4面三角
        Vector3[] pos = new Vector3[usingLen * 3];
        // Three vertices per sample, in the order centre, left, right. Each gap between
        // neighbouring samples gets four triangles, which is 12 indices.
        Vector3[] nor = new Vector3[usingLen * 3];
        Vector2[] uvs = new Vector2[usingLen * 3];
        int[] tris = new int[(usingLen - 1) * 4 * 3];

        //所有点的中心重设到meshfilter的位置
        Vector3 center = (woundPos[0] + woundPos[woundPos.Count - 1]) / 2.0f;
        // Vertices are stored relative to the midpoint of the first and last centre points, and
        // the wound object is moved there.
        woundMeshFilter.transform.position = center;

        for (int i = 0; i < usingLen * 3; i += 3)
        {
            pos[i] = (woundPos[i / 3] - center);
            pos[i + 1] = (leftWoundPos[i / 3] - center);
            pos[i + 2] = (rightWoundPos[i / 3] - center);

            nor[i] = woundNor[i / 3];
            nor[i + 1] = nor[i];
            nor[i + 2] = nor[i];

            // V runs from 1 at the first sample to 0 at the last; the guard above keeps usingLen
            // at 3 or more, so the division never hits zero. U is 0.5 at the centre, with the
            // edges at -0.8 and 1.8.
            float curprogress = 1 - (float)(i / 3) / (usingLen - 1);
            uvs[i] = new Vector2(0.5f, curprogress);
            uvs[i + 1] = new Vector2(-0.8f, curprogress);
            uvs[i + 2] = new Vector2(1.8f, curprogress);
        }

        // For gap k the base is 3k: centre b, left b+1, right b+2, and b+3..b+5 for the next
        // sample. The triangles are (b,b+4,b+3) and (b,b+1,b+4) on the left, then (b,b+5,b+2) and
        // (b,b+3,b+5) on the right.
        for (int index = 0; index < (usingLen - 1) * 12; index += 12)
        {
            tris[index] = index / 4;
            tris[index + 1] = tris[index] + 4;
            tris[index + 2] = tris[index] + 3;

            tris[index + 3] = tris[index];
            tris[index + 4] = tris[index] + 1;
            tris[index + 5] = tris[index] + 4;

            tris[index + 6] = tris[index];
            tris[index + 7] = tris[index] + 5;
            tris[index + 8] = tris[index] + 2;

            tris[index + 9] = tris[index];
            tris[index + 10] = tris[index] + 3;
            tris[index + 11] = tris[index] + 5;
        }

        mesh.vertices = pos;
        mesh.normals = nor;
        mesh.uv = uvs;
        mesh.triangles = tris;

        if (lockWoundDir)
        {
            // pos[Length-6] is the centre of the second-to-last sample. Adding the wound position,
            // which was just set to the mesh centre, puts the knife near the cut's tip, facing
            // back along the cut.
            transform.position = pos[pos.Length - 6] + curWound.transform.position;
            transform.right = -cutDir;
        }

        // A rebuild with under 80% of the current vertex count is discarded and the current mesh
        // returned, so one frame of missed rays cannot shrink the wound. Example: with 300 current
        // vertices, a new mesh of 231 is dropped, since 231 < 240.
        if (woundMeshFilter.mesh != null && mesh.vertices.Length < (int)(woundMeshFilter.mesh.vertices.Length * 0.8f))
        {
            Destroy(mesh);
            mesh = null;
            return woundMeshFilter.mesh;
        }

        // In the Dachang type, bodies appear only when the wound centre is within 1 unit of
        // foreignBodyPos. In the other foreign-body type they appear on any wound. The call runs
        // on every rebuild and relies on its own counters to limit placement.
        if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.Dachang_ForeignBody)
        {
            if (Vector3.Distance(SelectTool.Instance.foreignBodyPos, curWound.transform.position) < 1.0f)
            {
                GenerateForeignBody(mesh);
            }
        }

        if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ForeignBody)
        {
            GenerateForeignBody(mesh);
        }

        // Lets the tutorial finish as soon as the cut passes 240 vertices, without waiting for
        // release.
        if (pos.Length > MaxTutorialVerticesLength)
        {
            KnifeTutorialFinish();
        }
        return mesh;
    }


    #region 游戏扣血与收益

    /// <summary>
    /// Counts as right when a ray from the camera toward the wound centre hits layer 12 or 17
    /// within 100 units, and the current mesh has more than 12 vertices.
    /// </summary>
    protected override bool IsRightOperate()
    {
        if (curWound == null)
        {
            return false;
        }

        ray.origin = Camera.mainCamera.transform.position;
        ray.direction = curWound.transform.position - ray.origin;

        int mask = (1 << 12)
            | (1 << 17);

        return Physics.Raycast(ray, 100, mask) && woundMeshFilter != null && woundMeshFilter.mesh.vertices.Length > 12;

    }

    protected override bool IsBadOperate()
    {
        // Reads the first touch, so a touch must be active when this is called.
        ray = Camera.mainCamera.ScreenPointToRay(Input.touches[0].position);

        return Physics.Raycast(ray, 100, 1 << 21);
    }

    //提示玩家操作顺序
    void CheckTutorialOperate()
    {
        //---教程疏忽提示部分---
        //需要提示
        bool needTip = false;

        // Runs only when UIPlaying asks for advice, and only counts finished wounds with more than
        // 12 vertices.
        if (!UIPlaying.Instance.needAdvice)
        {
            return;
        }

        // Tips are considered only in levels 0 to 2. Outside isIn, a tip is needed after more than
        // one cut or when the wound is more than 0.8 from tarArea. With isIn and a stomach target
        // present, the limits are more than two cuts or a distance over 1.5.
        if (DataManager.Instance.curLevelIndex >= 0 && DataManager.Instance.curLevelIndex < 3 && tarArea != null && curWound != null && woundMeshFilter != null && woundMeshFilter.mesh.vertices.Length > 12)
        {
            if (!OperationCamMov.Instance.isIn)
            {
                if (DataManager.Instance.knifeTimes > 1 || Vector3.Distance(tarArea.transform.position, curWound.transform.position) > 0.8f)
                {
                    needTip = true;
                }
            }
            else
            {
                if (UIPlaying.Instance.stomachTarArea != null)
                {
                    if (DataManager.Instance.knifeTimes > 2 || Vector3.Distance(curWound.transform.position, UIPlaying.Instance.stomachTarArea.transform.position) > 1.5f)
                    {
                        needTip = true;
                    }
                }
            }
        }

        //---收益扣血部分---
        if (woundMeshFilter != null && woundMeshFilter.mesh.vertices.Length > 12 && UIPlaying.Instance.needAdvice)
        {
            // A tip opens the confirm panel; otherwise the advice step moves on.
            if (needTip)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.SBConfirm);
            }
            else
            {
                UIPlaying.Instance.adviceIndex++;
            }
        }
    }


    /// <summary>
    /// Does nothing unless isIn is true. Health loss is 300, or 500 with the low tool, scaled by a
    /// factor that starts at 1.
    /// </summary>
    protected override void WrongOptPunish()
    {
        if (!OperationCamMov.Instance.isIn)
        {
            return;
        }

        // Each loop stops at its first match, so each reduction applies at most once. Being near
        // both an anesthesia point and a disinfection point gives 0.25, which is a loss of 75, or
        // 125 with the low tool.
        float over2correctTimes = 1;
        for (int i = 0; i < SelectTool.Instance.anesthesiaPosList.Count; i++)
        {
            if (Vector3.Distance(curWound.transform.position, SelectTool.Instance.anesthesiaPosList[i]) < 1.0f)
            {
                over2correctTimes -= 0.5f;
                break;
            }
        }
        for (int i = 0; i < SelectTool.Instance.disinfectionPosList.Count; i++)
        {
            if (Vector3.Distance(curWound.transform.position, SelectTool.Instance.disinfectionPosList[i]) < 1.0f)
            {
                over2correctTimes -= 0.25f;
                break;
            }
        }


        //本次伤口永久流血数量
        int bleedingNum = 20;
        if (isLowTool)
        {
            bleedingNum = 25;
        }
        if (woundMgrScript != null)
        {
            woundMgrScript.loseVal = bleedingNum;
        }
        GenerateWrongBlood(bleedingNum, woundScreenStartPos, woundScreenEndPos, true);
        // Health loss here is not multiplied by the number of cuts, unlike the outside branch of
        // RightOptPunish.
        UIPlaying.Instance.CurHalth -= (isLowTool ? 500 : 300) * over2correctTimes;
        UIPlaying.Instance.LoseHealthVal += bleedingNum;

        knifeBleeding = bleedingNum;

        // The amounts and the wound are stored so an undo can give them back.
        DataManager.Instance.undoBleeding = bleedingNum;
        DataManager.Instance.undoHealth = (int)((isLowTool ? 500 : 300) * over2correctTimes);
        DataManager.Instance.undoWound = curWound;
    }

    /// <summary>
    /// Outside isIn, the cost is scaled by how close the wound is to disinfection and anesthesia
    /// points and by how many wounds exist. With isIn true, a flat cost is used.
    /// </summary>
    protected override void RightOptPunish()
    {
        if (curWound == null)
        {
            return;
        }

        float over2correctTimes = 1;
        //判断是否消毒正确
        //判断保局部麻是否正确
        float correctDis = 1;
        bool isAnesCorrect = false, isDisinCorrect = false;
        // Each correct step lowers the factor more when its tool is equipped: disinfection by 0.25
        // with tweezers or 0.20 without, anesthesia by 0.5 with NeedleA or 0.4 without.
        if (!OperationCamMov.Instance.isIn)
        {
            for (int i = 0; i < SelectTool.Instance.disinfectionPosList.Count; i++)
            {
                if (Vector3.Distance(curWound.transform.position, SelectTool.Instance.disinfectionPosList[i]) < correctDis)
                {
                    if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Tweezers))
                    {
                        over2correctTimes -= 0.25f;
                    }
                    else
                    {
                        over2correctTimes -= 0.20f;
                    }
                    isDisinCorrect = true;
                    break;
                }
            }
            for (int i = 0; i < SelectTool.Instance.anesthesiaPosList.Count; i++)
            {
                if (Vector3.Distance(curWound.transform.position, SelectTool.Instance.anesthesiaPosList[i]) < correctDis)
                {
                    if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.NeedleA))
                    {
                        over2correctTimes -= 0.5f;
                    }
                    else
                    {
                        over2correctTimes -= 0.40f;
                    }
                    isAnesCorrect = true;
                    break;
                }
            }
        }

        //根据正确情况计算扣血
        //刀合是否也是对的
        int bleedingNum = 15;
        // The base loss drops from 300 to 100, or from 500 to 200 with the low tool, only when
        // both steps were correct.
        int healthLose = isDisinCorrect && isAnesCorrect ? 100 : 300;
        if (isLowTool)
        {
            bleedingNum = 20;
            healthLose = isDisinCorrect && isAnesCorrect ? 200 : 500;
        }
        //利用脚本计算实际伤口刀割部分分流血
        if (woundMgrScript != null)
        {
            woundMgrScript.loseVal = bleedingNum;
        }
        GenerateWrongBlood(bleedingNum, woundScreenStartPos, woundScreenEndPos, false);
        if (!OperationCamMov.Instance.isIn)
        {
            // Multiplied by the number of wounds in the container, the current one included.
            // Example: both steps correct, both tools equipped, normal knife, 2 wounds gives
            // factor 0.25, so the loss is 100 × 2 × 0.25 = 50.
            UIPlaying.Instance.CurHalth -= healthLose * knifeWoundContainer.transform.childCount * over2correctTimes;
            DataManager.Instance.undoHealth = (int)(healthLose * knifeWoundContainer.transform.childCount * over2correctTimes);
            UIPlaying.Instance.LoseHealthVal += bleedingNum * knifeWoundContainer.transform.childCount;
            knifeBleeding = bleedingNum * knifeWoundContainer.transform.childCount;
        }
        else
        {
            // With isIn true, the loss is a flat 100, or 200 with the low tool, whatever the
            // position or wound count.
            UIPlaying.Instance.CurHalth -= isLowTool ? 200 : 100;
            DataManager.Instance.undoHealth = isLowTool ? 200 : 100;
            UIPlaying.Instance.LoseHealthVal += bleedingNum;
            knifeBleeding = bleedingNum;
        }
        DataManager.Instance.undoBleeding = bleedingNum;
        DataManager.Instance.undoWound = curWound;
    }

    #endregion


    //生成异物
    void GenerateForeignBody(Mesh mesh)
    {
        // Adds at most one body per call, so one per rebuild frame. Bodies go at the first, second
        // and third slots in turn, and a fourth never comes because no branch matches a count of
        // 3. The global cap in DiseaseMgr is checked first.
        if (!OperationCamMov.Instance.isIn)
        {
            return;
        }

        if (DiseaseMgr.Instance.foreignBodyAppear >= DiseaseMgr.Instance.foreignBodyNum)
        {
            return;
        }

        if (woundMgrScript == null)
        {
            return;
        }

        // Vertices 0 and Length-3 are the first and last centre points; only cuts longer than 0.75
        // get bodies.
        float longthOfWound = Vector3.Distance(mesh.vertices[0], mesh.vertices[mesh.vertices.Length - 3]);

        // Indices are multiples of 3, so each lands on a centre vertex. Example: with 300 vertices
        // (100 samples), the first body goes at sample 33, the second at 49 and the third at 83.
        if (longthOfWound > 0.75f && foreignBodyNumSingleWound == 2)
        {
            int pointPos = mesh.vertices.Length / 9 * 2 + mesh.vertices.Length / 3;
            pointPos /= 2;
            pointPos *= 3;
            Vector3 p = mesh.vertices[pointPos] + curWound.transform.position;
            GenerateForeignBody(p);
        }
        else if (longthOfWound > 0.75f && foreignBodyNumSingleWound == 1)
        {
            int pointPos = mesh.vertices.Length / 9 * 2 + mesh.vertices.Length / 9;
            pointPos /= 2;
            pointPos *= 3;
            Vector3 p = mesh.vertices[pointPos] + curWound.transform.position;
            GenerateForeignBody(p);
        }
        else if (longthOfWound > 0.75f && foreignBodyNumSingleWound == 0)
        {
            int pointPos = mesh.vertices.Length / 9 * 3;
            Vector3 p = mesh.vertices[pointPos] + curWound.transform.position;
            GenerateForeignBody(p);
        }
    }

    /// <summary>
    /// The body is parented under the wound manager's object and counted on the wound, on this cut
    /// and in the global total.
    /// </summary>
    void GenerateForeignBody(Vector3 pos)
    {
        GameObject go = (GameObject)Instantiate(foreignBodyGo);
        go.transform.position = pos;
        // The integer overload of Random.Range excludes the maximum, so yaw is a whole number from
        // 0 to 179 degrees.
        go.transform.localEulerAngles = Vector3.up * Random.Range(0, 180);
        go.transform.parent = woundMgrScript.transform;

        foreignBodyNumSingleWound++;
        woundMgrScript.forignBodyNum++;
        DiseaseMgr.Instance.foreignBodyAppear++;
    }


    //只在镜头拉远状态下显示
    void GenerateWrongBlood(float num, Vector3 screenStart, Vector3 screenEnd, bool isBadOpt)
    {
        // Does nothing unless isIn is true. The blood object carries the bleeding number in its
        // MarkNum, whether that component came from the prefab or was added here.
        if (!OperationCamMov.Instance.isIn)
        {
            return;
        }

        GameObject go = Instantiate(SelectTool.Instance.wrongOptBloodPrb) as GameObject;
        // Emission is switched off on low-performance devices, but the object and its MarkNum are
        // still created.
        go.transform.particleSystem.enableEmission = !DataManager.Instance.IsLowPerformance;
        go.transform.parent = SelectTool.Instance.wrongOptBloodContainer.transform;
        MarkNum mn = go.GetComponent<MarkNum>();
        if (mn != null)
        {
            mn.num = num;
            mn.isHammer = false;
        }
        else
        {
            mn = go.AddComponent<MarkNum>();
            mn.num = num;
            mn.isHammer = false;
        }

        //在皮肤上生成血液
        if (!isBadOpt)
        {
            //扣血严重的操作需要在伤口上流血
            if (woundMeshFilter != null && woundMeshFilter.mesh.vertices.Length > 12)
            {
                // Index V/6*3 is the centre vertex of the middle sample; with 300 vertices that is
                // vertex 150, sample 50 of 100.
                go.transform.position = woundMeshFilter.mesh.vertices[woundMeshFilter.mesh.vertices.Length / 6 * 3] + woundMeshFilter.transform.position;
                go.transform.forward = woundMeshFilter.mesh.normals[woundMeshFilter.mesh.vertices.Length / 6 * 3];
            }
            else
            {
                // Without a usable mesh, a single ray at the drag start is used, and only a layer
                // 17 hit moves the blood; otherwise it keeps the position it was instantiated
                // with.
                ray = Camera.mainCamera.ScreenPointToRay(screenStart);
                if (Physics.Raycast(ray, out hit, 100, (1 << 17) | (1 << 20) | (1 << 21)))
                {
                    if (hit.transform.gameObject.layer == 17)
                    {
                        go.transform.position = hit.point;
                        go.transform.forward = hit.normal;
                    }
                }
            }
        }
        else
        {
            //轻微的错误，在划线上选取一个命中点
            int dis = 5;
            Vector3 dir = (screenEnd - screenStart).normalized;
            // Steps 5 pixels at a time along the drag and stops at the first hit on layer 21 or
            // 17. Integer division means a 23-pixel drag gives 4 rays, at 5, 10, 15 and 20 pixels.
            // A zero-length drag gives a zero direction, so its single ray falls on the start
            // point.
            int rayNum = Mathf.Max(1, (int)Vector3.Distance(screenEnd, screenStart) / dis);
            for (int i = 0; i < rayNum; i++)
            {
                ray = Camera.mainCamera.ScreenPointToRay(screenStart + dir * dis * (i + 1));
                if (Physics.Raycast(ray, out hit, 100, (1 << 17) | (1 << 20) | (1 << 21)))
                {
                    if (hit.transform.gameObject.layer == 21 || hit.transform.gameObject.layer == 17)
                    {
                        go.transform.position = hit.point;
                        go.transform.forward = hit.normal;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops the sample lists, which ToolBegin recreates, and hides the shared target area.
    /// </summary>
    void OnDisable()
    {
        AudioManager.Instance.StopSound(AudioManager.AudioType.S_Open);

        woundPos = null;
        woundNor = null;
        leftWoundPos = null;
        rightWoundPos = null;

        if (tarArea != null)
        {
            tarArea.active = false;
        }
    }
}
