// Stand-in for NGUI 3's UICamera: the UI camera that delivers touches to widgets (the host delivers them through
// NGUIHost); currentCamera is the camera of the enabled UICamera that handles events.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static List<UICamera> list = new List<UICamera>();
    public static Camera currentCamera;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    // The UICamera that handles events: the first enabled one.
    public static UICamera eventHandler
    {
        get
        {
            list.RemoveAll(c => c == null);
            return list.Count > 0 ? list[0] : null;
        }
    }

    void OnEnable()
    {
        list.RemoveAll(c => c == null);
        // Kept in enable order here; NGUI sorts UICameras by camera depth.
        if (!list.Contains(this)) list.Add(this);
        if (currentCamera == null) currentCamera = cachedCamera;
    }

    void OnDisable() { list.Remove(this); }

    // Each frame the event camera processes input, so it is the current camera afterwards.
    void Update() { if (eventHandler == this) currentCamera = cachedCamera; }
}
