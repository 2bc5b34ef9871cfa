using UnityEngine;

// On every tool prefab (Resources "Tools/<name>"), disabled there: SelectTool enables it on the picked copy. It then
// drives the tool script (ToolInterface) of its object: ToolBegin once, ToolFunction and ToolSelfFunction each frame
// while the object is SelectTool's current tool. The tool box models carry the same scripts with it left disabled.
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

    //the sibling Start functions have run before the first Update, so ToolBegin is called there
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
            hasBegun = true;
            toolScript.ToolBegin();
        }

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
            return true;
        }
        return SelectTool.Instance.curTool == gameObject;
    }

    //icon sprite of a tool for the advice bubble (the shop icons for the shop tools)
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
