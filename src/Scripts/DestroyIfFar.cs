using UnityEngine;

public class DestroyIfFar : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// Objects that fall below y = -100 are removed.
		if (transform.position.y < -100f) {
			Destroy(gameObject);
		}
	}
}
