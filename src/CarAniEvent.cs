/*
 * Publishes buildingGo statically on Awake and forwards the animation-finished call to
 * OperationCamMov.
 */
using UnityEngine;

public class CarAniEvent : MonoBehaviour
{
    public static GameObject building;

    public GameObject buildingGo;

    void Awake()
    {
        building = buildingGo;
    }

    public void CarAniFinish()
    {
        OperationCamMov.Instance.StartAniFinish();
    }
}
