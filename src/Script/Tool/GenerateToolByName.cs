/*
 * Ties a tool object, identified by the toolName string, to the tool-selection UI.
 * UpdateEquipState swaps between two child models according to whether the shop version is
 * equipped and either stocked or used. SetToolState dims or enables the tool, and the handlers
 * call it when SelectTool raises its in and out events. Start resets the cached index and
 * subscribes only the listed names to those events. The handlers find this object's index in
 * SelectTool.toolList and pass it to UIPlaying's button calls, and IsEnabled reports the last
 * state that SetToolState set.
 */
using UnityEngine;

public class GenerateToolByName : MonoBehaviour
{
    public string toolName;
    public MeshRenderer[] renderGos;
    /// <summary>
    /// Index of this object in SelectTool.toolList, or -1 until it is found.
    /// </summary>
    private int index;
    private bool isEnabled = true;
    public bool IsEnabled
    {
        get { return isEnabled; }
    }

    public bool oldEnableState;

    void Awake()
    {
        isEnabled = true;
    }

    void Start()
    {
        index = -1;
        SetIfNeedChange();
    }

    /// <summary>
    /// For each known name, the upgraded child is shown when the shop tool is equipped and either
    /// has stock or has been used. Otherwise the low version is marked equipped in DataManager and
    /// the basic child is shown. Unknown names do nothing, and the named children must exist under
    /// this object.
    /// </summary>
    public void UpdateEquipState()
    {
        switch (toolName)
        {
            case "Knife":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Knife) && 
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Knife) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Knife)))
                {
                    transform.Find("shoushudao_jin").gameObject.SetActiveRecursively(true);
                    transform.Find("shoushudao_bai").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowKnife);
                    transform.Find("shoushudao_jin").gameObject.SetActiveRecursively(false);
                    transform.Find("shoushudao_bai").gameObject.SetActiveRecursively(true);
                }
                break;
            case "TweezersCutton":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Tweezers) &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Tweezers) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Tweezers)))
                {
                    transform.Find("niezi_lan").gameObject.SetActiveRecursively(true);
                    transform.Find("niezi_zhi").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowTweezers);
                    transform.Find("niezi_lan").gameObject.SetActiveRecursively(false);
                    transform.Find("niezi_zhi").gameObject.SetActiveRecursively(true);
                }
                break;
            case "Bandage":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Bandage) &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Bandage) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Bandage)))
                {
                    transform.Find("blue").gameObject.SetActiveRecursively(true);
                    transform.Find("white").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowBandage);
                    transform.Find("blue").gameObject.SetActiveRecursively(false);
                    transform.Find("white").gameObject.SetActiveRecursively(true);
                }
                break;
            case "Spray":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Spray) &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Spray) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Spray)))
                {
                    transform.Find("Blue").gameObject.SetActiveRecursively(true);
                    transform.Find("Gray").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowSpray);
                    transform.Find("Blue").gameObject.SetActiveRecursively(false);
                    transform.Find("Gray").gameObject.SetActiveRecursively(true);
                }
                break;
            case "Syrine":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.NeedleA) &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.NeedleA) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.NeedleA)))
                {
                    // On low-performance devices only the equipped state changes, and the syringe
                    // children under the first child are left as they are.
                    if (!DataManager.Instance.IsLowPerformance)
                    {
                        transform.GetChild(0).Find("blue").gameObject.SetActiveRecursively(true);
                        transform.GetChild(0).Find("gray").gameObject.SetActiveRecursively(false);
                    }
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowSyrine);
                    if (!DataManager.Instance.IsLowPerformance)
                    {
                        transform.GetChild(0).Find("blue").gameObject.SetActiveRecursively(false);
                        transform.GetChild(0).Find("gray").gameObject.SetActiveRecursively(true);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each call adds another pair of subscriptions, so Start should stay the only caller to keep
    /// each handler running once per event.
    /// </summary>
    public void SetIfNeedChange()
    {
        switch (toolName)
        {
            case "Retractor":
            case "Tweezers":
            case "ChuChan":
            case "ZZHeart":
            case "Saw":
            case "zhuanlun1":
            case "KidneyLeft":
            case "KidneyRight":
            case "Liver":
            case "Brain":
            case "Stomach":
                SelectTool.Instance.SetStateIfIn += new SelectTool.ToolDelegate(SetCurToolStateIfIn);
                SelectTool.Instance.SetStateIfOut += new SelectTool.ToolDelegate(SetCurToolStateIfOut);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The search is skipped when index is above 0 or SelectTool is missing. A match at index 0 is
    /// searched again on later calls with the same result, and when nothing matches, index stays as
    /// it was.
    /// </summary>
    private void FindIndexInToolList()
    {
        if (index > 0 || SelectTool.Instance == null)
        {
            return;
        }

        for (int i = 0; i < SelectTool.Instance.toolList.Count; i++)
        {
            if (SelectTool.Instance.toolList[i] == gameObject)
            {
                index = i;
                break;
            }
        }
    }

    /// <summary>
    /// Writes _Alpha on every material of each renderer. Reading materials or material gives each
    /// renderer its own instances, so other objects that share the asset are unaffected.
    /// </summary>
    private void SetToolRenderAlpha(float alpha)
    {
        if (renderGos == null)
        {
            return;
        }

        for (int i = 0; i < renderGos.Length; i++)
        {
            if (renderGos[i].materials.Length > 1)
            {
                for (int j = 0; j < renderGos[i].materials.Length; j++)
                {
                    renderGos[i].materials[j].SetFloat("_Alpha", alpha);
                }
            }
            else
            {
                renderGos[i].material.SetFloat("_Alpha", alpha);
            }
        }
    }

    /// <summary>
    /// When the camera moves in, the hand tools are dimmed and the organs are enabled; names not
    /// listed keep their state.
    /// </summary>
    private void SetCurToolStateIfIn()
    {
        FindIndexInToolList();
        if (index < 0)
        {
            return;
        }

        switch (toolName)
        {
            case "Retractor":
            case "ChuChan":
            case "Saw":
            case "zhuanlun1":
                SetToolState(false);
                break;
            case "ZZHeart":
            case "Stomach":
            case "Liver":
            case "KidneyLeft":
            case "KidneyRight":
            case "Brain":
                SetToolState(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Alpha 1.0 with the button enabled, or 0.3 with it disabled. This method does not check
    /// index, so a direct call before a match passes -1 to UIPlaying.
    /// </summary>
    public void SetToolState(bool enabled)
    {
        FindIndexInToolList();

        if (enabled)
        {
            SetToolRenderAlpha(1.0f);
            UIPlaying.Instance.EnableSelectToolBtn(index);
        }
        else
        {
            SetToolRenderAlpha(0.3f);
            UIPlaying.Instance.DisableSelectToolBtn(index);
        }
        isEnabled = enabled;
    }

    /// <summary>
    /// The reverse of the in case. zhuanlun1 is enabled only when the ElecSaw stock is above zero;
    /// otherwise it keeps whatever state it had.
    /// </summary>
    private void SetCurToolStateIfOut()
    {
        FindIndexInToolList();
        if (index < 0)
        {
            return;
        }

        switch (toolName)
        {
            case "Retractor":
                SetToolState(true); 
                break;
            case "ChuChan":
                SetToolState(true); 
                break;
            case "Saw":
                SetToolState(true);
                break;
            case "ZZHeart":
            case "Stomach":
            case "Liver":
            case "Brain":
            case "KidneyLeft":
            case "KidneyRight":
                SetToolState(false);
                break;
            case "zhuanlun1":
                if (DataManager.Instance.GetToolNum(DataManager.ShopToolType.ElecSaw) > 0)
                {
                    SetToolState(true);
                }
                break;
            default:
                break;
        }
    
    }

}
