/*
 * Controls the X-ray camera through its own CameraMoveInterface, of which Update runs only the
 * two-finger handler each frame. OnShowXRayFinish moves the camera to a fixed position, shows both
 * masks and locks left, right and height changes, so a pinch moves it only along world z.
 * OnHideXRayBtnClick hides the masks and reverses these locks.
 */
using UnityEngine;

public class XRayCamMov : MonoBehaviour
{
    public GameObject scenceMask;//显示的背景
    public GameObject xRayMask;//显示的遮罩

    private Vector3 camXRayOriPos;

    /// <summary>
    /// Set by the first instance to run Awake.
    /// </summary>
    public static XRayCamMov Instance = null;

    private CameraMoveInterface camMoveClass;


    //record camera moveable range.
    public float[] camPosLimit;


	// Use this for initialization
    void Awake()
    {
        if (Instance == null)//只有一个相机用于穿透
        {
            Instance = this;
        }
	}

	void Start () 
	{
        camMoveClass = new CameraMoveInterface(gameObject, camPosLimit);
        camXRayOriPos = new Vector3(-11, 26, 3.5f);
	}

    public void OnShowXRayFinish()
    {
        transform.position = camXRayOriPos;
        scenceMask.active = true;
        xRayMask.active = true;
        camMoveClass.LockLeft();
        camMoveClass.LockRight();
        camMoveClass.LockScaling();
        camMoveClass.UnlockOneFingerMov();
    }

    public void OnHideXRayBtnClick()
    {
        scenceMask.active = false;
        xRayMask.active = false;
        camMoveClass.LockOneFingerMov();
        camMoveClass.UnlockLeft();
        camMoveClass.UnlockRight();
        camMoveClass.UnlockScaling();
    }



    void Update()
    {
        camMoveClass.TwoFingerMove();
    }

    private void OnDestroy()
    {
        camMoveClass = null;
    }
}
