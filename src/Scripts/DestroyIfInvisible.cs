using UnityEngine;

public class DestroyIfInvisible : MonoBehaviour {
	private Renderer meshRenderer;

	// Use this for initialization
	void Start () {
		meshRenderer = gameObject.GetComponent<Renderer>();
		if(meshRenderer == null) {
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Checked only every 100th frame, so an invisible object may linger up to 100 frames.
		if (Time.frameCount % 100 != 0)
			return;
		if(!meshRenderer.isVisible || transform.position.y < -100) {
			Destroy(gameObject);
		}
	}
}
