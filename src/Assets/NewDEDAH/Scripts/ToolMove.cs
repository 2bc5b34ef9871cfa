/*
 * Keeps a tool under the single touching finger, at a fixed distance from the tool camera. The
 * camera comes from toolCam, then its first child camera, then SelectTool.toolCamera. The distance
 * is the tool's depth at the moment the camera was found.
 */
using UnityEngine;

public class ToolMove : MonoBehaviour
{
    public GameObject toolCam;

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
            // Screen z is the distance in front of the camera; zero or behind falls back to
            // DefaultDepth.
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

    public void FollowFinger()
    {
        // FollowFinger is called from both Update and ToolFunMgr, so this guard moves the tool at
        // most once a frame.
        if (movedFrame == Time.frameCount)
        {
            return;
        }
        movedFrame = Time.frameCount;

        // The camera lookup is retried each frame until one is found.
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
