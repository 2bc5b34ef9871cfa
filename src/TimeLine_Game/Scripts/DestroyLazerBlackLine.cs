using UnityEngine;

public class DestroyLazerBlackLine : MonoBehaviour {
	public bool isMedicine;
	public float destroyTime;
	public MeshFilter meshFilter;
	float startTime;
	float curTimeInterval;
	Color blackColor;
	// Use this for initialization
	void Start () {	
		destroyTime = 2f;
		startTime = Time.time;
		if (isMedicine)
			blackColor = Color.white;
		else
			blackColor = Color.black;
	}
	// Update is called once per frame
	void Update(){
		curTimeInterval=Time.time - startTime;
		if(curTimeInterval > destroyTime)
		{
			Destroy(transform.parent.gameObject);
			return;
		}
		else
		{
			blackColor.a =1.0f-curTimeInterval/destroyTime;
			meshFilter.renderer.material.SetColor("_MainColor",blackColor);
			return;
		}
	}
}
