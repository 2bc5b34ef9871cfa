using UnityEngine;

public class TestQua : MonoBehaviour {
	Quaternion q1, q2;
	// Use this for initialization
	void Start () {
		q1 = Quaternion.Euler(90, 0, 0);
		q2 = Quaternion.Euler(90, 0, 0);
		// Logs the Euler angles of two identical 90-degree X rotations composed.
		Debug.Log("Test:" + (q1 * q2).eulerAngles);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
