/*
 * Wires this object's ButtonBase so that each accepted click adds one to DataManager's EnergyNum.
 */
using UnityEngine;

public class AddEnergy : MonoBehaviour {

    void Start()
    {
        ButtonBase btn = gameObject.GetComponent<ButtonBase>();
        btn.OnClick = OnBtnClick;
        btn.Init();
    }

    void OnBtnClick(ButtonBase btnBase)
    {
        DataManager.Instance.EnergyNum++;
    }
}
