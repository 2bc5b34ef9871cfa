/*
 * Drives a hammer tool. While exactly one touch is active, ToolFunction casts from the operate
 * point, records in isHitting whether anything was hit, and keeps the hammer animation playing.
 * The public OnHammerHit then acts on that last cast. A bone hit on layer 20 breaks the bone off
 * into a physics body on layer 28 and counts it, while other hits spawn particles and, on layer
 * 12, a wound. CheckCurrentOperate punishes a hit on layer 12 or 21 once per object. On the
 * tutorial path, which has a negative level index, five broken bones complete the step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hammer : ToolInterface
{
    public GameObject hammerGO;
    public GameObject operatPos;
    private Camera toolCam;
    private GameObject throwContainer;
    private Ray ray;
    private RaycastHit hit;
    private GameObject curHitGo;
    private GameObject hammerWound;
    /// <summary>
    /// The result of the latest ToolFunction cast; OnHammerHit does nothing while it is false, and
    /// the hit field may hold data from an older cast.
    /// </summary>
    private bool isHitting;
    private List<GameObject> hitOrganList; //an organ can only hit once

    /// <summary>
    /// Bones broken since ToolBegin; it drives the tutorial's completion percentage.
    /// </summary>
    private int hitBoneCnt;

    public override void ToolBegin()
    {
        hitBoneCnt = 0;

        toolCam = SelectTool.Instance.toolCamera;
        throwContainer = SelectTool.Instance.throwContainer;
        hitOrganList = new List<GameObject>();

        transform.localEulerAngles = new Vector3(51.16f, 254.66f, 2.43f);
        hammerWound = Resources.Load("HammerWoundCenter") as GameObject;
        // Layer 28 is included, so bones that are already broken still register hits and reach the
        // broken-bone branch.
        toolOperateLayer.value = (1 << 12) | (1 << 20) | (1 << 21) | (1 << 28); //Utility可操作优先级，要想方便切换层来实现不同道具的可操作对象切换

        hammerGO.renderer.material.shader = Shader.Find("Unlit/Texture");

        // Tutorial path: centerBone's world position becomes a screen point, then a UI-camera
        // world point with z flattened to 0, and then a point in the tutorial's local space for
        // the click gesture.
        if( DataManager.Instance.curLevelIndex < 0 )
        {
            Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint( SelectTool.Instance.centerBone.transform.position );
            Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint( screenPos );
            worldPos.z = 0.0f;    

            UITutorial.Instance.SetClickGesture( UITutorial.Instance.transform.InverseTransformPoint( worldPos ), null );
        }
        else if( DataManager.Instance.curLevelIndex == 0 )
        {
            UIPlaying.Instance.adviceIndex = 5;
        }
    }


    public void OnHammerHit()
    {
        if (isHitting)
        {
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Hammer);
            if (hit.transform.gameObject.layer == 20) //bone
            {
                curHitGo = hit.transform.gameObject;
                BoneConnect boneConnect = curHitGo.GetComponent<BoneConnect>();
                if (boneConnect != null)
                {
                    boneConnect.OnBoneBreak();
                }
                // The struck bone becomes a physics body under the throw container; moving it to
                // layer 28 means later hits on it take the broken-bone branch and are not counted
                // again.
                curHitGo.AddComponent<Rigidbody>();
                curHitGo.AddComponent<DestroyIfFar>();
                curHitGo.transform.parent = throwContainer.transform;
                curHitGo.layer = 28;
                curHitGo.AddComponent<DestroyIfInvisible>();

                ++ hitBoneCnt;

                if( DataManager.Instance.curLevelIndex < 0 )
                {
                    UITutorial.Instance.HideGesture();
                    // Example: the third bone gives 3 / 5.0 = 0.6. The float divisor keeps the
                    // value from truncating to 0.
                    UIPlaying.Instance.SetCompletePercentLabel( hitBoneCnt / 5.0f ); 
                    // Because the test is >=, any bone broken after the fifth repeats the
                    // completion steps.
                    if( hitBoneCnt >= 5 )
                    {
                        UIPlaying.Instance.SetCompletePercentLabel( 1.0f );

                        UIPlaying.Instance.toolCancelBoxCollider.enabled = true;
                        UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.RemoveHammer; 
                        UITutorial.Instance.ShowNurseLabel( UITutorial.LabelTextType.RemoveHammer );
                        UITutorial.Instance.ShowHighLightBtn( UITutorial.DisplayBtnType.ToolCancelBtn, UITutorial.GestureType.Click );
                        UIPlaying.Instance.arrowScript.gameObject.SetActiveRecursively( false );
                    }
                }

                GenerateParticle(true);
            }
            else if (hit.transform.gameObject.layer == 28) //broken bone
            {
                GenerateParticle(true);
            }
            else //skin
            {
                GenerateParticle(false);
                // Only layer 12 gets a wound, oriented along the surface normal; layer 21 gets
                // particles only.
                if (hit.transform.gameObject.layer == 12)
                {
                    GameObject woud = Instantiate(hammerWound, hit.point, Quaternion.identity) as GameObject;
                    woud.transform.forward = hit.normal;
                }
            }

            // Runs for every hit type, but only layers 12 and 21 can be punished.
            CheckCurrentOperate();
        }
    }

    /// <summary>
    /// Punishes a bad hit only the first time a given object is struck. Objects are added to the
    /// list only after a punishment, so good hits never block later checks. Before ToolBegin
    /// creates the list, the method does nothing.
    /// </summary>
    private void CheckCurrentOperate()
    {
        if (hitOrganList == null)
        {
            return;
        }
        bool canOper = true;
        for (int i = 0; i < hitOrganList.Count; i++)
        {
            if (hit.transform.gameObject == hitOrganList[i])
            {
                canOper = false;
                break;
            }
        }
        if (canOper)
        {
            if (IsBadOperate())
            {
                GenerateWrongBlood(hit, 15);
                WrongOptPunish();
                hitOrganList.Add(hit.transform.gameObject);
            }
        }
    }

    public override void ToolFunction()
    {
        if (Input.touchCount == 1)
        {
            // The scale is set to 2 only while the camera is in, and nothing here reverts it.
            if (OperationCamMov.Instance != null && OperationCamMov.Instance.isIn)
            {
                transform.localScale = Vector3.one * 2.0f;
            }
            ray = ChangeRayFromCam1ToCam2(toolCam, Camera.mainCamera, operatPos.transform.position);
            if (Physics.Raycast(ray, out hit, 100, toolOperateLayer.value))
            {
                isHitting = true;
            }
            else
            {
                isHitting = false;
            }

            // Restarts the animation whenever it has finished, so it loops for as long as the
            // touch lasts; lifting the touch stops it.
            if (!hammerGO.animation.isPlaying)
            {
                hammerGO.animation.Play();
            }
        }
        else
        {
            if (hammerGO.animation.isPlaying)
            {
                hammerGO.animation.Stop();
            }
        }
    }

    /// <summary>
    /// The hammer never reports a right operation.
    /// </summary>
    protected override bool IsRightOperate()
    {
        return false;
    }

    protected override bool IsBadOperate()
    {
        int woundLayerIndex = hit.transform.gameObject.layer;
        return (woundLayerIndex == 12 || woundLayerIndex == 21);
    }

    protected override void RightOptPunish()
    {
        UIPlaying.Instance.LoseHealthVal += 10;
        UIPlaying.Instance.CurHalth -= 50f; 
    }

    protected override void WrongOptPunish()
    {
        UIPlaying.Instance.LoseHealthVal += 15;
        UIPlaying.Instance.CurHalth -= 200f;
    }

    /// <summary>
    /// Does nothing unless the camera is in. The position and facing come from the hit field, which
    /// holds the same value as tempHit at this file's only call. num is stored on a MarkNum, which
    /// is added if the prefab lacks one, with isHammer set.
    /// </summary>
    private void GenerateWrongBlood(RaycastHit tempHit, float num)
    {
        if (!OperationCamMov.Instance.isIn)
        {
            return;
        }
        GameObject go = Instantiate(SelectTool.Instance.wrongOptBloodPrb) as GameObject;
        go.transform.parent = SelectTool.Instance.wrongOptBloodContainer.transform;
        // On low-performance devices the blood object is still created, but it does not emit.
        go.transform.particleSystem.enableEmission = !DataManager.Instance.IsLowPerformance;
        go.transform.position = hit.point;
        go.transform.forward = hit.normal;
        MarkNum markNum = go.transform.GetComponent<MarkNum>();
        if (markNum == null)
        {
            markNum = go.AddComponent<MarkNum>();
        }
        markNum.num = num;
        markNum.isHammer = true;
    }

    /// <summary>
    /// Clones the operate-point object itself at its current pose and enables the clone's
    /// HammerParticle with the bone flag, so that component must exist on it.
    /// </summary>
    private void GenerateParticle(bool isHittingBone)
    {
        GameObject go = Instantiate(operatPos) as GameObject;
        go.transform.position = operatPos.transform.position;
        go.transform.rotation = operatPos.transform.rotation;
        HammerParticle hp = go.GetComponent<HammerParticle>();
        hp.isHittingBone = isHittingBone;
        hp.enabled = true;
    }
}
