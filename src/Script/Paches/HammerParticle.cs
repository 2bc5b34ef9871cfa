/*
 * A short-lived hit effect: on each enable it shows either the bone or the flesh child effect,
 * chosen by isHittingBone. It destroys its object lifeTime seconds later.
 */
using UnityEngine;

public class HammerParticle : MonoBehaviour
{
    public bool isHittingBone;
    public GameObject boneEffect;
    public GameObject fleshEffect;
    public float lifeTime = 1f;

    private float startTime;

    void OnEnable()
    {
        // Children named Bone and Flesh fill in effects left unassigned; a missing child gives
        // null, which ShowEffect ignores.
        if (boneEffect == null)
        {
            boneEffect = FindChild("Bone");
        }
        if (fleshEffect == null)
        {
            fleshEffect = FindChild("Flesh");
        }

        ShowEffect(boneEffect, isHittingBone);
        ShowEffect(fleshEffect, !isHittingBone);

        // The timer restarts on every enable.
        startTime = Time.time;
    }

    GameObject FindChild(string childName)
    {
        Transform child = transform.Find(childName);
        return child != null ? child.gameObject : null;
    }

    static void ShowEffect(GameObject effect, bool show)
    {
        if (effect == null)
        {
            return;
        }
        effect.SetActive(show);
        ParticleSystem ps = effect.GetComponent<ParticleSystem>();
        if (ps != null)
        {
            ps.enableEmission = show;
        }
    }

    void Update()
    {
        if (Time.time - startTime > lifeTime)
        {
            Destroy(gameObject);
        }
    }
}
