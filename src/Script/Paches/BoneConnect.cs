/*
 * Breaking a bone flags it and cascades through its connectedBones list. Each connected bone on
 * layer 20 is detached: it gains physics, moves under throwContainer and goes to layer 28.
 */
using UnityEngine;
using System.Collections.Generic;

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
        // The flag is set before any recursion, so cycles among the connection lists stop instead
        // of looping.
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
                // A neighbour that is already broken is skipped entirely and not detached again; a
                // neighbour without BoneConnect is still detached.
                if (boneConnect.isBroken)
                {
                    continue;
                }
                boneConnect.OnBoneBreak();
            }
            BreakOff(bone);
        }
    }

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
