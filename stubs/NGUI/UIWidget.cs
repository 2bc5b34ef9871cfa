// Stand-in for NGUI 3's UIWidget: holds colour, size, depth, pivot and texture (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
    /// <summary>
    /// Only Center exists here; NGUI's Pivot has nine values, from TopLeft to BottomRight.
    /// </summary>
    public enum Pivot { Center }

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;
    int mWidth = 100;
    int mHeight = 100;
    int mDepth;
    Texture mTexture;
    public bool autoResizeBoxCollider;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
    public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}
