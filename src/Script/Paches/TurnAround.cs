using UnityEngine;

// On the power saw's blade (ElecSaw.turnScript, enabled in ToolBegin): spins it while enabled.
public class TurnAround : MonoBehaviour
{
    public Vector3 axis = Vector3.forward;
    //degrees per second
    public float speed = 1080f;

    void Update()
    {
        transform.Rotate(axis * (speed * Time.deltaTime));
    }
}
