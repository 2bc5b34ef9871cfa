// Stand-in for NGUI 3's UIWidgetContainer: the base of containers (grid, progress bar, toggle).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }
