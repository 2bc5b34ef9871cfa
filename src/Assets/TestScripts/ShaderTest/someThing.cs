using UnityEngine;

public class someThing : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
   
	// Update is called once per frame
	void Update () {
        // Rewrites the rotation every frame, so any other change to it is undone.
        transform.localEulerAngles = new Vector3(100, 0, 0);
	}
   
}
