/*
 * Relays six camera moves to whatever subscribed to the matching events: each public method
 * invokes its event, or does nothing when none is subscribed. The first instance to wake becomes
 * the static Instance.
 */
using UnityEngine;

public class CamAniCtl : MonoBehaviour
{
    public delegate void AniDelegate();

    public static CamAniCtl Instance;

    public event AniDelegate BumpAni;
    public event AniDelegate BrakeAni;
    public event AniDelegate ShakeAni;
    public event AniDelegate TurnRightAni;
    public event AniDelegate TurnLeftAni;
    public event AniDelegate AcceleratAni;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void Bump()
    {
        if (BumpAni != null)
            BumpAni();
    }

    public void Brake()
    {
        if (BrakeAni != null)
            BrakeAni();
    }

    public void Shake()
    {
        if (ShakeAni != null)
            ShakeAni();
    }

    public void TurnRight()
    {
        if (TurnRightAni != null)
            TurnRightAni();
    }

    public void TurnLeft()
    {
        if (TurnLeftAni != null)
            TurnLeftAni();
    }

    public void Accelerate()
    {
        if (AcceleratAni != null)
            AcceleratAni();
    }
}
