using UnityEngine;

// Added by SelectTool to the picked tool (all but Knife and Saw, which follow the finger on the body themselves):
// the tool model, seen by the tool camera, stays under the finger. RetractorFunc switches it off while it holds a wound.
public class ToolMove : MonoBehaviour
{
    public GameObject toolCam;

    //distance of the model in front of the tool camera, as RetractorFunc places it
    private const float DefaultDepth = 2f;

    private Camera cam;
    private float depth = -1f;
    private int movedFrame = -1;

    void Start()
    {
        FindCamera();
    }

    void FindCamera()
    {
        if (toolCam != null)
        {
            cam = toolCam.GetComponent<Camera>();
            if (cam == null)
            {
                Camera[] cams = toolCam.transform.GetComponentsInChildren<Camera>();
                if (cams.Length > 0)
                {
                    cam = cams[0];
                }
            }
        }
        if (cam == null && SelectTool.Instance != null)
        {
            cam = SelectTool.Instance.toolCamera;
        }
        if (cam != null)
        {
            //keep the depth the model was put at, if it is in front of the camera
            depth = cam.WorldToScreenPoint(transform.position).z;
            if (depth <= 0)
            {
                depth = DefaultDepth;
            }
        }
    }

    void Update()
    {
        FollowFinger();
    }

    //ToolFunMgr calls it before the tool works, so the tool is under the finger in the same frame
    public void FollowFinger()
    {
        if (movedFrame == Time.frameCount)
        {
            return;
        }
        movedFrame = Time.frameCount;

        if (cam == null)
        {
            FindCamera();
            if (cam == null)
            {
                return;
            }
        }

        if (Input.touchCount != 1)
        {
            return;
        }

        Vector2 touchPos = Input.GetTouch(0).position;
        transform.position = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, depth));
    }
}
