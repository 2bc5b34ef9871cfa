/*
 * On Start, appends one line to Resources/test.txt under Application.dataPath, creating the file
 * if needed, holding every object in list as a position in the patient's local space.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public class WriteData : MonoBehaviour {

    public GameObject container;
    public GameObject ballContainer;
    public GameObject centerBallContainer;
    public GameObject patient;
    public List<GameObject> list;
	// Use this for initialization
	void Start () {
        string str = string.Empty;

        string path = Application.dataPath + "/Resources/test.txt";

        FileInfo fi = new FileInfo(path);
        StreamWriter writer;
        if (fi.Exists)
        {
            writer = fi.AppendText();
        }
        else
        {
            writer = fi.CreateText();
        }
        for (int i = 0; i < list.Count; ++i)
        {
            var pos = list[i].transform.position;
            pos = patient.transform.InverseTransformPoint(pos);
            // Invariant culture keeps '.' as the decimal point on any locale; points come out as
            // "x,y,z" separated by single spaces, e.g. "0.5,1,2 3,4,5".
            str += pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture) + "," + pos.z.ToString(CultureInfo.InvariantCulture);
            if (i < list.Count - 1)
            {
                str += " ";
            }
        }
        writer.WriteLine(str);
        writer.Close();
        writer.Dispose();
	}
}
