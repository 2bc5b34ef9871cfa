/*
 * Lets the player drop a heart organ. While a single touch is held, the heart is parked far away
 * with gravity off. When that touch ends, the heart is placed along the touch ray in front of the
 * main camera with gravity on, as long as the tool was usable when ToolSelfFunction last ran.
 * ToolSelfFunction keeps that flag and the heart's scale in step with the operation camera. A drop
 * can mark the key step finished and advance the advice or tutorial.
 */
using UnityEngine;

public class HeartTool : ToolInterface
{
    public GameObject heartGO;

    /// <summary>
    /// Copied from UIPlaying.CanToolUsed in ToolSelfFunction; it starts false, so no drop can
    /// happen before that method has run.
    /// </summary>
    private bool lastCanToolUsed;

    public override void ToolBegin()
    {
        lastCanToolUsed = false;

        UIPlaying.Instance.toolCancelBtn.transform.parent.gameObject.SetActiveRecursively( false );

        if( DataManager.Instance.curLevelIndex < 0 )
        {
            Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint( SelectTool.Instance.heartOriPos );
            Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint( screenPos );
            worldPos.z = 0.0f; 

            UITutorial.Instance.SetClickGesture( UITutorial.Instance.transform.InverseTransformPoint( worldPos ), null );
        }
    }

    public override void ToolFunction()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (!lastCanToolUsed)
                {
                    return;
                }
                // Moves the tool itself to (100, 100, 100) once the heart is released.
                transform.position = Vector3.one * 100;

                Ray ray = Camera.mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
                // The heart appears 4 units along the touch ray, or 10 when the camera is in.
                float dropDistance = 4;
                if (OperationCamMov.Instance.isIn)
                {
                    dropDistance = 10;
                }
                heartGO.transform.position = Camera.mainCamera.transform.position + ray.direction * dropDistance;
                heartGO.transform.forward = Vector3.up;
                // Velocity is cleared so that the heart falls from rest at its new position.
                heartGO.rigidbody.velocity = Vector3.zero;
                heartGO.rigidbody.useGravity = true;
                if (DataManager.Instance.canDropNewOrgan)
                    DataManager.Instance.isKeyStepFinish = true;
                if (DataManager.Instance.canDropNewOrgan && DataManager.Instance.curLevelIndex == 0 && UISBTutorial.Instance != null)
                    UISBTutorial.Instance.ShowAdvice(0, true, 15, true);

                if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectHeart)
                {
                    UIPlaying.Instance.EnableCamMovBtn();
                    UITutorial.Instance.ShowHighLightBtn(UITutorial.DisplayBtnType.CamMovBtn, UITutorial.GestureType.Click);
                    UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.GetOut);
                }
            }
            else
            {
                // While the finger is still down, the heart is kept at (100, 100, 100) without
                // gravity, so it cannot fall before release.
                heartGO.transform.position = Vector3.one * 100;
                heartGO.rigidbody.useGravity = false;
            }
        }

    }

    public override void ToolSelfFunction()
    {
        if (UIPlaying.Instance != null)
        {
            lastCanToolUsed = UIPlaying.Instance.CanToolUsed;
        }

        if (OperationCamMov.Instance != null)
        {
            if (OperationCamMov.Instance.isIn)
            {
                heartGO.transform.localScale = Vector3.one;
                transform.localScale = Vector3.one;
            }
            else
            {
                // Outside the camera-in view the heart is shown at 0.3 scale, and the tool's own
                // scale is left unchanged.
                heartGO.transform.localScale = Vector3.one * 0.3f;
            }
        }
    }

}
