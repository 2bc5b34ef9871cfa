/*
 * Shows the current disease on a CT view of the organs by swapping sprite names, raising depths or
 * activating child objects. Start applies it for level indices 0 to 20 outside the Normal scene;
 * otherwise it applies it only once the CT game is finished and won. InitState first hides the
 * optional organ parts, and SetDisease then reveals the one that matches DiseaseMgr's current
 * type. Each OnEnable waits until the end of the frame, resets the parts and reruns Start, so the
 * view follows the current state whenever it is shown.
 */
using UnityEngine;
using System.Collections;

public class CTResult : MonoBehaviour
{

    public UISprite kidneyLeft;
    public UISprite kidneyRight;
    public UISprite liver;
    public UISprite lung;
    public UISprite heart;
    public UISprite brain;
    public UISprite dachang;
    public UISprite gallbladder;
    public UISprite pancreas;
    public UISprite spleen;
    private UISprite stomachSprite;

    void Start()
    {
        // For example, curLevelIndex 5 in a non-Normal scene shows the disease at once, while
        // curLevelIndex 25, or any level in the Normal scene, needs both finishCTGame and
        // winCTGame to be true.
        if (DataManager.Instance.curLevelIndex >= 0 &&
            DataManager.Instance.curLevelIndex < 21 &&
            OperationCamMov.Instance.curScence != OperationCamMov.ScenceName.Normal)
        {
            InitState();
            SetDisease();
        }
        else
        {
            if (DataManager.Instance.finishCTGame && DataManager.Instance.winCTGame)
            {
                InitState();
                SetDisease();
            }
        }
    }

    void OnEnable()
    {            
        StartCoroutine(ResetDiseaseState());
    }

    void SetDisease()
    {
        // Both foreign-body groups are hidden first, so only the ForeignBody or
        // Dachang_ForeignBody case turns one back on.
        var changForeignBody = transform.Find("ForeignBody/Chang").gameObject;
        var stomachForeignBody = transform.Find("ForeignBody/Stomach").gameObject;//子弹 异物

        stomachSprite = transform.FindChild("Stomach").GetComponent<UISprite>();

        changForeignBody.SetActiveRecursively(false);
        stomachForeignBody.SetActiveRecursively(false);
        // Types with no case here, such as the limb amputations, leave the organs as InitState set
        // them.
        switch (DiseaseMgr.Instance.curDiseaseType)
        {
            case DiseaseMgr.DiseaseType.Heart_Change:
                heart.gameObject.active = true;
                // InitState hides the heart, so it appears only for this type and is drawn at
                // depth 50.
                heart.depth = 50;
                break;
            case DiseaseMgr.DiseaseType.KidneyLeft_Change:
            case DiseaseMgr.DiseaseType.KidneyLeft_Excise:
                // Changed and excised kidneys share the red sprite and a raised depth of 100.
                kidneyLeft.spriteName = "shen_l_red";
                kidneyLeft.depth = 100;
                break;

            case DiseaseMgr.DiseaseType.KidneyRight_Change:
            case DiseaseMgr.DiseaseType.KidneyRight_Excise:
                kidneyRight.spriteName = "shen_r_red";
                kidneyRight.depth = 100;
            break;

            case DiseaseMgr.DiseaseType.Brain_Change:
                brain.spriteName = "danao_red";
                break;

            case DiseaseMgr.DiseaseType.Liver_Change:
                liver.spriteName = "gan_red";
                break;

            case DiseaseMgr.DiseaseType.LiverLeft_Cut:
                // Each liver cut type reveals one named child; InitState has already hidden all of
                // the liver's children.
                liver.transform.FindChild("LeftPart").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.LiverRight_Cut:
                liver.transform.FindChild("RightPart").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.Appendix_Excise:
                dachang.transform.GetChild(0).gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.LungLeft_Excise:
                lung.transform.FindChild("LeftLung").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.LungRight_Excise:
                lung.transform.FindChild("RightLung").gameObject.active = true;
                break;

            // The small lung cut shows only the lower part, and the large cut below adds the
            // middle part.
            case DiseaseMgr.DiseaseType.LungLeftMin_Cut:
                lung.transform.Find("LeftLung/LungDown").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.LungRightMin_Cut:
                lung.transform.FindChild("RightLung/LungDown").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.LungLeftMax_Cut:
                lung.transform.Find("LeftLung/LungDown").gameObject.active = true;
                lung.transform.Find("LeftLung/LungMid").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.LungRightMax_Cut:
                lung.transform.Find("RightLung/LungDown").gameObject.active = true;
                lung.transform.Find("RightLung/LungMid").gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.GallBladder_Excise:
                gallbladder.spriteName = "dan_red";
                gallbladder.depth = 100;
                break;

            case DiseaseMgr.DiseaseType.Pancreas_Excise:
                pancreas.spriteName = "yixian_red";
                pancreas.depth = 100;
                break;

            case DiseaseMgr.DiseaseType.AdrinalGlandLeft_Excise:
                // The adrenal gland is the first child of each kidney sprite, and InitState hides
                // it.
                kidneyLeft.transform.GetChild(0).gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.AdrinalGlandRight_Excise:
                kidneyRight.transform.GetChild(0).gameObject.active = true;
                break;

            case DiseaseMgr.DiseaseType.Spleen_Excise:
                spleen.spriteName = "pi_red";
                break;

            case DiseaseMgr.DiseaseType.ForeignBody:
                stomachForeignBody.SetActiveRecursively(true);
                break;

            case DiseaseMgr.DiseaseType.Dachang_ForeignBody:
                changForeignBody.SetActiveRecursively(true);
                break;

            case DiseaseMgr.DiseaseType.Stomach_Change:

                stomachSprite.spriteName = "wei_red";
                stomachSprite.depth = 100;
                break;
        }
    }

    void InitState()
    {
        dachang.transform.GetChild(0).gameObject.active = false;
        // Deactivating the liver recursively and then reactivating only its root hides its cut
        // parts while the organ itself stays visible; the lung below uses the same pattern.
        liver.gameObject.SetActiveRecursively(false);
        liver.gameObject.active = true;

        heart.gameObject.active = false;

        lung.gameObject.SetActiveRecursively(false);
        lung.gameObject.active = true;

        kidneyLeft.transform.GetChild(0).gameObject.active = false;
        kidneyRight.transform.GetChild(0).gameObject.active = false;

    }

    IEnumerator ResetDiseaseState()
    {
        // The reset and the rerun of Start are deferred to the end of the frame in which the
        // object was enabled.
        yield return new WaitForEndOfFrame();
        InitState();
        Start(); // the disease shows only as Start allows it
    }
}
