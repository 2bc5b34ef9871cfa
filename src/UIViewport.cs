using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it be in charge of the specified region on the screen.
/// The resulting effect is that this camera's view will be clipped to within the chosen area.
/// For a split-screen scenario, attach this script on two cameras -- one for the top part of the
/// screen, and one for the bottom. You can also achieve a neat Star Craft 1-like mini-map by
/// having one camera render the world, and the other one render the clickable mini-map. NGUI
/// can then be used to display the resulting viewport in the desired fashion.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Camera whose viewport will be used to determine the size of this camera's viewport.
	/// </summary>

	public Camera sourceCamera;

	/// <summary>
	/// Optional top-left point that will override the camera's viewport rect.
	/// </summary>

	public Transform topLeft;

	/// <summary>
	/// Optional bottom-right point that will override the camera's viewport rect.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// Size of the viewport when at its full screen size.
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		// Falls back to the main camera when no source camera is assigned.
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom edge comes from bottomRight. For example, on a
			// 1000 × 1000 screen, tl (100, 500) and br (500, 100) give the rect (0.1, 0.1, 0.4,
			// 0.4).
			Rect rect = new Rect(tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			float size = fullSize * rect.height;

			// Assigning only on change avoids touching the camera every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
