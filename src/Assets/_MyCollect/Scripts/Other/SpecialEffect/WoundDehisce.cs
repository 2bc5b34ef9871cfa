/*
 * Opens a wound by animating mesh UVs per group of three vertices. Each group gets a start time,
 * and its second and third UVs have their x moved over a quarter second from -0.8 and 1.8 toward
 * 0.15 and 0.85. A group stops changing once its second UV's x reaches about 0.15. When no group
 * changed and there are at least 9 UVs, the component removes itself as soon as no finger is
 * touching.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoundDehisce : MonoBehaviour 
{
    MeshFilter meshFilter;

    Vector2 startUv;
    Vector2 targetUv;


    bool isChangeOver;
    List<float> startTimeList;
	// Use this for initialization
	void Start () 
    {
        meshFilter = transform.GetComponent<MeshFilter>();
        startUv = new Vector2(-0.8f, 1.8f);
        targetUv = new Vector2(0.15f, 0.85f);

        startTimeList = new List<float>();
        // One start time per three vertices.
        for (int i = 0; i < meshFilter.mesh.vertices.Length; i += 3)
        {
            startTimeList.Add(Time.time);
        }

	}
	
	// Update is called once per frame
	void Update () 
    {
        WoundDehisceFunc();
        if (isChangeOver)
        {
            if (Input.touchCount == 0)
            {
                Destroy(this);
            }
        }
	}

    void WoundDehisceFunc()
    {
        Vector2[] uvList = meshFilter.mesh.uv;

        isChangeOver = true;

        Vector2 tempUv;
        if (uvList.Length > startTimeList.Count * 3)
        {
            // Groups added to the mesh later start their animation now.
            int missingCount = uvList.Length / 3 - startTimeList.Count;
            for (int i = 0; i < missingCount; i++)
            {
                startTimeList.Add(Time.time);
            }
        }

        // Fewer than 9 UVs never count as finished.
        if (uvList.Length < 9)
        {
            isChangeOver = false;
        }

        for (int i = 0; i < uvList.Length; i += 3)
        {
            int num = i / 3;
            float ceofx;
            float ceofy;

            // The factor runs four times as fast as time: 0.1 seconds in, t is 0.4, so x becomes
            // -0.42 and the third UV's x becomes 1.42.
            float t = (Time.time - startTimeList[num]) * 4f;

            ceofx = Mathf.Lerp(startUv.x, targetUv.x, t);
            ceofy = Mathf.Lerp(startUv.y, targetUv.y, t);
			
			// Values at or above 0.1499 count as fully opened, so finished groups are left alone
			// and no longer clear isChangeOver.
			if (uvList[i + 1].x < 0.1499f)
            {
			    tempUv = uvList[i + 1];
			    tempUv.x = ceofx;
			    uvList[i + 1] = tempUv;

			    tempUv = uvList[i + 2];
			    tempUv.x = ceofy;
			    uvList[i + 2] = tempUv;
                isChangeOver = false;
            }
        }
        meshFilter.mesh.uv = uvList;
    }
}
