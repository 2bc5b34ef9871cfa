/*
 * Relays OnHammerHitSth to the assigned Hammer script's OnHammerHit.
 */
using UnityEngine;

public class OnHammerHit : MonoBehaviour {
    public Hammer hammerScript;
    public void OnHammerHitSth()
    {
        hammerScript.OnHammerHit();
    }
}
