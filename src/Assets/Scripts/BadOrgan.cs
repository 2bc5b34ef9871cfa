/*
 * Works only when the current disease is in its list; otherwise the component turns itself off and
 * hides its cut points. Update polls for active CutPoint children. When none is left, it turns the
 * organ into a falling body in the throw container, and the organ's later destruction sets one of
 * DataManager's flags.
 */
using UnityEngine;
using System.Collections.Generic;

// Cut at its "CutPoint"s, the level's bad organ comes loose; thrown away, it ends an excision or lets the new organ in.
public class BadOrgan : MonoBehaviour
{
    public static bool getCurDarkCtl;

    public List<DiseaseMgr.DiseaseType> diseases;

    private bool isLoose;
    private bool isChange;

    void Start()
    {
        if (diseases.Contains(DiseaseMgr.Instance.curDiseaseType))
        {
            getCurDarkCtl = true;
            return;
        }
        enabled = false;
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i).name == "CutPoint")
                transform.GetChild(i).gameObject.active = false;
        }
    }

    void Update()
    {
        // Once loose, polling stops.
        if (isLoose)
            return;
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.name == "CutPoint" && child.active)
                return;
        }

        isLoose = true;
        // A disease whose name contains "Change" makes the later destruction allow a new organ
        // instead of finishing the key step.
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
        // Skips organs that never came loose, and any destroy that happens while DataManager is
        // gone.
        if (!isLoose || DataManager.Instance == null)
            return;
        if (isChange)
            DataManager.Instance.canDropNewOrgan = true;
        else
            DataManager.Instance.isKeyStepFinish = true;
    }
}
