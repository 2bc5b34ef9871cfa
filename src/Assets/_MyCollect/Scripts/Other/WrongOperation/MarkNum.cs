/*
 * Winds an effect down over stopTime seconds, lowering its particle emission and reducing
 * UIPlaying.LoseHealthVal as the stopped part of num grows.
 */
using UnityEngine;

public class MarkNum : MonoBehaviour
{
    public float num;
    public bool isHammer;
    public float ceof = 1f;

    public float stopTime = 2f;
    public float fullEmissionRate = 10f;

    private int stoppedNum;
    private int lastSetFrame = -1;

    public float StoppedNum
    {
        get { return num * (1f - ceof); }
    }

    public void SetCeof()
    {
        // At most one step per frame, so several calls in one frame do not speed it up.
        if (ceof <= 0f || lastSetFrame == Time.frameCount)
        {
            return;
        }
        lastSetFrame = Time.frameCount;

        ceof -= Time.deltaTime / stopTime;
        if (ceof < 0f)
        {
            ceof = 0f;
        }

        ParticleSystem ps = particleSystem;
        if (ps != null)
        {
            if (ceof <= 0f)
            {
                ps.enableEmission = false;
            }
            else
            {
                ps.emissionRate = fullEmissionRate * ceof;
            }
        }

        // For example, num 5 and ceof 0.5 give 2.5, which rounds to 2; only the rise since the
        // last change is subtracted.
        int stopped = Mathf.RoundToInt(StoppedNum);
        if (stopped > stoppedNum && UIPlaying.Instance != null)
        {
            UIPlaying.Instance.LoseHealthVal -= stopped - stoppedNum;
            stoppedNum = stopped;
        }
    }
}
