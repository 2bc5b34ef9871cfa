/*
 * Drives an electric-saw tool that, on each ToolFunction call, casts a ray from the tool's operate
 * point into the main scene, switches spark and blood particles by the layer hit, and detaches the
 * sick limb once the saw stays near the stored amputation point long enough. ToolBegin must run
 * first: it caches the cameras and amputation point, resets the cut flag and timer, and takes the
 * first child as the moving blade. A layer-12 hit near that point starts a timer that slides the
 * blade and finally calls CutOff. CutOff sets the key-step flag, and IsRightOperate reports
 * whether the cut has happened.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElecSaw : ToolInterface
{
    private Vector3 amputationPos;
    private Camera toolCam;
    private Camera mainCam;
    private GameObject throwContainer;
    private Ray ray;
    private RaycastHit hit;
    private GameObject curHitBody;

    public GameObject operatePos;
    public GameObject saw;
    public GameObject particle;
    public GameObject bloodParticle;
    /// <summary>
    /// Time.time at which the current unbroken cutting run began, or -1 when no run is active; a
    /// miss, another layer or a hit away from the amputation point resets it.
    /// </summary>
    private float startHitTime;
    /// <summary>
    /// Blade offset at the end of a cut; ToolBegin sets it to (0, 0, -1).
    /// </summary>
    private Vector3 tarPos;
    private int layerMask;
    public TurnAround turnScript;
    /// <summary>
    /// Seconds of continuous near hits on layer 12 needed before CutOff runs; the blade also uses
    /// this span to move from zero to tarPos.
    /// </summary>
    private const float cutDownTimeInterval = 2.5f;
    private GameObject sawGo;

    /// <summary>
    /// Limb children found under the patient body; holds between zero and four entries, depending
    /// on which named children exist.
    /// </summary>
    private List<GameObject> armAndLeg;

    public override void ToolBegin()
    {
        toolCam = SelectTool.Instance.toolCamera;
        mainCam = SelectTool.Instance.mainCamera;
        throwContainer = SelectTool.Instance.throwContainer;

        tarPos = Vector3.forward * -1;
        canLoseOnece = true;

        transform.localScale = Vector3.one * 2.0f;
        turnScript.enabled = true;
        isCutOff = false;

        transform.localEulerAngles = new Vector3(358, 12.37f, 123.15f);

        curHitBody = null;
        // The ToolFunction raycast can only hit layers 12, 14, 20 and 21.
        layerMask = (1 << 12) | (1 << 14) | (1 << 20) | (1 << 21); //batter 12,20,28, ignore 29

        GetArmAndLegInfo();

        // -1 means no run is in progress, so the first qualifying hit starts the timer.
        startHitTime = -1;

        // The first child is the part that slides during a cut and is rotated by IsNearOperatePos,
        // so the tool needs at least one child.
        sawGo = transform.GetChild(0).gameObject;
    }

    public override void ToolFunction()
    {
        // The base helper is given both cameras and the operate point's world position; the
        // resulting ray and hit are stored in fields that IsNearOperatePos and CutOff's caller
        // read afterwards.
        ray = ChangeRayFromCam1ToCam2(toolCam, mainCam, operatePos.transform.position);
        if (Physics.Raycast(ray, out hit, 100, layerMask))
        {
            int hitLayer = hit.transform.gameObject.layer;
            // Layer 12 turns blood on but leaves the spark particles in whatever state the
            // previous call set.
            if (hitLayer == 12)
            {
                bloodParticle.transform.particleSystem.enableEmission = true;
            }
            else if (hitLayer == 20)
            {
                particle.transform.particleSystem.enableEmission = true;
                bloodParticle.transform.particleSystem.enableEmission = false;
                if (curHitBody != hit.transform.gameObject)
                {
                    curHitBody = hit.transform.gameObject;
                }    
            }
            else if ( hitLayer == 28)
            {
                particle.transform.particleSystem.enableEmission = true;
                bloodParticle.transform.particleSystem.enableEmission = false;
            }
            else
            {
                particle.transform.particleSystem.enableEmission = false;
                bloodParticle.transform.particleSystem.enableEmission = true;    
            }

            
            // The sound is requested on every call that hits something, whatever the layer.
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_ElecSaw);

            // Only layer 12 hits can advance the cut; every other layer hit resets the timer
            // below.
            if (hitLayer == 12)
            {
                if (IsNearOperatePos())
                {
                    if (startHitTime < 0)
                    {
                        startHitTime = Time.time;
                    }

                    float curInterval = Time.time - startHitTime;
                    if (curInterval < cutDownTimeInterval)
                    {
                        // Example: 1.25 s into a run gives 1.25 / 2.5 = 0.5, so the blade sits
                        // halfway at (0, 0, -0.5).
                        sawGo.transform.localPosition = Vector3.Lerp(Vector3.zero, tarPos, curInterval / cutDownTimeInterval);
                    }
                    else
                    {
                        // Once 2.5 s have passed, CutOff is called on every further qualifying
                        // call, and its isCutOff guard makes these repeat calls return at once.
                        CutOff();

                    }
                }
                else
                {
                    // Moving away from the amputation point restarts the run, but the blade keeps
                    // its current offset until the next run lerps it again from zero.
                    startHitTime = -1;
                }
            }
            else
            {
                startHitTime = -1;
            }

            // The base CheckOperate runs only while exactly one touch is active, and only after a
            // hit.
            if (Input.touchCount == 1)
                CheckOperate();
        }
        else
        {
            // With no hit, sound and both particle systems stop and the run resets.
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_ElecSaw);
            particle.transform.particleSystem.enableEmission = false;
            bloodParticle.transform.particleSystem.enableEmission = false;
            startHitTime = -1;
        }
    }

    private void GetArmAndLegInfo()
    {
        armAndLeg = new List<GameObject>();
        // Each limb is added only if a child with that exact name exists under the patient body.
        Transform tempTrans = SelectTool.Instance.patientBody.transform.FindChild("ArmLeft");
        if (tempTrans != null)
        {
            armAndLeg.Add(tempTrans.gameObject);
        }
        tempTrans = SelectTool.Instance.patientBody.transform.FindChild("ArmRight");
        if (tempTrans != null)
        {
            armAndLeg.Add(tempTrans.gameObject);
        }
        tempTrans = SelectTool.Instance.patientBody.transform.FindChild("LegLeft");
        if (tempTrans != null)
        {
            armAndLeg.Add(tempTrans.gameObject);
        }
        tempTrans = SelectTool.Instance.patientBody.transform.FindChild("LegRight");
        if (tempTrans != null)
        {
            armAndLeg.Add(tempTrans.gameObject);
        }

        amputationPos = SelectTool.Instance.amputationPos;
    }

    /// <summary>
    /// Returns true only for the four amputation disease types, and only when the last hit point
    /// lies within 1.5 units of the amputation point. For the two leg types it also turns the blade
    /// to a fixed angle as a side effect. Any other disease returns false, so the cut timer never
    /// starts.
    /// </summary>
    private bool IsNearOperatePos()
    {
        if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ArmLeft_Amputation)
        {
            if (Vector3.Distance(hit.point, amputationPos) < 1.5f)
            {
                return true;
            }
        }
        else if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ArmRight_Amputation)
        {
            if (Vector3.Distance(hit.point, amputationPos) < 1.5f)
            {
                return true;
            }
        }
        else if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.LegRight_Amputation)
        {
            if (Vector3.Distance(hit.point, amputationPos) < 1.5f)
            {
                sawGo.transform.localRotation = Quaternion.Euler(47f,293f,215f);
                return true;
            }
        }
        else if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.LegLeft_Amputation)
        {
            if (Vector3.Distance(hit.point, amputationPos) < 1.5f)
            {
                sawGo.transform.localRotation = Quaternion.Euler(47f, 293f, 215f);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts as right only after CutOff has finished.
    /// </summary>
    protected override bool IsRightOperate()
    {
        return isCutOff;
    }

    /// <summary>
    /// Casts again from the first touch's screen point against layer 12 alone, overwriting the
    /// shared ray and hit fields. The result is bad when that point is more than 1.5 units from the
    /// amputation point, the same radius that IsNearOperatePos uses.
    /// </summary>
    protected override bool IsBadOperate()
    {
        ray = Camera.mainCamera.ScreenPointToRay(Input.touches[0].position);
        Physics.Raycast(ray, out hit, 100, 1 << 12);
        return (Vector3.Distance(hit.point, SelectTool.Instance.amputationPos) > 1.5f);
    }
    
    protected override void RightOptPunish()
    {
        // Both punishments take 200 health; the right one adds 5 to LoseHealthVal and the wrong
        // one adds 10.
        UIPlaying.Instance.CurHalth -= 200f;
        UIPlaying.Instance.LoseHealthVal += 5;
    }

    protected override void WrongOptPunish()
    {
        UIPlaying.Instance.CurHalth -= 200f;
        UIPlaying.Instance.LoseHealthVal += 10;
    }

 
    /// <summary>
    /// Keeps the limb from being detached more than once; ToolBegin clears it for each use of the
    /// tool.
    /// </summary>
    private bool isCutOff = false;
    private void CutOff()
    {
        if (isCutOff)
        {
            return;
        }


        // If the patient body has no SetPatientPos, the method returns with isCutOff still false,
        // so later calls try again.
        SetPatientPos patientBody = SelectTool.Instance.patientBody.GetComponent<SetPatientPos>();
        if (patientBody == null)
        {
            return;
        }

        // The whole body and the part both get the cut material, and each renderer is changed only
        // if it exists.
        MeshRenderer render = patientBody.sickBody.GetComponent<MeshRenderer>();
        if (render != null)
        {
            render.material = patientBody.cutMat;
        }
        render = patientBody.sickBodyPart.GetComponent<MeshRenderer>();
        if (render != null)
        {
            render.material = patientBody.cutMat;
        }

        patientBody.amputationBlood.transform.particleSystem.enableEmission = true;
        
        // The severed part becomes a physics body with drag 100 and moves to layer 14, which
        // layerMask still includes. It is reparented under the throw container, away from the
        // patient, and gets DestroyIfFar and DestroyIfInvisible.
        patientBody.sickBody.AddComponent<Rigidbody>();
        patientBody.sickBody.rigidbody.useGravity = true;
        patientBody.sickBody.rigidbody.isKinematic = false;
        patientBody.sickBody.rigidbody.drag = 100;
        patientBody.sickBody.layer = 14;
        patientBody.sickBody.transform.parent = SelectTool.Instance.throwContainer.transform;
        patientBody.sickBody.AddComponent<DestroyIfFar>();
        patientBody.sickBody.AddComponent<DestroyIfInvisible>();

        // Set only after every step above has succeeded; the key-step flag in DataManager is what
        // the rest of the game reads.
        isCutOff = true;
        DataManager.Instance.isKeyStepFinish = true;
    }


}
