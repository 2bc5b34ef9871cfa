/*
 * Base class for operating tools: subclasses fill the empty hooks, and CheckOperate turns their
 * right and bad tests into at most one punishment call, trying the right test first. With
 * canLoseOnece set, each kind punishes only once, tracked by two private flags that are only ever
 * set, never cleared.
 */
using UnityEngine;

public class ToolInterface : MonoBehaviour
{
    protected LayerMask toolOperateLayer;

    //the saws: a right and a wrong operation each cost health once
    protected bool canLoseOnece;

    private bool hasLostOnRight;
    private bool hasLostOnWrong;

    public virtual void ToolBegin()
    {
    }

    public virtual void ToolFunction()
    {
    }

    public virtual void ToolSelfFunction()
    {
    }

    protected virtual bool IsRightOperate()
    {
        return false;
    }

    protected virtual bool IsBadOperate()
    {
        return false;
    }

    protected virtual void RightOptPunish()
    {
    }

    protected virtual void WrongOptPunish()
    {
    }

    protected void CheckOperate()
    {
        if (IsRightOperate())
        {
            if (canLoseOnece && hasLostOnRight)
            {
                return;
            }
            hasLostOnRight = true;
            RightOptPunish();
        }
        else if (IsBadOperate())
        {
            if (canLoseOnece && hasLostOnWrong)
            {
                return;
            }
            hasLostOnWrong = true;
            WrongOptPunish();
        }
    }

    //tool camera point -> main camera ray
    protected Ray ChangeRayFromCam1ToCam2(Camera cam1, Camera cam2, Vector3 pos)
    {
        // Maps the point seen by cam1 to its pixel, then casts a ray from that same pixel through
        // cam2.
        Vector3 screenPos = cam1.WorldToScreenPoint(pos);
        screenPos.z = 0;
        return cam2.ScreenPointToRay(screenPos);
    }
}
