/*
 * Lets a single touch push this object around. Start makes sure it has a Rigidbody, and each frame
 * a touch whose ray hits it on layer 14 adds a force opposite to the finger's movement in the x-z
 * plane, scaled by 10.
 */
using UnityEngine;

public class CanBeMovedByFinger : MonoBehaviour {
	private Ray ray;
	private RaycastHit hit;
	private Vector3 oldPos;
	void Start(){
		if(gameObject.GetComponent<Rigidbody>()==null){
			gameObject.AddComponent<Rigidbody>();
		}
	}
	void Update () {
		if(UIPlaying.Instance.CanToolUsed && Input.touchCount==1){
			ray=Camera.mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
			if(Physics.Raycast(ray,out hit,100,1<<14)){
				if(hit.transform==this.transform){
					Vector3 deltaPos=Input.GetTouch(0).deltaPosition;
					transform.rigidbody.AddForce((-Vector3.right*deltaPos.x+-Vector3.forward*deltaPos.y)*10);
				}
			}
		}
	}
}
