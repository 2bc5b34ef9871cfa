/*
 * Blinks this object's sprite by toggling its enabled flag whenever more than 0.3 seconds have
 * passed since the last toggle.
 */
using UnityEngine;

public class NotifyFlash : MonoBehaviour
{
    UISprite uiSprite;

    private float flashInterval;

    private float time;

    void Start()
    {
        uiSprite = this.gameObject.GetComponent<UISprite>();
        time = 0;
        flashInterval = 0.3f;
    }

    void Update()
    {
        if (Time.time - time > flashInterval)
        {
            time = Time.time;
            uiSprite.enabled = !uiSprite.enabled;
        }

    }
}
