/*
 * Fades a line from opaque to clear over two seconds, then destroys the parent object. The line is
 * white when isMedicine is set and black otherwise, and the alpha is written into the _MainColor
 * of meshFilter's material, so at one second it is 0.5.
 */
using UnityEngine;

public class DestroyLazerBlackLine : MonoBehaviour {
	public bool isMedicine;
	public float destroyTime;
	public MeshFilter meshFilter;
	float startTime;
	float curTimeInterval;
	Color lineColor;
	// Use this for initialization
	void Start () {	
		destroyTime = 2f;
		startTime = Time.time;
		if (isMedicine)
			lineColor = Color.white;
		else
			lineColor = Color.black;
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
			lineColor.a =1.0f-curTimeInterval/destroyTime;
			meshFilter.renderer.material.SetColor("_MainColor",lineColor);
			return;
		}
	}
}
