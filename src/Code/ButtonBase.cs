/*
 * Wraps a UI object's press, click and drag events and forwards them to the public delegate
 * fields, after an isActive check and an optional IsTouch gate. Init hooks the events up through
 * UIEventListener. A press sets m_ButtonIsPressed, and Update then plays the shrink and darken
 * tweens once; on release, LeaveBtn plays them back. Clicks also play a window or button sound.
 * Init must run before any events arrive, because the tween references and listeners are set only
 * there.
 */
using UnityEngine;


//公用按钮类
public class ButtonBase : MonoBehaviour 
{
    public delegate bool IsTouchDelegate();
    public delegate void OperateButtonDelegate(ButtonBase obj);
    public delegate void OperateButtonDragDelegate(ButtonBase obj, Vector2 delta);

    public IsTouchDelegate IsTouch;
    public OperateButtonDelegate OnClick;
    public OperateButtonDelegate OnPress;
    public OperateButtonDelegate OnLeave;
    public OperateButtonDelegate OnTouch;
    public bool canPlayAudio;

    public bool isActive;
    public int index;
    public OperateButtonDragDelegate OnDrag;

    public int indexInList;

    /// <summary>
    /// While pressed, the scale tween runs from normal to small scale, and it runs back on release;
    /// Init sets these to one and 0.88.
    /// </summary>
    Vector3 m_TweenSmallScale;
    Vector3 m_TweenNormalScale;
    public Color m_TweenFromColor;
    public Color m_TweenToColor;
    public float m_TweenDuration;
    /// <summary>
    /// These flags record whether the pressed scale and colour tweens have started, so each runs
    /// once per press and the release tween runs only after it.
    /// </summary>
    bool m_TweenPlayForward;
    bool m_ColorPlayForward;
    bool m_CanTweenScale;

    public bool m_ButtonIsPressed;
    private TweenScale tweenScale;
    private TweenColor tweenColor;

    private bool m_CanTweenColor;

    private bool isOpenNewPage;

    private bool m_canEnableCollider;

    //初始化，如果该按钮有缩放，颜色效果，在这里设置参数
    public void Init(bool newPage = false, bool canPlay=true,bool canTweenScale = true)
    {
        tweenScale = gameObject.GetComponent<TweenScale>();
        tweenColor = gameObject.GetComponent<TweenColor>();

        // Scale tweening needs both a TweenScale on this object and a true canTweenScale, while
        // colour tweening needs only a TweenColor.
        m_CanTweenScale = tweenScale != null;
        if (!canTweenScale)
        {
            m_CanTweenScale = false;
        }
        m_CanTweenColor = tweenColor != null;

        m_TweenSmallScale = new Vector3(0.88f, 0.88f, 0.88f);
        m_TweenNormalScale = Vector3.one;
        m_TweenFromColor = Color.white;
        // The pressed colour is white times 0.7, which is (0.7, 0.7, 0.7, 0.7), so alpha is scaled
        // too.
        m_TweenToColor = Color.white * 0.7f;

        m_TweenPlayForward = false;
        m_ColorPlayForward = false;

        m_TweenDuration = 0.15f;

        m_ButtonIsPressed = false;

        // Assigning rather than adding replaces any earlier onPress, onClick and onDrag handlers
        // on this object's listener.
        UIEventListener.Get(gameObject).onPress = OnPressBtn;
        UIEventListener.Get(gameObject).onClick = OnClickBtn;
        UIEventListener.Get(gameObject).onDrag = OnDragBtn;

        m_canEnableCollider = false;

        isActive = true;
        canPlayAudio = canPlay;

        isOpenNewPage = newPage;

        var tmpW = gameObject.GetComponent<UIWidget>();
        if (tmpW != null)
        {
            tmpW.autoResizeBoxCollider = false;
        }
    }

