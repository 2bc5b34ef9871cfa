// Stand-in for NGUI 3's UIPanel: holds depth, alpha and its clip region and offset.
using UnityEngine;

public class UIPanel : UIRect
{
    int mDepth;
    float mAlpha = 1f;
    Vector2 mClipOffset;
    Vector4 mClipRange;

    public int depth { get { return mDepth; } set { mDepth = value; } }
    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    // x, y: centre of the clipped area; z, w: its width and height.
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
}
