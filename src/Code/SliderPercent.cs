/*
 * When UpdateValue is called, shows a slider's value on this label as a bold percentage rounded to
 * the nearest whole number, so 0.456 reads 46%.
 */
using UnityEngine;

public class SliderPercent : MonoBehaviour {

    public GameObject slider;

    UISlider uiSlider;

    UILabel uiLabel;
	// Use this for initialization
	void Start () 
    {
        uiSlider = slider.GetComponent<UISlider>();
        uiLabel = this.gameObject.GetComponent<UILabel>();
	}
	
    public void UpdateValue()
    {
        uiSlider = slider.GetComponent<UISlider>();
        uiLabel = this.gameObject.GetComponent<UILabel>();
        int tmpP = (int)Mathf.Round(uiSlider.value * 100f);
        uiLabel.text = "[b]" + tmpP + '%'; 
    }
}
