// Stand-in for NGUI 3's TweenColor: blends the colour of the object's widget (else its renderer's material) from -> to.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Color c = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
                            from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
        // Unlike NGUI's TweenColor, no Light is tinted.
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) { w.color = c; return; }
        Renderer ren = GetComponent<Renderer>();
        if (ren != null) { ren.material.color = c; return; }
        UIWidget[] ws = GetComponentsInChildren<UIWidget>();
        if (ws.Length > 0) ws[0].color = c;
    }
}
