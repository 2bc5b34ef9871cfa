/*
 * Keeps the current touch count in a static field. The count resets to zero when there are no
 * touches and follows multi-touch counts at once; for a single new touch, it takes the count only
 * 0.05 seconds after the touch began.
 */
using UnityEngine;

public class TouchNumber : MonoBehaviour
{
    public static int touchCount;

    private float time;
    void Start()
    {
        touchCount = 0;
        time = -1;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 0)
        {
            touchCount = 0;
        }
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                time = Time.time;
            }
        }
        else if (Input.touchCount > 1)
        {
            touchCount = Input.touchCount;
        }

        if (time > 0 && Time.time - time > 0.05)
        {
            touchCount = Input.touchCount;
            time = -1;
        }
    }
}
