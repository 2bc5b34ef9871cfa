// Stand-in for NGUI 3's UIToggle: an on/off value that a click flips, notifying onChange when it changes.
using System.Collections.Generic;

public class UIToggle : UIWidgetContainer
{
    // The toggle whose onChange is being run (NGUI's UIToggle.current).
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            if (current == null)
            {
                current = this;
                try { EventDelegate.Execute(onChange); } finally { current = null; }
            }
        }
    }

    // NGUI's UICamera sends OnClick to the clicked object: a click flips the toggle.
    void OnClick() { if (enabled) value = !value; }
}
