/*
 * Binds a stitch object to its parent's KnifeWoundMgr and destroys itself if there is none; on
 * disable it clears the manager's changed flag and decrements sutureInt.
 */
using UnityEngine;

public class OnNeedleCollide : MonoBehaviour {
    private KnifeWoundMgr woundMgrScript;
    public int index;
	// Use this for initialization
	void Start () {
        woundMgrScript = transform.parent.GetComponent<KnifeWoundMgr>();
        if (woundMgrScript == null)
        {
            Destroy(gameObject);
        }
	}
	
    private void OnDisable()
    {
        if (woundMgrScript == null)
        {
            return;
        }
        woundMgrScript.changed = false;
        woundMgrScript.sutureInt--;
    }
}
