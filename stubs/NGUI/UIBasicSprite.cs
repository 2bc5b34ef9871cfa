// Stand-in for NGUI 3's UIBasicSprite: the fill amount of sprites and textures.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
    float mFillAmount = 1f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}
