/*
 * Spins its object about axis at speed degrees per second, in local space.
 */
using UnityEngine;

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
