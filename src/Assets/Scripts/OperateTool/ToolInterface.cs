using UnityEngine;

// Base of every surgical tool script (KnifeFunc, Saw, ElecSaw, Hammer, Drill, LazerFunc, NeedleFunc, BandageFunc,
// RetractorFunc, HeartTool, ChuChan, TweezersCutton, Adrenaline). ToolFunMgr calls ToolBegin once when the tool is
// picked, then ToolFunction and ToolSelfFunction every frame; a tool judges its stroke with CheckOperate.
public class ToolInterface : MonoBehaviour
{
    //layers the tool works on (raycast mask)
    protected LayerMask toolOperateLayer;

    //"may lose health once": a tool that judges every frame while the finger is down (the saws) sets it in ToolBegin,
    //then a right and a wrong operation each cost health only once for this tool; when false every judgement counts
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

    //a right operation costs what RightOptPunish takes; otherwise a bad one costs what WrongOptPunish takes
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

    //a point of the tool model seen by the tool camera (cam1) -> the ray of the main camera (cam2) through the same
    //screen point, so the tool works on what lies under its tip on the screen
    protected Ray ChangeRayFromCam1ToCam2(Camera cam1, Camera cam2, Vector3 pos)
    {
        Vector3 screenPos = cam1.WorldToScreenPoint(pos);
        screenPos.z = 0;
        return cam2.ScreenPointToRay(screenPos);
    }
}
