/*
 * Manages one cut wound mesh during an operation. It places pairs of collider tiles along the
 * wound's two edges, turns swipes between opposite tiles into suture progress by pulling the
 * mesh's edge UVs together, and draws a stitch strip on the surface for each swipe.
 * GenerateTargetArea fills hitAreaList. OnSurture maps the two touched tiles to a position along
 * the wound, calls SutureWound to update the UVs and surturePercent, then calls DrawSurturedLine
 * to build the strip and show that percent. When progress passes 0.9, or only two tiles exist,
 * OnWoundIsSurtured moves the wound under cureWoundContainer and applies the health change. Start
 * or ManualStart must run first, because they create the lists and cache meshFilter.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnifeWoundMgr : MonoBehaviour
{

    /// <summary>
    /// Set once by OnWoundIsSurtured and checked there, so completion side effects run at most
    /// once.
    /// </summary>
    public bool isSutured;
    /// <summary>
    /// When true, SutureWound uses narrower edge bounds (0.3 and 0.7 instead of 0.15 and 0.85).
    /// </summary>
    public bool isRetracted;
    public bool changed;
    /// <summary>
    /// Parent the wound moves under once sutured; ManualStart takes it from SelectTool, and
    /// OnWoundIsSurtured needs it non-null.
    /// </summary>
    public GameObject cureWoundContainer;

    public int sutureInt;

    public Material cureWoundMat;

    private MeshFilter meshFilter;

    public Material sutureLineMat;
    private float startTime;
    /// <summary>
    /// Half-width, in wound vertex rows, of the band SutureWound closes around the chosen row.
    /// </summary>
    private int sutureRange;
    /// <summary>
    /// Tiles in creation order; even indices sit on layer 23 and odd on layer 24. It is set to null
    /// after suturing, so later OnSurture calls stop at the null check.
    /// </summary>
    public List<GameObject> hitAreaList;
    /// <summary>
    /// While nonzero, swipes are ignored. GenerateTargetArea compares it with the child count, and
    /// OnDisable subtracts it from DiseaseMgr.foreignBodyAppear.
    /// </summary>
    public int forignBodyNum;
    public int knifeBleeding;
    public int retractorBleeding;
    /// <summary>
    /// OnWoundIsSurtured removes (int)(15 * 0.8) = 12 from LoseHealthVal.
    /// </summary>
    public int loseVal = 15;
    /// <summary>
    /// Set once the wound passes the vertex-count check in Update; after that the check is not
    /// repeated.
    /// </summary>
    private bool isCorrectWound;
    /// <summary>
    /// Stitch strips are instantiated as root objects, not as children of the wound, so OnDisable
    /// destroys them explicitly.
    /// </summary>
    public List<GameObject> surtureLineList;

    /// <summary>
    /// Progress from the latest SutureWound call; DrawSurturedLine shows it in the label.
    /// </summary>
    private float surturePercent;


    void Start()
    {
        // With a negative curLevelIndex no setup happens here. ManualStart does the same resets
        // unconditionally and also fetches cureWoundContainer.
        if(DataManager.Instance.curLevelIndex<0)
            return;
        forignBodyNum = 0;
        isSutured = false;
        isRetracted = false;
        sutureInt = 0;
        changed = false;
        meshFilter = transform.GetComponent<MeshFilter>();
        startTime = Time.time;
        sutureRange = 50;
        hitAreaList = new List<GameObject>();
        surtureLineList = new List<GameObject>();

        isCorrectWound = false;
    }

    public void ManualStart()
    {
        forignBodyNum = 0;
        isSutured = false;
        isRetracted = false;
        sutureInt = 0;
        changed = false;
        meshFilter = transform.GetComponent<MeshFilter>();
        startTime = Time.time;
        sutureRange = 50;
        hitAreaList = new List<GameObject>();
        surtureLineList = new List<GameObject>();

        isCorrectWound = false;

        cureWoundContainer = SelectTool.Instance.cureWoundContainer;
    }

    void Update()
    {
        if (isCorrectWound||DataManager.Instance.curLevelIndex<0)
            return;

        // Every 100th frame with no finger down, the wound is checked. The mesh is read as rows of
        // three vertices, so fewer than 9 vertices (under three rows) destroys the wound;
        // otherwise it is accepted for good.
        if (Time.frameCount % 100 == 0 && Input.touchCount == 0)
        {
            if(meshFilter.mesh.vertices.Length<9)
            {
                Destroy(gameObject);
            }
            else
            {
                isCorrectWound = true;
            }
        }
    }

    /// <summary>
    /// sGo and eGo are the tiles hit at the swipe's two ends; lineS and lineE are the world points
    /// used for the stitch strip.
    /// </summary>
    public void OnSurture(Vector3 lineS, Vector3 lineE, GameObject sGo, GameObject eGo)
    {
        //There is forign body in wound, so we can not suture it.
        if (forignBodyNum != 0)
            return;
        int startAreaIndex = 0, endAreaIndex = 0,num=0;
        
        if (hitAreaList == null || hitAreaList.Count < 2)
            return;
        // If a tile is not found, its index stays 0. The loop stops as soon as both tiles are
        // matched.
        for (int i = 0; i < hitAreaList.Count; i++)
        {
            if (hitAreaList[i] == sGo)
            {
                startAreaIndex = i;
                num++;
            }
            else if (hitAreaList[i] == eGo)
            {
                endAreaIndex = i;
                num++;
            }
            if (num == 2)
                break;
        }
        // Tiles alternate sides by index, so an odd index sum means the swipe crossed the wound;
        // swipes between two tiles on the same side are ignored.
        if ((startAreaIndex + endAreaIndex) % 2 == 0)
            return;
        // Position along the wound from the pair index. For example, with 8 tiles, indices 2 and 3
        // give (5 >> 2) = 1, then 1 / (8 >> 1) = 0.25, plus 1 / 8, so 0.375. The shifts are
        // integer steps; only the division is done in float.
        SutureWound(((startAreaIndex + endAreaIndex) >> 2) * 1f / (hitAreaList.Count >> 1) + 1f / hitAreaList.Count);
        DrawSurturedLine(lineS, lineE);
 
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_DropMeat);
        if (DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.HideGesture();
        }
    }

    private void DrawSurturedLine(Vector3 startPos,Vector3 endPos)
    {
        // Added to surtureLineList right away so that both early exits below can remove and
        // destroy it.
        GameObject goItem = (GameObject)Instantiate(Resources.Load("SurtureLine"));
        surtureLineList.Add(goItem);
        
        // Surface raycasts hit only layers 12, 17 and 29.
        int lm= 1 << 12 | 1 << 17 | 1 << 29;
        MeshFilter lineMeshFilter = goItem.GetComponent<MeshFilter>();

        List<Vector3> verteices=new List<Vector3>();
        List<Vector3> leftVerts = new List<Vector3>();
        List<Vector3> rightVerts = new List<Vector3>();
        List<Vector3> verNormals = new List<Vector3>();

        float linePointDistance = 0.05f;

        bool isHit = false;

        float lineDistance = Vector3.Distance(startPos, endPos);
        // Sample points are 0.05 apart, so a swipe 0.4 long gives 8 points. Anything under 3
        // points (shorter than 0.15) builds no strip.
        int pointNum = (int)(lineDistance / linePointDistance);
        if (pointNum < 3)
        {
            surtureLineList.Remove(goItem);
            Destroy(goItem);
            return;
        }
        Vector3 checkDir = (endPos-startPos).normalized;

        Ray ray = new Ray();
        ray.origin = Camera.mainCamera.transform.position;
        RaycastHit hit;
        // Each ray goes from the camera through a point on the straight swipe, projecting it onto
        // the surface. Misses before the first hit are skipped, and the first miss after a hit
        // ends the run, so only one contiguous stretch is kept.
        for (int i = 0; i < pointNum; i++)
        {
            ray.direction = startPos + checkDir * linePointDistance * i - ray.origin;
            if (Physics.Raycast(ray, out hit, 100f, lm))
            {
                isHit = true;
                verteices.Add(hit.point);
                verNormals.Add(hit.normal);
            }
            else
            {
                if(isHit)
                    break;
            }
        }

        // Sideways direction, horizontal and at right angles to the swipe, used to offset the two
        // edge rows.
        Vector3 perpendicular = Vector3.Cross(checkDir,Vector3.up).normalized;

        float pointOffset = 0.01f;

        // The left and right rows sit 0.01 to each side of every centre point, projected the same
        // way; each row stops at its first miss.
        for (int i = 0; i < verteices.Count; i++)
        {
            ray.direction = verteices[i] - perpendicular * pointOffset - ray.origin;
            if (Physics.Raycast(ray, out hit, 100f, lm))
            {
                leftVerts.Add(hit.point);
            }
            else
            {
                break;
            }
        }
        for (int i = 0; i < verteices.Count; i++)
        {
            ray.direction = verteices[i] + perpendicular * pointOffset - ray.origin;
            if (Physics.Raycast(ray, out hit, 100f, lm))
            {
                rightVerts.Add(hit.point);
            }
            else
            {
                break;
            }
        }
        // Trimmed to the shortest row so that every index has a centre, a left and a right vertex.
        pointNum = Mathf.Min(Mathf.Min(leftVerts.Count, rightVerts.Count), verteices.Count);
        if (pointNum < 3)
        {
            surtureLineList.Remove(goItem);
            Destroy(goItem);
            return;
        }

        Vector3 normal = Vector3.zero;

        // Three vertices per row in centre, left, right order, matching the wound mesh. Each gap
        // between rows uses 4 triangles, so 12 indices.
        Vector3[] verts = new Vector3[pointNum * 3];
        Vector3[] normalArr = new Vector3[pointNum * 3];
        Vector2[] uvs = new Vector2[pointNum * 3];
        int[] triangles = new int[(pointNum - 1) * 12];
        for (int i = 0; i < pointNum * 3; i += 3)
        {
            int index = i / 3;

            verts[i] = verteices[index];
            verts[i + 1] = leftVerts[index];
            verts[i + 2] = rightVerts[index]; 

            // Running average of surface normals; for example, row 2 gets the mean of rows 0 to 2.
            normal += verNormals[index];
            Vector3 curNormal = normal / (index + 1);
            normalArr[i] = curNormal;
            normalArr[i + 1] = curNormal;
            normalArr[i + 2] = curNormal;

            // U runs 0 at the first row, 0.1 at the second, 0.4 in between, 0.9 at the
            // second-to-last and 1 at the last; V is 0 on the left, 0.5 at the centre and 1 on the
            // right. The last-row test comes before the i == 3 test, so with 3 rows row 1 gets
            // 0.1.
            if (i == 0)
            {
                uvs[i] = new Vector2(0f, 0.5f);
                uvs[i + 1] = new Vector2(0f, 0f);
                uvs[i + 2] = new Vector2(0f, 1f);
            }
            else if (i == (pointNum - 1) * 3)
            {
                uvs[i] = new Vector2(1f, 0.5f);
                uvs[i + 1] = new Vector2(1f, 0f);
                uvs[i + 2] = new Vector2(1f, 1f);
            }
            else if (i == 3)
            {
                uvs[i] = new Vector2(0.1f, 0.5f);
                uvs[i + 1] = new Vector2(0.1f, 0f);
                uvs[i + 2] = new Vector2(0.1f, 1f);
            }
            else if (i == (pointNum - 2) * 3)
            {
                uvs[i] = new Vector2(0.9f, 0.5f);
                uvs[i + 1] = new Vector2(0.9f, 0f);
                uvs[i + 2] = new Vector2(0.9f, 1f);
            }
            else
            {
                uvs[i] = new Vector2(0.4f, 0.5f);
                uvs[i + 1] = new Vector2(0.4f, 0f);
                uvs[i + 2] = new Vector2(0.4f, 1f);
            }
        }
        // index = i / 4 = 3 * row, the row's centre vertex c. The front pair (c, c+3, c+4) and (c,
        // c+4, c+1) joins the centre and left edges; the back pair joins the centre and right
        // edges.
        for (int i = 0; i < (pointNum - 1) * 12; i += 12)
        {
            int index = i / 4;

            //Front
            triangles[i] = index;
            triangles[i + 1] = triangles[i] + 3;
            triangles[i + 2] = triangles[i] + 4;

            triangles[i + 3] = triangles[i];
            triangles[i + 4] = triangles[i] + 4;
            triangles[i + 5] = triangles[i] + 1;

            //Back
            triangles[i + 6] = triangles[i];
            triangles[i + 7] = triangles[i] + 2;
            triangles[i + 8] = triangles[i] + 5;

            triangles[i + 9] = triangles[i];
            triangles[i + 10] = triangles[i] + 5;
            triangles[i + 11] = triangles[i] + 3;

        }

        // Vertices are assigned before triangles so that the triangle indices are within the
        // vertex count.
        lineMeshFilter.mesh.vertices = verts;
        lineMeshFilter.mesh.normals = normalArr;
        lineMeshFilter.mesh.uv = uvs;
        lineMeshFilter.mesh.triangles = triangles;

        {
            // The label sits at the swipe midpoint in viewport space and shows the surturePercent
            // computed by the SutureWound call just before.
            Vector3 pos = (startPos + endPos) / 2f;
            pos = Camera.mainCamera.WorldToViewportPoint(pos);
            UIPlaying.Instance.SetCompletePercentLabel(pos, surturePercent, true);

        }
        

    }

    /// <summary>
    /// ceof is a fraction along the wound. The edge vertices' UV x is pushed to -1 (left) and 2
    /// (right) at full closure, easing back toward the y bounds away from the chosen row.
    /// </summary>
    void SutureWound(float ceof)
    {
        ceof = Mathf.Clamp01(ceof);
        ceof = Mathf.Clamp(ceof, 0.1f, 0.9f);
        Vector2[] uv = meshFilter.mesh.uv;
        // Row chosen from ceof. For example, 120 UVs make 40 rows, and ceof 0.375 picks row 15.
        int pointIndex = (int)(uv.Length / 3 * ceof);

        int num = uv.Length / 3;

        int curSurtureNum = 0;

        Vector2 boudLeft = new Vector2(-1, 0.15f);
        Vector2 boudRight = new Vector2(2, 0.85f);

        // A row counts as open while its left UV x is above this threshold: (-1 + 0.15) / 2 =
        // -0.425, or 0 when the camera is zoomed in.
        float defalutValue = (boudLeft.x + boudLeft.y) / 2;
        if(OperationCamMov.Instance.isIn)
            defalutValue = 0;
        if (isRetracted)
        {
            boudLeft.y = 0.3f;
            boudRight.y = 0.7f;
        }
        int allPointNum = uv.Length / 3;
            
        //Left edge to right edge
        bool isLeft = pointIndex < allPointNum / 3;
        bool isRight = pointIndex > allPointNum - allPointNum / 3;
        for (int i = 0; i < uv.Length; i += 3)
        {
            int k = i / 3;
            int d = Mathf.Abs(k - pointIndex);

            if (isLeft && k < allPointNum / 4)
            {
                uv[i + 1].x = boudLeft.x;
                uv[i + 2].x = boudRight.x;
            }
            if (isRight && k > (allPointNum - allPointNum / 4))
            {
                uv[i + 1].x = boudLeft.x;
                uv[i + 2].x = boudRight.x;
            }

            if (d < sutureRange)
            {
                // Distance is eased as sin(1.57 * d / 49), rising from 0 at the chosen row to
                // about 1 at the band's edge. For d = 24 the value is about 0.70.
                float value = d * 1f / (sutureRange - 1);
                value = Mathf.Sin(1.57f * value);

                // Min and Max keep whichever value is more closed, so a new stitch never reopens
                // rows closed earlier.
                uv[i + 1].x = Mathf.Min(uv[i + 1].x, Mathf.Lerp(boudLeft.x, boudLeft.y, value));
                uv[i + 2].x = Mathf.Max(uv[i + 2].x, Mathf.Lerp(boudRight.x, boudRight.y, value));
            }
            if (uv[i + 1].x > defalutValue)
                curSurtureNum++;
        }

        meshFilter.mesh.uv = uv;
        
        
        // Fraction of rows at or below the threshold. For example, 10 of 40 rows still open gives
        // 0.75.
        surturePercent =1f- curSurtureNum * 1f / num;

        // A result below 0.01 is reported as 0.02.
        if (surturePercent < 0.01f)
        {
            surturePercent = 0.02f;
        }

        // Completion also triggers when only two tiles exist, which is the short-wound case in
        // GenerateTargetArea, so one valid swipe is enough. The advice index depends on the level
        // and on the zoom state.
        if (surturePercent > 0.9f || hitAreaList.Count == 2)
        {
            OnWoundIsSurtured();
            surturePercent = 1f;
            if (DataManager.Instance.curLevelIndex == 0)
            {
                UIPlaying.Instance.adviceIndex = 9;
            }
            else if (DataManager.Instance.curLevelIndex == 1)
            {
                if(OperationCamMov.Instance.isIn)
                    UIPlaying.Instance.adviceIndex = 7;
                else
                {
                    UIPlaying.Instance.adviceIndex = 9;
                }
            }
            else if (DataManager.Instance.curLevelIndex == 2)
            {
                UIPlaying.Instance.adviceIndex = 7;
            }
        }
    }

    private void OnWoundIsSurtured()
    {
        if(isSutured)
            return;

        // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay valid
        // while every tile child is removed.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        UIPlaying.Instance.LoseHealthVal -= (int)(loseVal*0.8f);
        isSutured = true;

        hitAreaList.Clear();
        hitAreaList = null;

        transform.parent = cureWoundContainer.transform;


        // Only prompts closer than 1000 units are considered; the nearest one is destroyed.
        GameObject minGo = null;
        float minDis = 1000f;
        if (SelectTool.Instance != null)
        {
            for (int i = 0; i < SelectTool.Instance.surturePromptContainer.transform.childCount; i++)
            {
                float curDis = Vector3.Distance(SelectTool.Instance.surturePromptContainer.transform.GetChild(i).position,
                    transform.position);
                if (curDis < minDis)
                {
                    minDis = curDis;
                    minGo = SelectTool.Instance.surturePromptContainer.transform.GetChild(i).gameObject;
                }
            }

            if (minGo != null)
            {
                Destroy(minGo);
            }
        }
        

        // Advances the tutorial from the needle step to the bandage step and scrolls the tool
        // panel to show the next tool.
        if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep==UITutorial.TutorialStep.SelectNeedle)
        {
            UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.DressWound);
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectBandage;
            UIPanel panel = UIPlaying.Instance.scrollView.panel;
            if (panel != null)
            {
                panel.transform.localPosition = new Vector3(-330f, 180f, 0);
                panel.clipOffset = Vector3.right*-180f;
            }

        }
    
    }

    /// <summary>
    /// Swaps the wound's material and adds a "SutureLine" child that copies the wound geometry with
    /// its own UVs. Rows cycle through top, middle, bottom, middle; each row's centre sits at u 0.5
    /// and its sides at 0 and 1.
    /// </summary>
    private void DrawSuturedLine()
    {
        meshFilter.renderer.material = cureWoundMat;

        GameObject sutureLineGo = new GameObject("SutureLine");
        sutureLineGo.transform.parent = transform;
        sutureLineGo.transform.localPosition = Vector3.zero;
        sutureLineGo.transform.localRotation = Quaternion.identity;
        
        sutureLineGo.layer = 9;

        MeshFilter curMesh = sutureLineGo.AddComponent<MeshFilter>();
        MeshRenderer line = sutureLineGo.AddComponent<MeshRenderer>();

        Vector3[] verts = (Vector3[])meshFilter.mesh.vertices.Clone();
        Vector3[] normals = (Vector3[])meshFilter.mesh.normals.Clone();
        int[] triangles = (int[])meshFilter.mesh.triangles.Clone();

        Vector2[] uvs = new Vector2[meshFilter.mesh.uv.Length];

        bool needTwo = true;

        bool needOne = false;

        Vector2 upLeftPos = Vector2.zero;
        Vector2 upMiddlePos = new Vector2(0.5f,0);
        Vector2 upRightPos = new Vector2(1f, 0);
        
        Vector2 middleLeftPos = new Vector2(0, 0.5f);
        Vector2 middleMiddlePos = Vector2.one*0.5f;
        Vector2 middleRightPos = new Vector2(1, 0.5f);

        Vector2 bottomLeftPos = new Vector2(0f, 1);
        Vector2 bottomMiddlePos =new Vector2(0.5f,1f);
        Vector2 bottomRightPos = Vector2.one;

        for (int i = 0; i < uvs.Length; i += 3)
        {
            if (needOne)
            {
                needOne = false;

                uvs[i] = middleMiddlePos;
                uvs[i + 1] = middleLeftPos;
                uvs[i + 2] = middleRightPos;
                continue;
            }
            
            if (needTwo)
            {
                uvs[i] = upMiddlePos;
                uvs[i + 1] = upLeftPos;
                uvs[i + 2] = upRightPos;
            }
            else
            {
                uvs[i] = bottomMiddlePos;
                uvs[i + 1] = bottomLeftPos;
                uvs[i + 2] = bottomRightPos;
            }
            needTwo = !needTwo;

            needOne = true;
        }

        curMesh.mesh.vertices = verts;
        curMesh.mesh.normals = normals;
        curMesh.mesh.triangles = triangles;
        curMesh.mesh.uv = uvs;

        curMesh.renderer.material = sutureLineMat;
    }

    public void GenerateTargetArea()
    {
        // Returns when the wound has more children than foreign bodies, so tiles are not created
        // twice. Every tile shares one quad, 2 wide (4 when zoomed in) by 0.3 deep, flat in XZ.
        if (transform.childCount > forignBodyNum)
            return;
        Mesh mesh2=new Mesh();

        float width = 2;
        if (OperationCamMov.Instance.isIn)
            width = 4;

        float height = 0.3f;
        Vector3[] verts = new Vector3[4];
        Vector3[] normal2 = new Vector3[4];
        int[] trangles2 = new int[6];
        for (int i = 0; i < 4; i++)
        {
            normal2[i] = Vector3.up;
        }
            trangles2[0] = 0;
            trangles2[1] = 1;
            trangles2[2] = 2;

            trangles2[3] = 1;
            trangles2[4] = 3;
            trangles2[5] = 2;


            verts[0] = new Vector3( -width/2, 0, height / 2);

            verts[1] = new Vector3(width/2, 0, height / 2);
            verts[2] = new Vector3( - width / 2, 0, -height / 2);

            verts[3] = new Vector3( width / 2, 0, -height / 2);

            mesh2.vertices = verts;
            mesh2.triangles = trangles2;
            mesh2.normals = normal2;
        
        MeshFilter meshFilter = transform.GetComponent<MeshFilter>();

        // Length of the wound, from vertex 0 to the first vertex of the last row. The tile count
        // is four per whole 0.3 step; a length of 1.0 gives 3 * 4 = 12.
        float distance = Vector3.Distance(meshFilter.mesh.vertices[meshFilter.mesh.vertices.Length - 3],
            meshFilter.mesh.vertices[0]);
        int chilrenNumber = (int)(distance / height) * 4;

        Vector3 curForward = meshFilter.mesh.vertices[meshFilter.mesh.vertices.Length - 3] - meshFilter.mesh.vertices[0];

        // Fewer than 8 tiles gives just one pair at the middle row, vertexCount / 6. Offsets 1 and
        // 2 select the left and right edge vertices; each tile sits half its width from the centre
        // toward that edge and is oriented by that edge's normal.
        if (chilrenNumber < 4*2)
        {
            int num = meshFilter.mesh.vertices.Length / 6;
            Vector3 dir;
            for (int i = 0; i < 2; i++)
            {
                GameObject go = new GameObject();
                go.AddComponent<MeshFilter>().mesh = mesh2;

                go.AddComponent<MeshCollider>().sharedMesh = mesh2;
                
                int z = i%2 == 0 ? 1 : 2;

                dir = (meshFilter.mesh.vertices[num * 3 + z] - meshFilter.mesh.vertices[
                                num * 3]).normalized*(width/2);

                go.transform.position = transform.position + meshFilter.mesh.vertices[num * 3]+dir;

                go.transform.up = meshFilter.mesh.normals[num * 3 + z];
                go.transform.parent = transform;
                go.layer = i % 2 == 0 ? 23 : 24;
                go.transform.forward = curForward;
                hitAreaList.Add(go);
            }
        }
        else
        {
            // Rows per tile. Each pair p uses row meshChildNum * (2p + 1). With 120 vertices and
            // 12 tiles, meshChildNum is 3, so the pairs use rows 3, 9, 15, 21, 27 and 33.
            int meshChildNum = meshFilter.mesh.vertices.Length / (3*chilrenNumber);
            Vector3 dir;
            for (int i = 0; i < chilrenNumber; i++)
            {
                GameObject go = new GameObject(i.ToString());

                go.AddComponent<MeshFilter>().mesh = mesh2;

                go.AddComponent<MeshCollider>().sharedMesh = mesh2;

                int z = i % 2 == 0 ? 1 : 2;

                dir =   (meshFilter.mesh.vertices[meshChildNum * 3*(i/2*2+1) + z] - meshFilter.mesh.vertices[
                                    meshChildNum * 3 * (i / 2 * 2 + 1)]).normalized * (width / 2);

                go.transform.position = transform.position + meshFilter.mesh.vertices[meshChildNum * 3 * (i / 2 * 2+1)] + dir;

                go.transform.up = meshFilter.mesh.normals[meshChildNum * 3 * (i / 2 * 2 + 1) + z];
                go.transform.parent = transform;
                // Even tiles go on the left edge at layer 23 and odd tiles on the right at layer
                // 24. OnSurture's odd-sum test depends on this ordering.
                go.layer = i % 2 == 0 ? 23 : 24;
                go.transform.forward = curForward;
                hitAreaList.Add(go);
            }
        }


        // Counts all children, not only the tiles just added.
        sutureInt = transform.childCount;
    }

    void OnDisable()
    {

        // Removes this wound's foreign-body count from the shared total before anything else.
        DiseaseMgr.Instance.foreignBodyAppear -= forignBodyNum;

        if (surtureLineList == null)
        {
            Debug.Log("The Kinfe wound Is Disable");
            return;
        }

        for (int i = 0; i < surtureLineList.Count; i++)
        {
            Destroy(surtureLineList[i]);
        }
    }
}
