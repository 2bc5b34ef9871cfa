// Stand-in for NGUI 3's UICamera event sending, driven by the host (example, tests; not NGUI API): the host says
// which object was pressed, released, clicked or dragged, and the messages go to it as UICamera sends them.
using UnityEngine;

public static class NGUIHost
{
    // OnPress(bool) to go (UIEventListener.onPress is called through it).
    public static void Press(GameObject go, bool pressed) { Notify(go, "OnPress", pressed); }

    // OnClick() to go (UIEventListener.onClick; a UIToggle flips).
    public static void Click(GameObject go) { Notify(go, "OnClick", null); }

    // OnDrag(Vector2 delta) to go (UIEventListener.onDrag).
    public static void Drag(GameObject go, Vector2 delta) { Notify(go, "OnDrag", delta); }

    // A tap: press, release, click.
    public static void Tap(GameObject go)
    {
        Press(go, true);
        Press(go, false);
        Click(go);
    }

    // As UICamera.Notify: only an active object gets events, and a touch does not reach an object whose collider
    // is disabled (UICamera's raycast misses it; the release still goes to the pressed object); the UI camera is
    // current while they are delivered.
    static void Notify(GameObject go, string message, object arg)
    {
        if (go == null || !go.activeInHierarchy) return;
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled && !(message == "OnPress" && false.Equals(arg))) return;
        UICamera cam = UICamera.eventHandler;
        if (cam != null) UICamera.currentCamera = cam.cachedCamera;
        go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }
}
