/*
 * Grows the scale over GrowTime, which is set to 4 seconds. At 2 seconds x is 2.5, z is capped at
 * 3.75 and y stays at 5; once full size is passed, the scale is pinned at 5 and the component
 * removes itself.
 */
using UnityEngine;

public class SmokeGrow : MonoBehaviour
{
    public float GrowTime;
    float startTime;

    // Use this for initialization
    void Start()
    {
        GrowTime = 4;
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        float ceof = ((Time.time - startTime) / GrowTime) * 5;
        if (ceof > 5)
        {
            transform.localScale = Vector3.one * 5f;
            Destroy(this);
        }
        else
        {
            transform.localScale = new Vector3(Mathf.Min(5, ceof), 5, Mathf.Min(5, ceof * 1.5f));
        }
    }
}
