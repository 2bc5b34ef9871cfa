/*
 * Drives the tweezers tool, which paints medicine where the cotton tip's ray hits layer 12.
 * ToolBegin picks the tool model, builds a four-corner rectangle from the target area mesh and
 * prepares the shared medicine container with its CombineMesh. While one finger is down,
 * ToolFunction drops a medicine copy whenever the hit point moves more than 0.1 units, merges it
 * into the container and keeps a running average that becomes the disinfection position. Painting
 * inside the target area starts a three-second timer, which plays the hook animation if the finger
 * is still down.
 */
using UnityEngine;
using System.Collections;

public class TweezersCutton : ToolInterface
{
    public Material mat;

    private Ray ray;
    private RaycastHit hit;
    /// <summary>
    /// These fields are static, so the drawn target area and the medicine container are reused by
    /// later ToolBegin calls.
    /// </summary>
    public static GameObject tarArea;
    private GameObject cutton;
    private GameObject medicine;
    private Vector3 averagePos;
    private int cnt;
    public static GameObject medicineContainer;
    private bool isLowTool;
    private Vector3[] tarAreaRect;
    private Vector3 oldPos;

    private CombineMesh combineScript;

    public int medicineCnt;

    private bool tutorialFinish;

    private bool hasStartCor;
    private bool hasShowRightOpt;

