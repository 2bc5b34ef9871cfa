using UnityEngine;

// The diseased organ a level takes out, on the organ in the scene. Its laser targets are children named "CutPoint"
// (layer 22, switched off by LazerFunc; SelectTool.SetLayerRecursively leaves them their layer). When none is left the
// organ comes loose as a cut-off limb does (Saw.CutOff): a Rigidbody in the throw container on layer "Throw", for the
// finger to throw away (CanBeMovedByFinger). Once thrown away (DestroyIfFar/DestroyIfInvisible) an excision's key step
// is done, and a replacement may drop the new organ (DataManager.canDropNewOrgan, HeartTool).
// getCurDarkCtl tells whether a bad organ has taken the darkening control in this level; UIPlaying clears it when a
// level starts.
public class BadOrgan : MonoBehaviour
{
    public static bool getCurDarkCtl;

    private bool isLoose;
    private bool isChange;

    void Update()
    {
        if (isLoose)
            return;
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.name == "CutPoint" && child.active)
                return;
        }

        isLoose = true;
        isChange = DiseaseMgr.Instance.curDiseaseType.ToString().Contains("Change");
        if (rigidbody == null)
            gameObject.AddComponent<Rigidbody>();
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;
        transform.parent = SelectTool.Instance.throwContainer.transform;
        SelectTool.Instance.SetLayerRecursively(gameObject, LayerMask.NameToLayer("Throw"));
        gameObject.AddComponent<DestroyIfFar>();
        gameObject.AddComponent<DestroyIfInvisible>();
        if (DataManager.Instance.curLevelIndex == 0 && UISBTutorial.Instance != null)
            UISBTutorial.Instance.ShowAdvice(0, true, 12, true);
        else if (DataManager.Instance.curLevelIndex == 2 && UIPlaying.Instance.needAdvice)
            UIPlaying.Instance.adviceIndex = 5;
    }

    void OnDestroy()
    {
        if (!isLoose || DataManager.Instance == null)
            return;
        if (isChange)
            DataManager.Instance.canDropNewOrgan = true;
        else
            DataManager.Instance.isKeyStepFinish = true;
    }
}
