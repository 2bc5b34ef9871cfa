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
        StreamWriter sr;
        if (fi.Exists)
        {
            sr = fi.AppendText();
        }
        else
        {
            sr = fi.CreateText();
        }
        for (int i = 0; i < list.Count; ++i)
        {
            var pos = list[i].transform.position;
            pos = patient.transform.InverseTransformPoint(pos);
            str += pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture) + "," + pos.z.ToString(CultureInfo.InvariantCulture);
            if (i < list.Count - 1)
            {
                str += " ";
            }
        }
        sr.WriteLine(str);
        sr.Close();
        sr.Dispose();
	}
}
