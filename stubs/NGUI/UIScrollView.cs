// Stand-in for NGUI 3's UIScrollView: moves its panel's content (transform and clip offset together).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical }

    public Movement movement = Movement.Horizontal;
    public float scrollWheelFactor = 0.25f;

    // Pixels the content moves for one unit of (delta * scrollWheelFactor). NGUI eases this move over a few
    // frames; here it is applied at once.
    public const float PixelsPerScrollUnit = 100f;

    UIPanel mPanel;
    [System.NonSerialized] bool mMoved;
    [System.NonSerialized] Vector3 mStartPos;
    [System.NonSerialized] Vector2 mStartOffset;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

    // Moves the content by offset: the panel's transform moves and its clip offset moves back the same amount,
    // so the clipped window stays where it is on screen.
    public void MoveRelative(Vector3 offset)
    {
        if (!mMoved) { mMoved = true; mStartPos = transform.localPosition; mStartOffset = panel.clipOffset; }
        transform.localPosition = transform.localPosition + offset;
        panel.clipOffset = panel.clipOffset - new Vector2(offset.x, offset.y);
    }

    // Puts the content back where it was before it was first scrolled.
    public void ResetPosition()
    {
        if (!mMoved) return;
        transform.localPosition = mStartPos;
        panel.clipOffset = mStartOffset;
    }

    // The mouse-wheel scroll, as NGUI signs it: a negative delta moves the content up (vertical: the items
    // below come into view) or to the right (horizontal).
    public void Scroll(float delta)
    {
        if (!enabled || !gameObject.activeInHierarchy || scrollWheelFactor == 0f) return;
        float d = -delta * scrollWheelFactor * PixelsPerScrollUnit;
        if (movement == Movement.Horizontal) MoveRelative(new Vector3(d, 0f, 0f));
        else MoveRelative(new Vector3(0f, d, 0f));
    }
}
