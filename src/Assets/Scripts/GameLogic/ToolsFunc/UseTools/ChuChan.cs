/*
 * Places the tool at a pose stored relative to the patient's body and starts the UI mini-game.
 * When a tutorial UI exists, it also locks the camera above the tool and switches the tutorial
 * state. OnDisable stops the game and its electric sound.
 */
using UnityEngine;


public class ChuChan : ToolInterface {
	//初始化 设置托盘出出现位置
	public override void ToolBegin(){
		SetChuChanPos();
		UIPlaying.Instance.StartChuChanGame();
		if(UITutorial.Instance!=null){
			UITutorial.Instance.ShowHighLightBtn(UITutorial.DisplayBtnType.CTGame,UITutorial.GestureType.Null);
			UITutorial.Instance.backBtn.active=true;
			UITutorial.Instance.HideGesture();
			UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.ChuChanRule);
			UITutorial.Instance.curTutorialStep=UITutorial.TutorialStep.ChuChanRule;
			
			//锁定摄像机
			OperationCamMov.Instance.LockFinger();
			// The camera is placed 7.4 units above the tool, pointed straight down, then turned
			// about world forward by the angle between its up and the body's up.
			OperationCamMov.Instance.transform.position=transform.position+Vector3.up*7.4f;
			//摄像机的位置 要和 患者上方向一致
			OperationCamMov.Instance.transform.localEulerAngles=new Vector3(90,180,0);
			float angle=Vector3.Angle(OperationCamMov.Instance.transform.up,SelectTool.Instance.patientBody.transform.up);
			OperationCamMov.Instance.transform.Rotate(Vector3.forward,angle,Space.World);
			
			UIPlaying.Instance.toolCancelBoxCollider.enabled=false;
			OperationCamMov.Instance.maskGo.active=false;
			UIPlaying.Instance.arrowBoxCollider.enabled=false;
			if(OperationCamMov.Instance.curScence==OperationCamMov.ScenceName.SmallCase || OperationCamMov.Instance.curScence==OperationCamMov.ScenceName.BattlefiledHospital){
				// Layer 27 is added to the culling mask only in these two scenes.
				Camera.mainCamera.cullingMask|=1<<27;
			}
		}
	}
	
	void SetChuChanPos(){
		// Parenting to the body for a moment lets the stored local position and angles be applied
		// in the body's space. Unparenting then keeps the resulting world pose.
		transform.parent=SelectTool.Instance.patientBody.transform;
		transform.localPosition=SelectTool.Instance.chuChanLocalPos;
		transform.localEulerAngles=SelectTool.Instance.chuChanLocalEuler;
		transform.parent=null;
	}
	
	void OnDisable(){
		if(UIPlaying.Instance!=null){
			UIPlaying.Instance.StopChuChanGame();
		}
		AudioManager.Instance.StopSound(AudioManager.AudioType.S_Electric2);
	}
}
