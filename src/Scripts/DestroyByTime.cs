/*
 * Fades the _MainColor alpha of its mesh, or of its first child's mesh when it has children, from
 * 1 to 0 over one second, then destroys the object. Start overwrites destroyTime with 1, so at
 * 0.25 s in the alpha is 0.75.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour {
	public float destroyTime;
	float startTime;
	Material mat;
	Color woundCol;
	// Use this for initialization
	void Start () {
		destroyTime = 1f;
		startTime = Time.time;
		if(transform.childCount > 0)
			mat = gameObject.transform.GetChild(0).GetComponent<MeshRenderer>().material;
		else 
			mat = transform.GetComponent<MeshRenderer>().material;
		woundCol = mat.GetColor("_MainColor");
	}
	// Update is called once per frame
	void Update () {
		if (Time.time - startTime > destroyTime) {
			Destroy(gameObject);
		} else {
			woundCol.a = 1.0f - (Time.time - startTime) / destroyTime;
			mat.SetColor("_MainColor",woundCol);
		}
	}
}
