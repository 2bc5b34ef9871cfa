/*
 * Switches the material float "_SelectTex" by health: below 2 it is 2, below 2000 it is 1,
 * otherwise 0. curState starts at -1 so the first check always writes a value, and later frames
 * write only on a change. The check runs on every frame except each 20th frame. Without a
 * MeshRenderer the component disables itself.
 */
using UnityEngine;

public class XinDianTu : MonoBehaviour
{
    MeshRenderer meshRenderer;
    int curState;
    // Use this for initialization
    void Start()
    {
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            enabled = false;
        }

        curState = -1;

    }

    // Update is called once per frame
    void Update()
    {
        if (Time.frameCount % 20 != 0)
        {
            if (UIPlaying.Instance.CurHalth < 2)
            {
                if (curState != 1)
                {
                    curState = 1;
                    meshRenderer.material.SetFloat("_SelectTex", 2);
                }
            }
            else if (UIPlaying.Instance.CurHalth < 2000)
            {
                if (curState != 2)
                {
                    curState = 2;
                    meshRenderer.material.SetFloat("_SelectTex", 1);
                }
            }
            else
            {
                if (curState != 3)
                {
                    curState = 3;
                    meshRenderer.material.SetFloat("_SelectTex", 0);
                }
            }
        }
    }
}
