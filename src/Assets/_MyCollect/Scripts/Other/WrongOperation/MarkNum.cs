using UnityEngine;

// On each blood blob (the "WrongOptBlood" prefab, a ParticleSystem) that a bleeding cut or blow leaves inside the
// body, under WrongBloodMgr. num is the bleeding it added to UIPlaying.LoseHealthVal; spraying the styptic on it
// (WrongBloodMgr.SetSprayPos -> SetCeof) stops it bit by bit: ceof is the share still bleeding, 1 to 0.
public class MarkNum : MonoBehaviour
{
    public float num;
    //made by the hammer or the drill, not by the scalpel
    public bool isHammer;
    public float ceof = 1f;

    //seconds of spraying that stop a blob
    public float stopTime = 2f;
    //emission of a blob that bleeds fully (WrongBloodMgr.ResetBloodParticle puts it back to this)
    public float fullEmissionRate = 10f;

    //bleeding taken off LoseHealthVal so far
    private int stoppedNum;
    private int lastSetFrame = -1;

    //how much of num has been stopped
    public float StoppedNum
    {
        get { return num * (1f - ceof); }
    }

    public bool IsStopped
    {
        get { return ceof <= 0f; }
    }

    //one frame of spraying on this blob
    public void SetCeof()
    {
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

        int stopped = Mathf.RoundToInt(StoppedNum);
        if (stopped > stoppedNum && UIPlaying.Instance != null)
        {
            UIPlaying.Instance.LoseHealthVal -= stopped - stoppedNum;
            stoppedNum = stopped;
        }
    }
}
