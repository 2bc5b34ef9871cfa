/*
 * Fits the loading screen to the display's aspect, plays the heart's scale tween and hides the
 * feature view.
 */
using UnityEngine;

public class UILoading : UIPanelFunc 
{
	private TweenScale tweenScale;
	public GameObject heart;

	// Use this for initialization
	void Start () 
	{
        PanelScreenAdapt(gameObject);
		tweenScale = heart.GetComponent<TweenScale>();
		tweenScale.PlayForward();

		Platform.HideFeatureView();
	}
}
