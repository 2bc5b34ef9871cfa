/*
 * Shows the screen diagonal in inches, sqrt(width² + height²) / dpi; 1920×1080 at 440 dpi gives
 * "5.01".
 */
using UnityEngine;

public class DPI : MonoBehaviour {

	private UILabel label;

	private float inch;
	// Use this for initialization
	void Start () {
		label = transform.GetComponent<UILabel>();

		if (Screen.dpi > 0.01f)
		{
			float diagonal = Screen.width * Screen.width + Screen.height * Screen.height;
			diagonal = Mathf.Sqrt(diagonal);
			inch = diagonal / Screen.dpi;

			label.text = inch.ToString("f2");
		}
	}
}
