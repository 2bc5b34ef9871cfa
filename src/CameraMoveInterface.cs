/*
 * Turns touch input into camera motion for a given GameObject and plays scripted fly-in and
 * fly-out moves. The owner calls CameraMove once per frame, which runs two-finger pinch and tilt,
 * one-finger panning, then any active move-in or move-out step, each gated by its own flag. Pans
 * and pinches are clipped per world axis by direction locks, then clamped into a position box
 * taken from the constructor array. StartMovIn records the current pose so StartMovOut can return
 * to it, and both scripted moves share one timer, t, and report completion through events.
 */
using UnityEngine;


/// <summary>
/// Camera move interface class.
/// Provide camera limit position and rotate control.
/// Also can move to a specify position smoothly.
/// </summary>
/// 
public class CameraMoveInterface  {
	public delegate void OnCamMoveDelegate();
	
	/// <summary>
	/// Receives the camera height normalised into the y limit range; see the end of TwoFingerMove.
	/// </summary>
	public delegate void OnCamMoveFloatDelegate(float ceof);

	//record finger move direction.
	private bool lockLeftMov;
	private bool lockRightMov;
	private bool lockUpMov;
	private bool lockDownMov;
	private bool lockRotation;
	private bool lockTwoFingerMov;
	/// <summary>
	/// When set, both touch handlers drop the vertical (y) part of their step, so the camera height
	/// stays fixed.
	/// </summary>
	private bool locakScaling;
	private bool lockOneFingerMov;
	private bool canMoveIn;
	private bool canMovOut;

	//the cam limit range variable.
	private Touch curTouch1;
	private Touch curTouch2;
	/// <summary>
	/// Previous-frame touches, shared by OneFingerMove and TwoFingerMove, so each handler works
	/// from per-frame deltas.
	/// </summary>
	private Touch oldTouch1;
	private Touch oldTouch2;
	/// <summary>
	/// World-space position box, filled from the six-element constructor array and applied after
	/// every touch step.
	/// </summary>
	private float xMinLimit;
	private float xMaxLimit;
	private float yMinLimit;
	private float yMaxLimit;
	private float zMinLimit;
	private float zMaxLimit;
	public float xMinEulerLimit;    //限制相机上下角度的范围
	public float xMaxEulerLimit;
	public float yMinEulerLimit;
	public float yMaxEulerLimit;

	//use to control cam move in scence.
	private Vector3 tarMovInPos;
	private Vector3 startMovInPos;
	public Vector3 tarMovOutPos;
	private Vector3 movInAngle;
	/// <summary>
	/// Progress timer shared by MoveIn and MoveOut; it grows by Time.deltaTime, so each scripted
	/// move reaches 1 after about one second.
	/// </summary>
	private float t;

	//the camera move and rotate speed.
	public float moveSpeed;
	public float rotateSpeed;

	//whether we have event listener.
	public event OnCamMoveFloatDelegate OnCamMove;
	public event OnCamMoveDelegate MovInFinish;
	public event OnCamMoveDelegate MovOutFinish;
	//the camera gameobject.
	public GameObject camObj;
	
	//the cur move speed.
	private float speed;
	/// <summary>
	/// True from StartMovIn or StartMovOut until the matching finish event has fired.
	/// </summary>
	public bool isMoving;
	private Vector3 moveInForward;
	public Vector3 startMovInEulerAngle;
	private Vector3 midMovInPos;
	private Ray ray;
	private RaycastHit hit;

	/// <summary>
	/// camPosLimit needs at least six entries, ordered xMin, xMax, yMin, yMax, zMin, zMax; a
	/// shorter array throws IndexOutOfRangeException.
	/// </summary>
	public CameraMoveInterface(GameObject obj, float[] camPosLimit)    //后面这个数组参数是限制的位置
	{
		camObj = obj;
		moveSpeed = 4f;//默认的移动速度
		
		xMinLimit = camPosLimit[0];
		xMaxLimit = camPosLimit[1];
		yMinLimit = camPosLimit[2];
		yMaxLimit = camPosLimit[3];
		zMinLimit = camPosLimit[4];
		zMaxLimit = camPosLimit[5];
		// Default pitch range for the clamp in TwoFingerMove: 20 to 70 degrees.
		xMinEulerLimit = 20;
		xMaxEulerLimit = 70;
		yMinEulerLimit = 140;
		yMaxEulerLimit = 220;

		// Starts with all four direction locks cleared.
		LockRotation();
		lockOneFingerMov = false;
		lockTwoFingerMov = false;
		canMoveIn = false;
		canMovOut = false;
		ray = new Ray();
		isMoving=false;
    }

	public void LockLeft()
	{
		lockLeftMov = true;
	}

	public void LockRight()
	{
		lockRightMov = true;
	}

