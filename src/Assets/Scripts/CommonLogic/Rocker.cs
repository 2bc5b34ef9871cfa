/*
 * Drives an on-screen virtual joystick. Start finds the UI camera, places the background at 75% of
 * screen width and 16% of screen height, and sets the knob's drag radius, posLimit, to 0.4 of the
 * background height. A press on the knob sets isTouchingRocker, and Update then moves the knob
 * toward a single touch, keeping it within posLimit of the center. Any touch count other than one
 * recenters the knob and clears the flag.
 */
using UnityEngine;

public class Rocker : MonoBehaviour
{
    private Camera UICam;

    // 摇杆背景的图集控件
    private UISprite backGroundUISprite;
    // 摇杆的图集控件
    private UISprite rockerUISprite;

    private Ray ray;
    private RaycastHit hit;
    // 触摸坐标
    private Vector3 touchPos;

    // 手指触摸屏幕范围超出摇杆背景一定范围达到另外一个和摇杆背景的限制范围的时候
    // 摇杆中心点离中心移动的最大长度
    public float posLimit;

    // 摇杆中心偏移的长度
    private float centerOffset;

    // 摇杆
    private Transform rocker;
	
	// 手指在摇杆背景上拖动时转换为世界坐标的位置
	private Vector3 touchWorldPos;
	
	//UI的通用类
	private UICommon uiCommon;
	
	// 手指触摸摇杆 的时候
	public bool isTouchingRocker;

    /// <summary>
    /// Returns false until Start has fetched the background sprite.
    /// </summary>
    public bool IsRockerActive
    {
        get  
        {
            if (backGroundUISprite != null)
            {
                return backGroundUISprite.enabled;
            }
            return false;
        }
    }


	void Start()
    {
        // Expects a child named "Camera" under the grandparent; if it is absent, FindChild gives
        // null and GetComponent throws.
        UICam = transform.parent.parent.FindChild("Camera").GetComponent<Camera>();
        
        uiCommon = new UICommon();
       
		isTouchingRocker = false;
        // The first child is taken as the knob, and the press listener and collider setup below
        // depend on it.
        rocker = transform.GetChild(0);
                
        // 为摇杆添加按下事件的回调函数
        UIEventListener.Get(rocker.gameObject).onPress += TouchEventListener;

        // 设置背景UI的大小以获得最佳显示效果
        uiCommon.WidthAdapting(gameObject, true);

        // 获得背景控件
        backGroundUISprite = gameObject.GetComponent<UISprite>();
        // 获得摇杆控件
        rockerUISprite = rocker.GetComponent<UISprite>();

        // 按照屏幕的宽高来以比例定位摇杆的位置
        // 并把摇杆放在对应位置
        // 屏幕坐标是二维的，仅有x和y两个维度
        // 屏幕左下角的坐标为(0, 0)，右上角的坐标为(Screen.width, Screen.height
        // UI的系统是三维的，还有z坐标
        // 水平向右为x轴的正方向
        // 垂直向上为y轴的正方向
        // 垂直屏幕指向观察者为z轴的正方向
        // 每个游戏对象都有位置属性，游戏对象的position属性就是游戏对象的中心的世界坐标

        // Screen.width	屏幕宽度-以像素表示
        // Screen.height 屏幕高度-以像素表示	
        backGroundUISprite.transform.position = UICam.ScreenToWorldPoint(
            // 把屏幕坐标中的值返回世界坐标 
            // 世界坐标中的值稍微比屏幕坐标复杂一点
            // Unity中的transform组件，position的世界坐标确定物体在场景中的位置
            // 这个组件上有posittion,scale属性也有很多其他属性用于移动物体
            // 屏幕坐标是2D的，仅有x和y两个维度
            // 屏幕左下角是(0, 0，0)，右上角是(Screen.width, Screen.height, 0)
            new Vector3(Screen.width * 0.75f, Screen.height * 0.16f, 0f)
            );

        // 初始值
        touchPos = new Vector3(-1f, -1f, 0f);

        // 摇杆背景高度的0.4倍
        posLimit = backGroundUISprite.height * 0.4f;
        
        // 设置摇杆控件盒子碰撞器的大小
        BoxCollider boxCollider = rocker.GetComponent<BoxCollider>();
        // Sizing the collider to the knob sprite makes the pressable area match the knob's drawn
        // size.
        boxCollider.size = new Vector3(rockerUISprite.width, rockerUISprite.height, 0f);
    }

    void Update()
    {
		// 如果手指在屏幕上有接触一次
        if (Input.touchCount == 1)
        {
            // 并且手指处于触摸在摇杆上的状态
            if (isTouchingRocker)
            {
			    // 设置手指在摇杆背景上拖动的时候拖动位置的坐标
                touchPos = Input.GetTouch(0).position;
			
			    // 把接触位置的屏幕坐标转换为世界坐标
                touchWorldPos = UICam.ScreenToWorldPoint(touchPos);

			    // 摇杆中心和触摸位置点的坐标距离
                // 世界坐标系的点向摇杆局部坐标系的转换
		        centerOffset = transform.InverseTransformPoint(touchWorldPos).magnitude;	
			
			    // 以世界那坐标为基准定位触摸的位置	
			    touchWorldPos = UICam.ScreenToWorldPoint(touchPos);

                // 如果摇杆中心和触摸位置点的坐标距离小于摇杆背景高度的0.4倍
                if (centerOffset < posLimit)
                {
                    // Inside the radius, the knob follows the finger exactly in world space.
                    rocker.position = touchWorldPos;
                }
                else
                {
                    // Outside the radius, the knob keeps the finger's direction from the
                    // background center but its length is clamped, e.g. posLimit 40 and a touch at
                    // local (60, 80, 0) give (24, 32, 0).
                    rocker.localPosition = transform.InverseTransformPoint(touchWorldPos).normalized * posLimit;
                }
            }
        }
        else
        {
            // Lifting the finger or adding a second one recenters the knob, and dragging resumes
            // only after a new press on it.
            rocker.localPosition = new Vector3(0f, 0f, 0f);
            isTouchingRocker = false;
    	}
    }

	// 触摸摇杆按下事件被调用
    private void TouchEventListener(GameObject rocker, bool isTouched)
    {
		// NGUI passes true on press and false on release; the GameObject argument is not used.
		isTouchingRocker = isTouched;
    }
	
	// 隐藏摇杆
	public void HideRocker()
	{
		// 获得脚本的所有子游戏对象的UIWidget脚本
		UIWidget[] uiwidgets = transform.GetComponentsInChildren<UIWidget>();
		
		// GetComponentsInChildren also returns widgets on this object, so the background is
		// disabled too and IsRockerActive becomes false.
		for (int i = 0; i < uiwidgets.Length; ++i)
		{
			uiwidgets[i].enabled = false;
		}
	}

	// 显示摇杆
    public void ShowRocker()
	{
		// 获得脚本的所有子游戏对象的UIWidget脚本
		UIWidget[] uiwidgets = transform.GetComponentsInChildren<UIWidget>();
		
		// Re-enables the same set of widgets, so IsRockerActive returns true again.
		for (int i = 0; i < uiwidgets.Length; ++i)
		{
			uiwidgets[i].enabled = true;
		}
	}
}
