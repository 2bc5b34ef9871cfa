/*
 * Runs the loading screen. Start clears the UI panels, hides the platform views, stops all audio,
 * pulses a heart tween and launches the LoadScence coroutine for UIManager's loadLevel. The
 * coroutine loads that scene asynchronously and moves this sprite's fill amount toward the load
 * progress.
 */
using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour
{
    public GameObject panel;
    public TweenScale heartTween;

    UISprite scrollBar;
    float ceof;
    
    float t = 1f;


	// Use this for initialization
	void Start () 
    {
        scrollBar = this.gameObject.GetComponent<UISprite>();
        scrollBar.fillAmount = 0;
        StartCoroutine(LoadScence(UIManager.Instance.loadLevel));

        AdaptScreen();

        UIManager.Instance.ClearAllUIPanel();
        Platform.HideFeatureView();
        Platform.HideFullScreenSmall();
        heartTween.from = Vector3.one;
        heartTween.to = Vector3.one * 1.2f;
        heartTween.style = UITweener.Style.PingPong;
        heartTween.ResetToBeginning();
        heartTween.PlayForward();
        
        AudioManager.Instance.StopAllMusics();
        AudioManager.Instance.StopAllSounds();
	}

    void AdaptScreen()
    {
        float realAspect = (Screen.width * 1.0f) / Screen.height;
        float initAspect = 0.6f;

        panel.transform.localScale = new Vector3(realAspect / initAspect, 1, 1);
    }

    IEnumerator LoadScence(int scene)
    {
        yield return new WaitForEndOfFrame();
        AsyncOperation op = Application.LoadLevelAsync(scene);

        float displayPercent = 0;
        int tarPercent = 0;
        while (!op.isDone)
        {
            tarPercent = (int)(op.progress * 100);
            // This inner loop does not yield, so the fill reaches the target within one frame, in
            // steps of fixedDeltaTime times 5; with a 0.02 fixed step, each step adds 0.1 percent.
            while (displayPercent < tarPercent)
            {
                displayPercent += Time.fixedDeltaTime * 5;
                SetLoadingPercent((int)displayPercent);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    void SetLoadingPercent(int percent)
    {
        percent = Mathf.Clamp(percent, 0, 100);
        scrollBar.fillAmount = percent * 0.01f;
    }
}
