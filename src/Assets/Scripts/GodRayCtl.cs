/*
 * Every bombInterval seconds, plays this object's animation and a boom sound, then a dust sound
 * dustDelay later. GodRayStop halts this for good and hides the renderer.
 */
using UnityEngine;

public class GodRayCtl : MonoBehaviour
{
    public float bombInterval = 10f;
    public float dustDelay = 0.5f;

    bool isStop;
    float bombTime;

    void Start()
    {
        isStop = false;
        bombTime = 0;
    }

    void Update()
    {
        if (isStop)
            return;

        // With the defaults the boom comes at 10 s and the dust at 10.5 s, and the count starts
        // again from zero.
        bombTime += Time.deltaTime;
        if (bombTime < bombInterval)
            return;

        bombTime = 0;
        if (animation != null)
            animation.Play();
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Boom);
        Invoke("FallDust", dustDelay);
    }

    void FallDust()
    {
        // A dust call already pending when GodRayStop runs stays silent.
        if (isStop)
            return;
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Dust);
    }

    public void GodRayStop()
    {
        isStop = true;
        if (animation != null)
            animation.Stop();
        if (renderer != null)
            renderer.enabled = false;
        AudioManager.Instance.StopSound(AudioManager.AudioType.S_Boom);
        AudioManager.Instance.StopSound(AudioManager.AudioType.S_Dust);
    }
}