    /// <summary>
    /// The setter adds a point to the running sum and count. The getter returns the mean, or the
    /// raw sum when the count is zero; for example, setting (1,0,0) and then (3,0,0) reads back
    /// (2,0,0).
    /// </summary>
    private Vector3 AveragePos
    {
        set
        {
            averagePos += value;
            ++cnt;
        }
        get
        {
            if (cnt == 0)
            {
                return averagePos;
            }
            return averagePos / (float)cnt;
        }
    }
    public override void ToolBegin()
    {
        if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Tweezers))
        {
            transform.Find("niezi_lan").gameObject.active = true;
            transform.Find("niezi_zhi").gameObject.active = false;
            isLowTool = false;
        }
        else
        {
            transform.Find("niezi_lan").gameObject.active = false;
            transform.Find("niezi_zhi").gameObject.active = true;
            isLowTool = true;
        }

        // The amputation types never request a drawn target area, and for the other types it is
        // drawn only once.
        if (tarArea == null &&
            DiseaseMgr.Instance.curDiseaseType != DiseaseMgr.DiseaseType.ArmLeft_Amputation &&
            DiseaseMgr.Instance.curDiseaseType != DiseaseMgr.DiseaseType.ArmRight_Amputation &&
            DiseaseMgr.Instance.curDiseaseType != DiseaseMgr.DiseaseType.LegLeft_Amputation &&
            DiseaseMgr.Instance.curDiseaseType != DiseaseMgr.DiseaseType.LegRight_Amputation)
        {
            tarArea = SelectTool.Instance.DrawBandageTarArea();
        }

        if (tarArea != null)
        {
            tarArea.active = true;
            tarAreaRect = new Vector3[4];
            MeshFilter m = tarArea.GetComponent("MeshFilter") as MeshFilter;
            // The rectangle uses vertices 1 and 2 and the last two vertices, all flattened to the
            // height of the first; if the mesh has six or fewer vertices, tarArea is cleared
            // instead.
            if (m.mesh.vertices.Length > 6)
            {
                tarAreaRect[0] = tarArea.transform.position + m.mesh.vertices[1];
                tarAreaRect[1] = tarArea.transform.position + m.mesh.vertices[2];
                tarAreaRect[2] = tarArea.transform.position + m.mesh.vertices[m.mesh.vertices.Length - 2];
                tarAreaRect[3] = tarArea.transform.position + m.mesh.vertices[m.mesh.vertices.Length - 1];

                tarAreaRect[1].y = tarAreaRect[0].y;
                tarAreaRect[2].y = tarAreaRect[0].y;
                tarAreaRect[3].y = tarAreaRect[0].y;


                hasStartCor = false;
                hasShowRightOpt = false;
            }
            else tarArea = null;
        }

        cutton = transform.FindChild("Cutton").gameObject;

        medicine = Resources.Load("LazerBlack") as GameObject;
        medicine.transform.GetChild(0).GetComponent<MeshRenderer>().material = mat;
        averagePos = Vector3.zero;
        cnt = 0;

        tutorialFinish = false;
        if (DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.SetMovAroundGesture(SelectTool.Instance.TutorialScreenPos);
        }

        // The container is created once with a CombineMesh, and later calls fetch that component
        // from it again.
        if (medicineContainer == null)
        {
            medicineContainer = new GameObject("MedcineContainer");
            combineScript = medicineContainer.AddComponent<CombineMesh>();
        }
        else
        {
            combineScript = medicineContainer.GetComponent<CombineMesh>();
        }
    }
    void OnDisable()
    {
        if (tarArea != null)
        {
            tarArea.active = false;
        }
    }
    public override void ToolFunction()
    {
        //此处实现镊子蘸麻药这一锅操作
        if (Input.touchCount == 1)//tweezer only down
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                cnt = 0;
                medicineCnt = 0;
                averagePos = Vector3.zero;
            }
            ray = ChangeRayFromCam1ToCam2(SelectTool.Instance.toolCamera, Camera.mainCamera, cutton.transform.position);
            if (Physics.Raycast(ray, out hit, 100, 1 << 12))
            {
                if (Vector3.Distance(oldPos, hit.point) > 0.1f)
                {
                    GameObject tmpGameObject = (GameObject)Instantiate(medicine, hit.point, Quaternion.identity);
                    tmpGameObject.transform.forward = hit.normal;
                    if (IsMedcineInTarArea(hit.point))
                    {
                        hasStartCor = true;
                        StartCoroutine("StartShowRightOptTimer");
                    }
                    oldPos = hit.point;
                    // The copy's child moves into the container before the copy is destroyed, so
                    // only the medicine mesh remains to be combined.
                    tmpGameObject.transform.GetChild(0).parent = medicineContainer.transform;
                    combineScript.CombineChildMesh(mat, false);
                    Destroy(tmpGameObject);

                    GetOperatePos();

                    CheckIfTutorialFinish();
                }
            }
            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                Vector3 resultPos = AveragePos;
                // Stopping the timer here means that lifting the finger within three seconds shows
                // no hook. A final average more than 0.2 from the origin becomes the disinfection
                // position.
                StopCoroutine("StartShowRightOptTimer");
                if (Vector3.Distance(resultPos, Vector3.zero) > 0.2f)
                {
                    SelectTool.Instance.SetDisinfectionPos(resultPos);
                }

                hasStartCor = false;

                combineScript.CombineChildMesh(mat, true);
            }
        }
    }


    void CheckIfTutorialFinish()
    {
        // This check works only in the tutorial, where the level index is negative. The tutorial
        // succeeds after more than 30 drops whose running average lies within one unit of
        // tutorialPos.
        if (DataManager.Instance.curLevelIndex >= 0 || tutorialFinish)
        {
            return;
        }
        medicineCnt++;
        float tmpDis = Vector3.Distance(SelectTool.Instance.tutorialPos, AveragePos);

        if (medicineCnt > 30 && tmpDis < 1)
        {
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Right);
            UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.SelectInvasive);
            tutorialFinish = true;
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectSyrine;
        }
    }

    void GetOperatePos()
    {
        // The hit is added first and then compared with the new mean. If it lies more than 2 units
        // away, that mean is reported as the disinfection position and the sum restarts, so the
        // final add begins a new average at this hit.
        AveragePos = hit.point;
        Vector3 average = AveragePos;
        if (Vector3.Distance(hit.point, average) > 2.0f)
        {
            SelectTool.Instance.SetDisinfectionPos(average);
            cnt = 0;
            averagePos = Vector3.zero;
        }
        AveragePos = hit.point;
    }

    bool IsMedcineInTarArea(Vector3 pos)
    {
        // While a timer is pending, or after the hook has shown, this returns false, so at most
        // one timer runs at a time.
        if (tarArea == null || hasStartCor || hasShowRightOpt)
        {
            return false;
        }
        pos.y = tarAreaRect[0].y;
        Vector3 dirA = pos - tarAreaRect[0];
        Vector3 dirB = pos - tarAreaRect[1];
        Vector3 dirC = pos - tarAreaRect[2];
        Vector3 dirD = pos - tarAreaRect[3];
        //判断此次点下区域是否在麻药笼罩区域里

        if (Vector3.Dot(dirA, dirB) > 0 &&
            Vector3.Dot(dirA, dirC) > 0 &&
            Vector3.Dot(dirA, dirD) > 0 &&
            Vector3.Dot(dirB, dirC) > 0 &&
            Vector3.Dot(dirB, dirD) > 0 &&
            Vector3.Dot(dirC, dirD) > 0)
        {
            // When all six pairwise dot products are positive, every corner lies roughly in one
            // direction from the point, so the point counts as outside; inside the rectangle,
            // opposite corners give a negative product.
            return false;
        }

        return true;

    }

    IEnumerator StartShowRightOptTimer()
    {
        yield return new WaitForSeconds(3f);
        // After three seconds the hook plays at the cotton tip's screen position only if one
        // finger is still down, while the advice index is set regardless whenever advice is
        // needed.
        if(Input.touchCount == 1)
        {
           Vector3 tmpP =  SelectTool.Instance.toolCamera.WorldToScreenPoint(cutton.transform.position);
           hasShowRightOpt = true;
            
            tmpP.z = 0;
            UIPlaying.Instance.PlayHookAnimation(tmpP);
        }

        if (UIPlaying.Instance.needAdvice)
        {
            UIPlaying.Instance.adviceIndex = 1;
        }
    }
}
