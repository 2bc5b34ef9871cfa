/*
 * Ping-pongs the material float "_TransVal" between 0.1 and 0.4. ceof rises from 0 to 1 over one
 * second, then falls back, reversing at each end. Without a MeshFilter the component removes
 * itself.
 */
using UnityEngine;

public class SetTransVal : MonoBehaviour 
{
	MeshFilter meshFilter;

    float ceof;
    int direction = 1;
	// Use this for initialization
	void Start () 
	{
		meshFilter = gameObject.GetComponent<MeshFilter>();
		if(meshFilter == null)
		{
			Destroy(this);
			enabled = false;
		}

        ceof = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
        ceof += Time.deltaTime * direction;  
        if (ceof > 1)
        {
            ceof = 1;
            direction = -1;
        }
        else if(ceof < 0)
        {
            ceof = 0;
            direction = 1;
        }
			meshFilter.renderer.material.SetFloat("_TransVal", Mathf.Lerp(0.1f, 0.4f, ceof));
	}
}
