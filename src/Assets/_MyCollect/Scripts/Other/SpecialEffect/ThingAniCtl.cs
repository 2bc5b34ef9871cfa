/*
 * Drives this object's Animation in response to CamAniCtl events, subscribing in Start and
 * unsubscribing in OnDestroy. The four turn handlers share one pattern: detach the first child,
 * set the parent's yaw to 0, -90, 90 or 180, re-attach the child, and play the "TurnLeft" clip
 * from the start, so a single clip serves all four headings. Bump plays the same clip from 2.6
 * seconds and blocks StopAni, which only stops a clip started by a turn.
 */
using UnityEngine;

public class ThingAniCtl : MonoBehaviour
{
    public float turnLeftTime;
    /// <summary>
    /// Set true by PlayTurnAni and false by Bump; StopAni acts only while it is true.
    /// </summary>
    bool canStop;
	// Use this for initialization
    void Start()
    {
        canStop = false;
        CamAniCtl.Instance.BumpAni += Bump;
        CamAniCtl.Instance.BrakeAni += Brake;
        CamAniCtl.Instance.ShakeAni += Shake;
        CamAniCtl.Instance.TurnRightAni += TurnRight;
        CamAniCtl.Instance.TurnLeftAni += TurnLeft;
        CamAniCtl.Instance.AcceleratAni += Accelerate;
   }

    public void StopAni()
    {
        if (!canStop)
        {
            return;
        }
        animation.Stop();
    }

    public void TurnLeft()
    {

        GameObject parentGO = transform.parent.gameObject;
        // The first child is taken off during the rotation so that it keeps its world pose, then
        // put back under this object.
        GameObject camGO = transform.GetChild(0).gameObject;
        camGO.transform.parent = null;
        // The heading comes only from the parent's yaw, here 0 degrees. Brake uses -90, Accelerate
        // 90 and TurnRight 180.
        parentGO.transform.eulerAngles = Vector3.zero;
        transform.parent = parentGO.transform;
        camGO.transform.parent = transform;
        PlayTurnAni();
    }
	
    public void Shake()
    {
        animation.Play("Shake");
    }

    void PlayTurnAni()
    {
        animation["TurnLeft"].time = 0;
        animation["TurnLeft"].speed = 1;
        animation.Play("TurnLeft");
        canStop = true;
    }

    public void Bump()
    {
        // Starts the turn clip 2.6 seconds in and marks it as one StopAni must not stop.
        animation["TurnLeft"].time = 2.6f;
        animation["TurnLeft"].speed = 1;
        animation.Play("TurnLeft");
        canStop = false;
    }

    public void Brake()
    {
        GameObject parentGO = transform.parent.gameObject;
        GameObject camGO = transform.GetChild(0).gameObject;
        camGO.transform.parent = null;
        parentGO.transform.eulerAngles = Vector3.up * -90;
        transform.parent = parentGO.transform;
        camGO.transform.parent = transform;
        PlayTurnAni();
    }

    public void Accelerate()
    {
        GameObject parentGO = transform.parent.gameObject;
        GameObject camGO = transform.GetChild(0).gameObject;
        camGO.transform.parent = null;
        parentGO.transform.eulerAngles = Vector3.up * 90;
        transform.parent = parentGO.transform;
        camGO.transform.parent = transform;
        PlayTurnAni();
    }

    public void TurnRight()
    {
        GameObject parentGO = transform.parent.gameObject;
        GameObject camGO = transform.GetChild(0).gameObject;
        camGO.transform.parent = null;
        parentGO.transform.eulerAngles = Vector3.up * 180;
        transform.parent = parentGO.transform;
        camGO.transform.parent = transform;
        PlayTurnAni();
    }

    void OnDestroy()
    {
        // Unsubscribing is skipped when CamAniCtl is already gone, for example on scene teardown.
        if (CamAniCtl.Instance == null)
        {
            return;
        }
        CamAniCtl.Instance.BumpAni -= Bump;
        CamAniCtl.Instance.BrakeAni -= Brake;
        CamAniCtl.Instance.ShakeAni -= Shake;
        CamAniCtl.Instance.TurnRightAni -= TurnRight;
        CamAniCtl.Instance.TurnLeftAni -= TurnLeft;
        CamAniCtl.Instance.AcceleratAni -= Accelerate;
    }
}
