/*
 * A one-finger drag tool that picks up a child object of a wound and throws it out with physics.
 * ToolBegin sets the raycast layers and clears the grab. Each ToolFunction call casts from
 * operatePos, as the tool camera sees it, through the main camera. It grabs on touch begin, keeps
 * the held object hovering over the surface, and drops it on release. Each drop lowers the wound's
 * count and can mark the key step done.
 */
using UnityEngine;

public class TweezersFunc : ToolInterface
{
    public GameObject operatePos;

    const float TakeDistance = 0.3f;
    const float HoldHeight = 0.2f;

    private Ray ray;
    private RaycastHit hit;
    private GameObject holdGo;
    private KnifeWoundMgr holdWound;

    public override void ToolBegin()
    {
        // Bits 12, 17 and 29 are set, so the ray only tests those three layers.
        toolOperateLayer.value = (1 << 12) | (1 << 17) | (1 << 29);
        holdGo = null;
        holdWound = null;
    }

    public override void ToolFunction()
    {
        // Lifting the finger or adding a second one releases whatever is held.
        if (Input.touchCount != 1)
        {
            if (holdGo != null)
            {
                DropForeignBody();
            }
            return;
        }

        ray = ChangeRayFromCam1ToCam2(SelectTool.Instance.toolCamera, Camera.mainCamera, operatePos.transform.position);
        bool isHit = Physics.Raycast(ray, out hit, 100, toolOperateLayer.value);

        // Grabbing only on the first touch frame means sliding onto an object later never picks it
        // up.
        if (Input.touches[0].phase == TouchPhase.Began && isHit)
        {
            TakeForeignBody(hit.point);
        }

        if (holdGo == null)
        {
            return;
        }

        // Without this check the ray could land on the held object itself and lift it HoldHeight
        // above its own surface.
        if (isHit && !hit.transform.IsChildOf(holdGo.transform))
        {
            holdGo.transform.position = hit.point + hit.normal * HoldHeight;
        }

        if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
        {
            DropForeignBody();
        }
    }

    void TakeForeignBody(Vector3 pos)
    {
        // Starting from TakeDistance makes this a search radius. With children at 0.25 and 0.1
        // from the hit, the one at 0.1 is taken; with none under 0.3, nothing is taken.
        float minDis = TakeDistance;
        Transform woundContainer = SelectTool.Instance.knifeWoundContainer.transform;
        for (int i = 0; i < woundContainer.childCount; i++)
        {
            KnifeWoundMgr woundMgr = woundContainer.GetChild(i).GetComponent<KnifeWoundMgr>();
            if (woundMgr == null || woundMgr.forignBodyNum <= 0)
            {
                continue;
            }
            for (int j = 0; j < woundMgr.transform.childCount; j++)
            {
                GameObject go = woundMgr.transform.GetChild(j).gameObject;
                if (woundMgr.hitAreaList != null && woundMgr.hitAreaList.Contains(go))
                {
                    continue;
                }
                float dis = Vector3.Distance(go.transform.position, pos);
                if (dis < minDis)
                {
                    minDis = dis;
                    holdGo = go;
                    holdWound = woundMgr;
                }
            }
        }
    }

    void DropForeignBody()
    {
        holdGo.transform.parent = SelectTool.Instance.throwContainer.transform;
        // Reparenting under throwContainer takes it out of the wound's children, so later searches
        // and counts no longer reach it.
        holdGo.AddComponent<Rigidbody>();
        holdGo.AddComponent<DestroyIfFar>();
        holdWound.forignBodyNum--;
        holdGo = null;
        holdWound = null;
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Drop);

        // Both must hold, for example 3 of 3 appeared and 0 left across all wounds.
        if (DiseaseMgr.Instance.foreignBodyAppear >= DiseaseMgr.Instance.foreignBodyNum && ForeignBodyLeft() == 0)
        {
            DataManager.Instance.isKeyStepFinish = true;

            if (UIPlaying.Instance.needAdvice && UIPlaying.Instance.adviceIndex < UIPlaying.Instance.toolAdviceList.Count
                && UIPlaying.Instance.toolAdviceList[UIPlaying.Instance.adviceIndex] == ToolFunMgr.ToolType.Tweezers)
            {
                UIPlaying.Instance.adviceIndex++;
            }
        }
    }

    int ForeignBodyLeft()
    {
        int num = 0;
        Transform woundContainer = SelectTool.Instance.knifeWoundContainer.transform;
        for (int i = 0; i < woundContainer.childCount; i++)
        {
            KnifeWoundMgr woundMgr = woundContainer.GetChild(i).GetComponent<KnifeWoundMgr>();
            if (woundMgr != null)
            {
                num += woundMgr.forignBodyNum;
            }
        }
        return num;
    }
}
