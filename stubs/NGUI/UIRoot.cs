// Stand-in for NGUI 3's UIRoot: the top of a UI hierarchy, scaled so that one local unit is one virtual pixel
// under a UI camera of orthographic size 1; UIRoot.list holds the enabled roots.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling { PixelPerfect, FixedSize }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;      // FixedSize: the virtual screen height
    public int minimumHeight = 320;     // PixelPerfect: the screen height, kept within these bounds
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.FixedSize) return manualHeight;
            return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
        }
    }

    void OnEnable()
    {
        list.RemoveAll(r => r == null);
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable() { list.Remove(this); }

    void Start() { UpdateScale(); }
    void Update() { UpdateScale(); }

    void UpdateScale()
    {
        float size = 2f / activeHeight;
        transform.localScale = new Vector3(size, size, size);
    }
}
