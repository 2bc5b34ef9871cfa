using UnityEngine;

// On the ambulance car whose "AmbulanceCar" clip opens the ambulance scene: holds the building the intro leaves
// behind (OperationCamMov destroys it), and the clip's last event ends the intro.
public class CarAniEvent : MonoBehaviour
{
    public static GameObject building;

    public GameObject buildingGo;

    void Awake()
    {
        building = buildingGo;
    }

    //animation event at the end of "AmbulanceCar".
    public void CarAniFinish()
    {
        OperationCamMov.Instance.StartAniFinish();
    }
}
