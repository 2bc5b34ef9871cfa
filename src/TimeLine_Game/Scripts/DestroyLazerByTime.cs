using UnityEngine;

public class DestroyLazerByTime : MonoBehaviour {

	public float destroyTime;
	float startTime;
	float t;
	// Use this for initialization
	void Start () {
		destroyTime = 1f;
		t = 0.0f;
		startTime = Time.time;
		
	}
	
	// Update is called once per frame
	void Update () {
		//DestroyByTime
		if (Time.time - startTime > destroyTime) {
			Destroy(gameObject);
		} else {
			//現在のLazerの位置
			transform.localPosition=new Vector3(0,1,0) - new Vector3(0,1,0) * t;
			transform.particleSystem.startSize=transform.localPosition.y * 3;			
			
			
			t += Time.deltaTime;
			if (t > 1.0f) {
				t = 1.0f;	
			}
		}
	}
}