	public void LockUp()
	{
		lockUpMov = true;
	}

	public void LockDown()
	{
		lockDownMov = true;
	}

	public void UnlockRight()
	{
		lockRightMov = false;
	}

	public void UnlockLeft()
	{
		lockLeftMov = false;
	}

	public void UnlockUp()
	{
		lockUpMov = false;
	}

	public void UnlockDown()
	{
		lockDownMov = false;
	}

	public void LockScaling()
	{
		locakScaling = true;
	}

	public void UnlockScaling()
	{
		locakScaling = false;
	}

	public void LockOneFingerMov()
	{
		lockOneFingerMov = true;
	}

	public void UnlockOneFingerMov()
	{
		lockOneFingerMov = false;
	}

	public void LockTwoFingerMov()
	{
		lockTwoFingerMov = true;
	}

	public void UnlockTwoFingerMov()
	{
		lockTwoFingerMov = false;
	}
	
    /// <summary>
    /// Sets all four direction locks and clears lockRotation; LockRotation below does the reverse.
    /// </summary>
    public void UnlockRotation()//解锁旋转
	{
		LockLeft();
		LockRight();
		LockUp();
		LockDown();
		lockRotation = false;
	}

	public void LockRotation()//锁住旋转。默认锁住旋转
	{
		UnlockLeft();
		UnlockRight();
		UnlockUp();
		UnlockDown();
		lockRotation = true;
	}

	//start to move to specify position smoothly. //开始移动到指定的位置。前两个参数是开始和结束的位置
	public void StartMovIn(Vector3 startPos, Vector3 tarPos, Vector3 midPos)
	{
		// Both finger handlers stay locked until MoveOut re-enables them after the return trip.
		LockTwoFingerMov();
		LockOneFingerMov();

		tarMovInPos = tarPos;
		t = 0;
		// The current pose becomes the return point and return angle used by MoveOut.
		tarMovOutPos = camObj.transform.position;
		startMovInPos = camObj.transform.position;
		startMovInEulerAngle = camObj.transform.eulerAngles;
		midMovInPos = midPos;
		// Target rotation looks straight down (pitch 90, yaw 180); MoveIn overwrites z each frame
		// from OperationCamMov.moveInZAngle.
		movInAngle = new Vector3(90, 180, 0);
		canMoveIn = true;
		isMoving = true;

	}

	//start to move to previous point.
	public void StartMovOut()
	{
		// Reuses t; the camera starts from wherever MoveIn left it.
		t = 0;
		canMovOut = true;
		isMoving = true;
	}

    //call this function every frame.
    private void MoveIn()
	{
        movInAngle.z = OperationCamMov.Instance.moveInZAngle;

        // Position interpolates towards midMovInPos, not the target; the snap to tarMovInPos
        // happens only when the move ends.
        camObj.transform.position = Vector3.Lerp(startMovInPos, midMovInPos, t);

        camObj.transform.eulerAngles = Vector3.Lerp(startMovInEulerAngle, movInAngle, t);
		
		// Because t advances by frame time, the blend takes about one second at any frame rate; at
		// 60 fps t passes 1 after about 60 frames.
		t += Time.deltaTime;

        if (t > 1)
        {
            camObj.transform.position = tarMovInPos;
			camObj.transform.eulerAngles = movInAngle;
		}

		if(UIPlaying.Instance!=null){
			Color c = Color.black;
			// The back button fades from alpha 0.01 to 1 as t runs from 0 to 1; Clamp01 holds it
			// at 1 once t overshoots.
			c.a = Mathf.Lerp(0.01f,1,Mathf.Clamp01(t));
			UIPlaying.Instance.backButton.color = c;
		}

		ray.origin = camObj.transform.position;
		ray.direction = camObj.transform.forward;

		// Ends on whichever comes first: time up, within 0.1 units of the target, or anything hit
		// by a 0.1-unit ray along the view direction.
		if (t > 1 || Vector3.Distance(camObj.transform.position, tarMovInPos) < 0.1f || Physics.Raycast(ray, out hit, 0.1f))
		{
			camObj.transform.position = tarMovInPos;
			camObj.transform.eulerAngles = movInAngle;

			MovInFinish();
			if(UIPlaying.Instance!=null){
				Color c = Color.black;
				c.a = 0.01f;
				UIPlaying.Instance.backButton.color = c;
			}
			// Clearing canMoveIn stops CameraMove from calling MoveIn again; the finger locks stay
			// on.
			isMoving = false;
			canMoveIn = false;

		}
 
	}

