using UnityEngine;

public class DPI : MonoBehaviour {

	private UILabel label;

	private float inch;
	// Use this for initialization
	void Start () {
		label = transform.GetComponent<UILabel>();

		if (Screen.dpi > 0.01f)
		{
			float width = Screen.width * Screen.width + Screen.height * Screen.height;
			width = Mathf.Sqrt(width);
			inch = width / Screen.dpi;

			label.text = inch.ToString("f2");
		}
	}
}
