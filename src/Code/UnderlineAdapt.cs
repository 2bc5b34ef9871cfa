/*
 * Fills this label with underscores sized to another widget's height, using one indented first
 * line plus one full line for each further 20 units, rounded up. For example, a height of 45 gives
 * 3 lines.
 */
using UnityEngine;

public class UnderlineAdapt : MonoBehaviour {

    public GameObject textToAdapt;

    UILabel uiLable;

    string firstLine;
    string fullLine;
    int lineNum;
	// Use this for initialization
	void Start () {
        uiLable = this.gameObject.GetComponent<UILabel>();
        firstLine = "                 ___________________________________";
        fullLine  = "___________________________________________________";

        lineNum = (int)Mathf.Ceil(textToAdapt.GetComponent<UIWidget>().height * 1f / 20);

        uiLable.text = firstLine;

        for (int i = 1; i < lineNum; i++)
        {
            uiLable.text += fullLine;
        }
	}
	
}
