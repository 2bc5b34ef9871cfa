using UnityEngine;
using System.Collections.Generic;

// On a bone piece (layer 20) that the hammer can break off. Hammer calls OnBoneBreak on the piece it hits and then
// frees that piece itself (Rigidbody, throw container, layer 28); the pieces joined to it (connectedBones, e.g. the
// fragments of the same rib) come off with it in the same way.
public class BoneConnect : MonoBehaviour
{
    public List<GameObject> connectedBones;
    public bool isBroken;

    public void OnBoneBreak()
    {
        if (isBroken)
        {
            return;
        }
        isBroken = true;

        if (connectedBones == null)
        {
            return;
        }
        for (int i = 0; i < connectedBones.Count; i++)
        {
            GameObject bone = connectedBones[i];
            if (bone == null || bone == gameObject || bone.layer != 20)
            {
                continue;
            }
            BoneConnect boneConnect = bone.GetComponent<BoneConnect>();
            if (boneConnect != null)
            {
                if (boneConnect.isBroken)
                {
                    continue;
                }
                boneConnect.OnBoneBreak();
            }
            BreakOff(bone);
        }
    }

    //as Hammer and Drill free a piece
    static void BreakOff(GameObject bone)
    {
        if (bone.GetComponent<Rigidbody>() == null)
        {
            bone.AddComponent<Rigidbody>();
        }
        bone.AddComponent<DestroyIfFar>();
        if (SelectTool.Instance != null && SelectTool.Instance.throwContainer != null)
        {
            bone.transform.parent = SelectTool.Instance.throwContainer.transform;
        }
        bone.layer = 28;
        bone.AddComponent<DestroyIfInvisible>();
    }
}
