/*
 * Runs the operating tool this object carries, but only while it is SelectTool's current tool or
 * while no tool is chosen. Each frame it finds the ToolInterface on the same object, calls
 * ToolBegin the first time through, moves the tool with ToolMove when that is enabled, and then
 * calls ToolFunction and ToolSelfFunction.
 */
using UnityEngine;

public class ToolFunMgr : MonoBehaviour
{
    public enum ToolType
    {
        TweezersCutton,
        Syringe,
        Knife,
        Retractor,
        Hammer,
        Lazer,
        Spray,
        Heart,
        Needle,
        Bandage,
        Tweezers
    }

    public ToolType curType;

    private ToolInterface toolScript;
    private bool hasBegun;

    void Update()
    {
        if (!IsCurrentTool())
        {
            return;
        }

        if (toolScript == null)
        {
            toolScript = GetComponent<ToolInterface>();
            if (toolScript == null)
            {
                return;
            }
        }

        if (!hasBegun)
        {
            // hasBegun is never cleared here, so ToolBegin runs once for this component.
            hasBegun = true;
            toolScript.ToolBegin();
        }

        // Moving first lets this frame's tool code work from the new position; ToolMove's own
        // Update then skips, because the tool has already moved this frame.
        ToolMove moveScript = GetComponent<ToolMove>();
        if (moveScript != null && moveScript.enabled)
        {
            moveScript.FollowFinger();
        }

        toolScript.ToolFunction();
        toolScript.ToolSelfFunction();
    }

    bool IsCurrentTool()
    {
        if (SelectTool.Instance == null || SelectTool.Instance.curTool == null)
        {
            // With nothing selected, every object with this script counts as current.
            return true;
        }
        return SelectTool.Instance.curTool == gameObject;
    }

    /// <summary>
    /// Maps each tool type to a fixed name string; a value outside the switch gets string.Empty.
    /// </summary>
    public static string GetToolNameByType(ToolType type)
    {
        switch (type)
        {
            case ToolType.TweezersCutton:
                return "haimianqian_01";
            case ToolType.Syringe:
                return "mazuizhen";
            case ToolType.Knife:
                return "shoushudao_01";
            case ToolType.Retractor:
                return "qiankaiqi";
            case ToolType.Hammer:
                return "chuizi";
            case ToolType.Lazer:
                return "jiguang";
            case ToolType.Spray:
                return "penhu";
            case ToolType.Heart:
                return "xinzang";
            case ToolType.Needle:
                return "zhen";
            case ToolType.Bandage:
                return "shabu_01";
            case ToolType.Tweezers:
                return "niezi";
        }
        return string.Empty;
    }
}
