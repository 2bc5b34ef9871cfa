/*
 * Stretches a panel horizontally to match the screen aspect, hides the platform feature view and
 * loads the Loading scene at once.
 */
using UnityEngine;

public class FakeLoading : MonoBehaviour {

    public GameObject panel;

	// Use this for initialization
	void Start () 
    {
        AdaptScreen();
        Platform.HideFeatureView();
        Application.LoadLevel("Loading");

	}

    void AdaptScreen()
    {
        float realAspect = (Screen.width * 1.0f) / Screen.height;
        float initAspect = 0.6f;

        panel.transform.localScale = new Vector3(realAspect / initAspect, 1, 1);
    }

}
