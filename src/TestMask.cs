using UnityEngine;

// On the main camera: the switch of the swirl mask (OperationCamMov.maskGo) shown when the camera gets into the body;
// OperationCamMov shows the mask only while this is enabled.
public class TestMask : MonoBehaviour
{
}