	//call this function every frame.
	private void MoveOut()
	{
		// Backs away along the view direction at 5 units per second until t passes 1, then snaps
		// to the saved pose.
		camObj.transform.position -= camObj.transform.forward * Time.deltaTime*5;

		t += Time.deltaTime;
		if (t > 1)
		{
			camObj.transform.position = tarMovOutPos;
			camObj.transform.eulerAngles = startMovInEulerAngle;
		}

		if(UIPlaying.Instance!=null){
			Color c = Color.black;
			c.a = Mathf.Lerp(0.01f,1,t);
			UIPlaying.Instance.backButton.color = c;
		}

		// This test usually succeeds only after the snap above, so the finish fires in the frame
		// where t first exceeds 1, unless the backward drift lands near the point sooner.
		if (Vector3.Distance(camObj.transform.position, tarMovOutPos) < 0.1f)
		{
			UnlockTwoFingerMov();
			UnlockOneFingerMov();

			MovOutFinish();
			if(UIPlaying.Instance!=null){
				Color c = Color.black;
				c.a = 0.01f;
				UIPlaying.Instance.backButton.color = c;
			}
			isMoving = false;
			canMovOut = false;
		
		}

	}

	public void CameraMove()
	{
		// The two handlers react to exactly two and exactly one touch, so at most one of them
		// moves the camera in a frame.
		if (!lockTwoFingerMov)
		{
			TwoFingerMove();
		}

		if (!lockOneFingerMov)
		{
			OneFingerMove();
		}
		
		if (canMoveIn)
		{
			MoveIn();
		}
		
		if (canMovOut)
		{
			MoveOut();
		}
	}


	//one finger move the camera.
	public void OneFingerMove()
	{
		// Panning is ignored while any tool is selected (index above -1).
		if (SelectTool.Instance.ToolIndex > -1)
		{
			return;
		}

		Vector3 finalForward = Vector3.zero;
		
		//calculate appropriate camera forward.
		Vector3 tmpCamForward = -camObj.transform.right;
		tmpCamForward.y = 0f;
		Vector3 tmpCamUp = -camObj.transform.up;
		tmpCamUp.y = 0f;

		//get user touch input.
		if (Input.touchCount == 1 && UIPlaying.Instance.CanToolUsed)
		{
			curTouch1 = Input.GetTouch(0);
			
			// A new touch only records its start point; finalForward stays zero, so only the clamp
			// below can move the camera this frame.
			if (curTouch1.phase == TouchPhase.Began)
			{
				oldTouch1 = curTouch1;
			}
			else if (curTouch1.phase == TouchPhase.Moved)
			{
				finalForward = curTouch1.position - oldTouch1.position;
				finalForward = tmpCamForward * (finalForward.x) + tmpCamUp * (finalForward.y);

				// With the default moveSpeed of 4 this is 1.6, so a 50-pixel drag moves 50 × 0.01
				// × 1.6 = 0.8 units.
				speed = moveSpeed * 0.4f;

			}
		}
		else
		{
			return;
		}

		oldTouch1 = curTouch1;
		
		//record cam forward direction.
		if (lockDownMov)//向下锁定
		{
			// Each lock removes only one sign of a world-axis component; setting both left and
			// right zeroes x entirely.
			if (finalForward.z < 0)
			{
				finalForward.z = 0;
			}
		}
		if (lockUpMov)//向上锁定
		{
			if (finalForward.z > 0)
			{
				finalForward.z = 0;
			}
		}
		if (lockLeftMov)
		{
			if (finalForward.x > 0)
			{
				finalForward.x = 0;
			}
		}
		if (lockRightMov)
		{
			if (finalForward.x < 0)
			{
				finalForward.x = 0;
			}
		}
		if (locakScaling)
		{
			finalForward.y = 0;
		}

		// Turns the offset into an absolute target position before clamping.
		finalForward = camObj.transform.position + finalForward * 0.01f * speed;
		
		//limit cam move within range.
		if (finalForward.x > xMaxLimit)
		{
			// Out-of-range coordinates snap to the nearest limit, so a camera that starts outside
			// the box jumps inside on its first handled touch frame.
			finalForward.x = xMaxLimit;
		}
		else if (finalForward.x < xMinLimit)
		{
			finalForward.x = xMinLimit;
		}

		if (finalForward.y > yMaxLimit)
		{
			finalForward.y = yMaxLimit;
		}
		else if (finalForward.y < yMinLimit)
		{
			finalForward.y = yMinLimit;
		}

		if (finalForward.z > zMaxLimit)
		{
			finalForward.z = zMaxLimit;
		}
		else if (finalForward.z < zMinLimit)
		{
			finalForward.z = zMinLimit;
		}

		//电梯的时候，相机的移动动过开关
		if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.Elevator)
		{
			// In the Elevator scene the step is cast as a ray against layer 16 only, and any hit
			// cancels the whole move for this frame.
			ray = new Ray(camObj.transform.position, finalForward - camObj.transform.position);
			if (Physics.Raycast(ray, out hit, Vector3.Distance(finalForward, camObj.transform.position), 1 << 16))
			{
				return;
			}
		}