    //按钮监听的接口按下
    public void OnPressBtn(GameObject obj, bool isPressing)
    {
        if (!isActive)
        {
            return;
        }
        if (IsTouch != null)
        {
            if (!IsTouch())
            {
                return;
            }
        }
        if (isPressing)
        {
            // OnTouch fires only on the first press event of a contact, because m_ButtonIsPressed
            // stays true until release.
            if (!m_ButtonIsPressed)
            {
                TouchBtn();
            }
            m_ButtonIsPressed = true;
        }
        else
        {
            // On release the pressed flag clears before LeaveBtn runs, and OnPress is not raised
            // for releases.
            m_ButtonIsPressed = false;

            LeaveBtn();

            return;
        }
        if (OnPress != null)
        {
            OnPress(this);
        }
    }

    //触摸按钮
    void TouchBtn()
    {
        if (!isActive)
        {
            return;
        }
        if (IsTouch != null)
        {
            if (!IsTouch())
            {
                return;
            }
        }
        if (OnTouch != null)
        {
            OnTouch(this);
        }
    }

    //从按钮上离开
    void LeaveBtn()
    {
        if (!isActive)
        {
            return;
        }
        if (IsTouch != null)
        {
            if (!IsTouch())
            {
                return;
            }
        }
        // Each reverse tween runs only if Update started the matching pressed tween, and it then
        // clears that flag so the next press can start it again.
        if (m_CanTweenScale)
        {
            if (m_TweenPlayForward)
            {
                tweenScale.from = m_TweenSmallScale;
                tweenScale.to = m_TweenNormalScale;
                tweenScale.duration = m_TweenDuration;
                tweenScale.PlayForward();
                m_TweenPlayForward = false;
            }
        }

        if (m_CanTweenColor)
        {
            if (m_ColorPlayForward)
            {
                tweenColor.from = m_TweenToColor;
                tweenColor.to = m_TweenFromColor;
                tweenColor.duration = m_TweenDuration;
                tweenColor.PlayForward();
                m_ColorPlayForward = false;
            }
        }
        if (OnLeave != null)
        {
            OnLeave(this);
        }
    }

    //按钮的点击接口
    public void OnClickBtn(GameObject obj)
    {
        if (!isActive)
        {
            return;
        }
        if (IsTouch != null)
        {
            if (!IsTouch())
            {
                return;
            }
        }
        if (OnClick != null)
        {
            OnClick(this);
        }

        // The sound plays after OnClick, and which sound plays follows the newPage argument given
        // to Init.
        if (canPlayAudio)
        {
            if (isOpenNewPage)
            {
                AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Window);
            }
            else
            {
                AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Button);
            }
        }
    }

    //按钮的拖拽接口
    public void OnDragBtn(GameObject obj, Vector2 delta)
    {
        if (!isActive)
        {
            return;
        }
        if (IsTouch != null)
        {
            if (!IsTouch())
            {
                return;
            }
        }
        if (OnDrag != null)
        {
            OnDrag(this, delta);
        }
    }

    void Update()
    {
        //当按钮被按下时，判断按钮是否具有缩放或颜色效果
        if (m_ButtonIsPressed)
        {
            // The tweens start here rather than in OnPressBtn, and the play-forward flags stop
            // them from restarting every frame while the button is held.
            if (m_CanTweenScale)
            {
                if (!m_TweenPlayForward)
                {
                    tweenScale.from = m_TweenNormalScale;
                    tweenScale.to = m_TweenSmallScale;
                    tweenScale.duration = m_TweenDuration;
                    tweenScale.PlayForward();
                    m_TweenPlayForward = true;
                }
            }
            if (m_CanTweenColor)
            {
                if (!m_ColorPlayForward)
                {
                    tweenColor.from = m_TweenFromColor;
                    tweenColor.to = m_TweenToColor;
                    tweenColor.duration = m_TweenDuration;
                    tweenColor.PlayForward();
                    m_ColorPlayForward = true;
                }
            }
        }

        // While the button is inactive the flag is set. On the first frame after it becomes active
        // again, the object's BoxCollider is enabled once and the flag clears.
        if (isActive)
        {
            if (m_canEnableCollider)
            {
                BoxCollider tmpCollider = gameObject.GetComponent<BoxCollider>();
                tmpCollider.enabled = true;
                m_canEnableCollider = false;
            }
        }
        else
        {
            m_canEnableCollider = true;
        }
    }
}
