/*
 * Normalises a scroll view at start so it is uniformly scaled along its scroll axis while its clip
 * region and children keep their world size.
 */
using UnityEngine;

public class SubPanelPosition : MonoBehaviour
{

	// Use this for initialization
	void Start () {
        UIScrollView sw = transform.GetComponent<UIScrollView>();
        float width = 1;
        // Vertical lists take the Y world scale, horizontal lists the X; any other movement logs
        // an error and changes nothing.
        if (sw.movement == UIScrollView.Movement.Vertical)
        {
            width = transform.lossyScale.y;
        }
        else if (sw.movement == UIScrollView.Movement.Horizontal)
        {
            width = transform.lossyScale.x;
        }
        else
        {
            Debug.LogError("Unsupported UIScrollView Movement");
            return;
        }
        // 缩放
        transform.localScale = new Vector3(width / transform.lossyScale.x, width / transform.lossyScale.y, width / transform.lossyScale.z);
        // 裁剪区
        UIPanel panel = transform.GetComponent<UIPanel>();
        // Clip size and offset are divided by the new local scale to keep their world size;
        // children get the inverse, e.g. local (1,2,2) gives children (1,0.5,0.5).
        panel.baseClipRegion = new Vector4(panel.baseClipRegion.x / transform.localScale.x, panel.baseClipRegion.y / transform.localScale.y, panel.baseClipRegion.z / transform.localScale.x, panel.baseClipRegion.w / transform.localScale.y);
        panel.clipOffset = new Vector2(panel.clipOffset.x / transform.localScale.x, panel.clipOffset.y / transform.localScale.y);
        // 子元素
        for (int index = 0; index < transform.childCount; ++index)
        {
            transform.GetChild(index).localScale = new Vector3(1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f / transform.localScale.z);
        }
	}
}