		//base on variable above, refresh cam position.
		camObj.transform.position = finalForward;

	}

	//two finger move the camera.
	//负责处理双指移动或之间距离变大变小时镜头的移动。
	public void TwoFingerMove()
	{
		// Stays zero unless a pinch is detected, so tilt gestures and touches that are not moving
		// leave the position unchanged.
		Vector3 tmpCamForward = Vector3.zero;
		Vector3 tmpEuler = camObj.transform.eulerAngles;//原有欧拉角

		//get user touch input.
		if (Input.touchCount == 2)
		{
			curTouch1 = Input.GetTouch(0);
			curTouch2 = Input.GetTouch(1);

			if (curTouch1.phase == TouchPhase.Moved 
				&& curTouch2.phase == TouchPhase.Moved)
			{
				// A positive dot product of the two finger deltas means both fingers travel the
				// same way (tilt); zero or negative counts as a pinch.
				bool isOnePoint = Vector3.Dot((curTouch1.position - oldTouch1.position)
		                                      , (curTouch2.position - oldTouch2.position)) > 0;


                if (!isOnePoint)//在前后移动
                {
                    tmpCamForward = camObj.transform.forward;
				
					float distance = Vector3.Distance(curTouch1.position, curTouch2.position)
						- Vector3.Distance(oldTouch1.position, oldTouch2.position);
				
					// Speed is the change in finger spacing in pixels times moveSpeed: spreading
					// by 20 pixels at moveSpeed 4 gives 80, so the camera advances 0.01 × 80 = 0.8
					// units forward; pinching together gives a negative speed and moves it back.
					speed = moveSpeed * distance;

                }
				else
				{
					//base on variable above, refresh camera position.
					float distance2 = ((curTouch1.position + curTouch2.position)/2 - (oldTouch1.position + oldTouch2.position)/2).y;
		            // Pitch follows the vertical motion of the fingers' midpoint: rising 30 pixels
		            // in a 1/60 s frame adds 30 × 0.0167 × 2 = 1 degree.
		            tmpEuler.x += distance2 * Time.deltaTime * 2;
				}
			}
		}
		else
		{
			return;
		}

		// Updated even when the touches are not both Moved, so the next delta is measured from
		// this frame.
		oldTouch1 = curTouch1;
		oldTouch2 = curTouch2;
		
		//record cam forward direction.
		if (lockDownMov)
		{
			if (tmpCamForward.y < 0)
			{
				tmpCamForward.z = 0;
			}
		}
		if (lockUpMov)
		{
			if (tmpCamForward.y > 0)
			{
				tmpCamForward.z = 0;
			}
		}
		if (lockLeftMov)
		{
			if (tmpCamForward.x > 0)
			{
				tmpCamForward.x = 0;
			}
		}
		if (lockRightMov)
		{
			if (tmpCamForward.x < 0)
			{
				tmpCamForward.x = 0;
			}
		}
		if (locakScaling)
		{
			tmpCamForward.y = 0;
		}

		tmpCamForward = camObj.transform.position + tmpCamForward * 0.01f * speed;
		
		//limit cam move within range.
		if (tmpCamForward.x > xMaxLimit)
		{
			tmpCamForward.x = xMaxLimit;
		}
		else if (tmpCamForward.x < xMinLimit)
		{
			tmpCamForward.x = xMinLimit;
		}
		if (tmpCamForward.y > yMaxLimit)
		{
			tmpCamForward.y = yMaxLimit;
		}
		else if (tmpCamForward.y < yMinLimit)
		{
			tmpCamForward.y = yMinLimit;
		}

		if (tmpCamForward.z > zMaxLimit)
		{
			tmpCamForward.z = zMaxLimit;
		}
		else if (tmpCamForward.z < zMinLimit)
		{
			tmpCamForward.z = zMinLimit;
		}

		// The argument is the height normalised into the y limits: with limits 10 and 30, a height
		// of 20 gives 0.5. It fires on every handled frame whose height is not near zero, whether
		// or not the camera moved.
		if (OnCamMove != null && Mathf.Abs(tmpCamForward.y)>0.001f)
		{
			OnCamMove((tmpCamForward.y - yMinLimit)/(yMaxLimit - yMinLimit));
		}

		//旋转欧拉角钳制；当前欧拉角的x值在x限制x，y之间
		tmpEuler.x = Mathf.Clamp(tmpEuler.x, xMinEulerLimit, xMaxEulerLimit);
		//设置相机框框的真正位置
		camObj.transform.position = tmpCamForward;
		camObj.transform.eulerAngles = tmpEuler;
	}
}
