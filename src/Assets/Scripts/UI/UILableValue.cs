/*
 * Shows a slider's value as a one-decimal percentage and eases the slider down toward a static
 * target shared by all instances.
 */
using UnityEngine;

public class UILableValue : MonoBehaviour {
    public GameObject front;
    public static UISlider slider;
    UILabel label;
    public static float tarValue;
    float curValue;
    float t;
	// Use this for initialization
	void Start () {
        slider = front.GetComponent<UISlider>();
        label = gameObject.GetComponent<UILabel>();
        t = 0;
        tarValue = slider.value;
	}
	
	public void ValueChange () {

        // Value 0.4567 becomes 456, shown as "45.6%".
        label.text =  ((int)(slider.value * 1000))/10 + "." + ((int)(slider.value * 1000))%10 + "%";
        if (slider.value < 0.01f)
        {
            slider.alpha = 0f;
            slider.value = 0f;
        }
	}
    void Update()
    {
        if (tarValue + 0.001f < slider.value)
        {
            // Only downward moves animate, from the value held when the descent began, with t
            // growing 1.5 per second, about two-thirds of a second in all.
            slider.value = Mathf.Lerp(curValue, tarValue, (t += Time.deltaTime * 1.5f));
        }
        else
        {
            curValue = slider.value;
            t = 0;
        }
    }
}
