/*
 * Implements a needle tool that sutures with a one-finger stroke. ToolBegin builds a two-point
 * LineRenderer and, in the tutorial, shows a swipe hint; ToolSelfFunction then follows the stroke
 * on each call. While the finger moves, DrawPreLine previews a line between the surface points
 * under the start and current touch. On release, OnSurtureEnd casts through both points, hands
 * matching pairs of wound pieces to their KnifeWoundMgr, and the preview is reset; OnDisable hides
 * the prompt area and destroys the line object.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeedleFunc : ToolInterface
{
    private Ray ray;
    private RaycastHit hit;
    private LineRenderer lineRenderer;
    private Material lineMat;
    private int lineNum;
    private Vector3 lastPoint;
    private GameObject lineGo;
    private int layerMask;
    private Vector3 touchStartPos;
    private Vector3 touchEndPos;

    public override void ToolBegin()
    {
        lineMat = SelectTool.Instance.lineMat;
        lineGo = new GameObject("LineGo");
        lineGo.layer = 9;
        
        lineRenderer = lineGo.AddComponent<LineRenderer>();
        lineRenderer.SetWidth(0.04f, 0.04f);
        lineRenderer.material = lineMat;
        lineNum = 0;
        // Exactly two vertices: DrawPreLine writes the start and end points, and DeletePreLine
        // collapses both to the origin.
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetColors(Color.white, Color.white);

        transform.GetChild(0).gameObject.active = false;
        SetPromptAreaState(true);

        // A negative level index marks the tutorial; the hint starts half a unit right of the
        // first wound child and sweeps one seventh of the screen width to the right, with z zeroed
        // for the UI.
        if (DataManager.Instance.curLevelIndex < 0)
        {
            Vector3 firstWoundPos = SelectTool.Instance.knifeWoundContainer.transform.GetChild(0).position;
            firstWoundPos += Vector3.right * 0.5f;
            Vector3 startPos = Camera.mainCamera.WorldToScreenPoint(firstWoundPos);
            startPos.z = 0;
            UITutorial.Instance.SetMovStraightGesture(startPos, startPos + Vector3.right * Screen.width / 7, UITweener.Style.Loop);
        }
    }

    private void OnDisable()
    {
        SetPromptAreaState(false);
        Destroy(lineGo);
    }

    public override void ToolSelfFunction()
    {
        // Only a single touch drives the stroke; any other touch count, including none, resets the
        // preview, and touches in other phases such as stationary change nothing.
        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                touchStartPos = Input.touches[0].position;
                return;
            }
            // On release the suture is resolved first from the stored start and end positions,
            // then the preview is cleared.
            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                touchEndPos = Input.touches[0].position;
                OnSurtureEnd();
                DeletePreLine();
                return;
            }

            if (Input.touches[0].phase == TouchPhase.Moved)
            {
                touchEndPos = Input.touches[0].position;
                DrawPreLine();
            }
        }
        else
        {
            DeletePreLine();
        }
    }

    private void DrawPreLine()
    {
        // This local mask of layers 12, 17 and 29 hides the field of the same name; both ends must
        // hit within 100 units, or the line keeps its previous points.
        int layerMask = (1 << 12) + (1 << 17) + (1 << 29);

        Vector3 firstPos = Vector3.zero;
        bool hasFirstPos = false;
        ray = Camera.mainCamera.ScreenPointToRay(touchStartPos);
        if (Physics.Raycast(ray, out hit, 100, layerMask))
        {
            hasFirstPos = true;
            firstPos = hit.point;
        }

        ray = Camera.mainCamera.ScreenPointToRay(touchEndPos);
        if (Physics.Raycast(ray, out hit, 100, layerMask))
        {
            if (hasFirstPos)
            {
                lineRenderer.SetPosition(0, firstPos);
                lineRenderer.SetPosition(1, hit.point);
            }
        }
    }

    private void DeletePreLine()
    {
        lineRenderer.SetPosition(0, Vector3.zero);
        lineRenderer.SetPosition(1, Vector3.zero);
    }

    private void OnSurtureEnd()
    {
        // Both rays pass through every collider on layers 23 and 24, so each one collects all
        // stacked hits.
        int layerMask = (1 << 23) + (1 << 24);
        
        ray = Camera.mainCamera.ScreenPointToRay(touchStartPos);
        RaycastHit[] hit1 = Physics.RaycastAll(ray, 100, layerMask);
        ray = Camera.mainCamera.ScreenPointToRay(touchEndPos);
        RaycastHit[] hit2 = Physics.RaycastAll(ray, 100, layerMask);

        Debug.Log("left:" + hit1.Length + " right:" + hit2.Length);

        List<GameObject> selectedList = new List<GameObject>();
        // Every pair of a start hit and an end hit on two different children of the same parent
        // counts as a stitch across that parent's wound; pairs whose points lie less than 0.1
        // apart are skipped, and a parent gets one OnSurture call per qualifying pair.
        for (int i = 0; i < hit1.Length; i++)
        {
            for (int j = 0; j < hit2.Length; j++)
            {
                if ((hit1[i].transform != hit2[j].transform) && (hit1[i].transform.parent == hit2[j].transform.parent))
                {
                    if (Vector3.Distance(hit1[i].point, hit2[j].point) < 0.1f)
                    {
                        continue;
                    }

                    selectedList.Add(hit1[i].transform.parent.gameObject);
                    hit1[i].transform.parent.GetComponent<KnifeWoundMgr>().OnSurture(hit1[i].point, hit2[j].point, hit1[i].transform.gameObject, hit2[j].transform.gameObject);
                }
            }
        }
    }

    private void SetPromptAreaState(bool isActive)
    {
        // Makes the call a no-op when the singleton or its prompt container is missing.
        if (SelectTool.Instance == null || SelectTool.Instance.surturePromptContainer == null)
        {
            return;
        }

        SelectTool.Instance.surturePromptContainer.SetActiveRecursively(isActive);
    }

    private void ClearLineRenderer()
    {
        lineRenderer.SetVertexCount(0);
        lineNum = 0;
    }

    private void UpdateLineRenderer(Vector3 pos)
    {
        lineRenderer.SetVertexCount(++lineNum);
        lineRenderer.SetPosition(lineNum - 1, pos);
    }
}
