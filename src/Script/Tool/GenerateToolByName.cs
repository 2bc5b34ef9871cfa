using UnityEngine;

public class GenerateToolByName : MonoBehaviour
{
    public string toolName;
    public MeshRenderer[] renderGos;
    private int index;
    private bool isEnabled = true;
    public bool IsEnabled
    {
        get { return isEnabled; }
    }

    public bool oldEnableState;

    void Awake()
    {
        this.isEnabled = true;
    }

    void Start()
    {
        this.index = -1;
        SetIfNeedChange();
    }

    public void UpdateEquipState()
    {
        switch (this.toolName)
        {
            case "Knife":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Knife) == true && 
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Knife) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Knife)) == true)
                {
                    this.transform.Find("shoushudao_jin").gameObject.SetActiveRecursively(true);
                    this.transform.Find("shoushudao_bai").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowKnife);
                    this.transform.Find("shoushudao_jin").gameObject.SetActiveRecursively(false);
                    this.transform.Find("shoushudao_bai").gameObject.SetActiveRecursively(true);
                }
                break;
            case "TweezersCutton":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Tweezers) == true &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Tweezers) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Tweezers)) == true)
                {
                    this.transform.Find("niezi_lan").gameObject.SetActiveRecursively(true);
                    this.transform.Find("niezi_zhi").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowTweezers);
                    this.transform.Find("niezi_lan").gameObject.SetActiveRecursively(false);
                    this.transform.Find("niezi_zhi").gameObject.SetActiveRecursively(true);
                }
                break;
            case "Bandage":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Bandage) == true &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Bandage) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Bandage)) == true)
                {
                    this.transform.Find("blue").gameObject.SetActiveRecursively(true);
                    this.transform.Find("white").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowBandage);
                    this.transform.Find("blue").gameObject.SetActiveRecursively(false);
                    this.transform.Find("white").gameObject.SetActiveRecursively(true);
                }
                break;
            case "Spray":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Spray) == true &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.Spray) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.Spray)) == true)
                {
                    this.transform.Find("Blue").gameObject.SetActiveRecursively(true);
                    this.transform.Find("Gray").gameObject.SetActiveRecursively(false);
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowSpray);
                    this.transform.Find("Blue").gameObject.SetActiveRecursively(false);
                    this.transform.Find("Gray").gameObject.SetActiveRecursively(true);
                }
                break;
            case "Syrine":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.NeedleA) == true &&
                    (DataManager.Instance.GetToolNum(DataManager.ShopToolType.NeedleA) > 0 || DataManager.Instance.IsToolUsed(DataManager.ShopToolType.NeedleA)) == true)
                {
                    if (DataManager.Instance.IsLowPerformance == false)
                    {
                        this.transform.GetChild(0).Find("blue").gameObject.SetActiveRecursively(true);
                        this.transform.GetChild(0).Find("gray").gameObject.SetActiveRecursively(false);
                    }
                }
                else
                {
                    DataManager.Instance.SetToolEquipped(DataManager.ShopToolType.LowSyrine);
                    if (DataManager.Instance.IsLowPerformance == false)
                    {
                        this.transform.GetChild(0).Find("blue").gameObject.SetActiveRecursively(false);
                        this.transform.GetChild(0).Find("gray").gameObject.SetActiveRecursively(true);
                    }
                }
                break;
            default:
                break;
        }
    }

    public void SetIfNeedChange()
    {
        switch (this.toolName)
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
                SelectTool.Instance.SetStateIfIn += new SelectTool.ToolDelegate(this.SetCurToolStateIfIn);
                SelectTool.Instance.SetStateIfOut += new SelectTool.ToolDelegate(this.SetCurToolStateIfOut);
                break;
            default:
                break;
        }
    }

    private void FindIndexInToolList()
    {
        if (this.index > 0 || SelectTool.Instance == null)
        {
            return;
        }

        for (int i = 0; i < SelectTool.Instance.toolList.Count; i++)
        {
            if (SelectTool.Instance.toolList[i] == this.gameObject)
            {
                this.index = i;
                break;
            }
        }
    }

    private void SetToolRenderAlpha(float alpha)
    {
        if (this.renderGos == null)
        {
            return;
        }

        for (int i = 0; i < this.renderGos.Length; i++)
        {
            if (this.renderGos[i].materials.Length > 1)
            {
                for (int j = 0; j < this.renderGos[i].materials.Length; j++)
                {
                    this.renderGos[i].materials[j].SetFloat("_Alpha", alpha);
                }
            }
            else
            {
                this.renderGos[i].material.SetFloat("_Alpha", alpha);
            }
        }
    }

    private void SetCurToolStateIfIn()
    {
        FindIndexInToolList();
        if (this.index < 0)
        {
            return;
        }

        switch (this.toolName)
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

    public void SetToolState(bool enabled)
    {
        FindIndexInToolList();

        if (enabled == true)
        {
            SetToolRenderAlpha(1.0f);
            UIPlaying.Instance.EnableSelectToolBtn(this.index);
        }
        else
        {
            SetToolRenderAlpha(0.3f);
            UIPlaying.Instance.DisableSelectToolBtn(this.index);
        }
        this.isEnabled = enabled;
    }

    private void SetCurToolStateIfOut()
    {
        FindIndexInToolList();
        if (this.index < 0)
        {
            return;
        }

        switch (this.toolName)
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
