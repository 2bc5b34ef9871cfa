// Stand-in for NGUI 3's UIProgressBar: a value in 0..1 that notifies onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    // The bar whose onChange is being run (NGUI's UIProgressBar.current).
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    float mValue = 1f;
    float mAlpha = 1f;

    // Setting a different value runs onChange, unless a bar's onChange is already running (no re-entry).
    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            mValue = val;
            if (current == null)
            {
                current = this;
                try { EventDelegate.Execute(onChange); } finally { current = null; }
            }
        }
    }

    // The transparency of the bar's widgets.
    public float alpha
    {
        get { return mAlpha; }
        set
        {
            mAlpha = value;
            if (foregroundWidget != null) foregroundWidget.alpha = value;
            if (backgroundWidget != null) backgroundWidget.alpha = value;
        }
    }
}
