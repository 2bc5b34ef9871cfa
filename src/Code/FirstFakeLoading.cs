/*
 * Fills a slider over five seconds of play time and starts loading MainUI asynchronously once the
 * slider passes 0.8; updates stop after 0.99.
 */
using UnityEngine;

public class FirstFakeLoading : MonoBehaviour
{

    private float m_FakeLoadingTime;
    private float m_StartTime;

    public UISlider slider;

    float curTime;


    bool doOnece;
	// Use this for initialization
	void Start () 
    {
        
        slider.value = 0;
        m_FakeLoadingTime = 5;
        curTime = 0;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (slider.value > 0.99f)
        {
            return;
        }
        // The isLoadingLevel check keeps the load from being requested again on later frames while
        // one is already in progress.
        if (!Application.isLoadingLevel)
        {
            if (slider.value > 0.8f)
            {
                Application.LoadLevelAsync("MainUI");
            }
        }
	    curTime += Time.deltaTime;
        slider.value = curTime / m_FakeLoadingTime;
	}
}
