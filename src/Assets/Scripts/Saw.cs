/*
 * Implements a saw tool that follows a single touch by raycasting onto layers 9 and 12, moving
 * itself to the hit point and running blood, sound and blade animation while over a surface. While
 * the touch stays within 1.5 units of the amputation position for the current disease type, the
 * blade slides from its start pose to its end pose over four seconds, and then CutOff severs the
 * limb and marks the key step finished. ToolBegin must run before ToolFunction, because it fills
 * the child references, timing values and amputation position that ToolFunction and
 * IsNearOperatePos read. IsRightOperate reports the cut, and IsBadOperate flags touches more than
 * 3 units from the amputation position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Saw : ToolInterface
{
	Ray ray;
	RaycastHit hit;
	GameObject curHitGo;
	GameObject oldHitGo;

	GameObject blood;
	GameObject sawGo;
	/// <summary>
	/// Holds -1 while no stroke is running; it is set on the first hit frame and reset to -1
	/// whenever the touch leaves a surface or lifts.
	/// </summary>
	float startTime;
	float sawTimeInterval;

	Vector3 sawOriPos;
	Vector3 sawTarPos;

	GameObject sawAni;
	public List<GameObject> armAndLeg;
	Vector3 amputationPos;

	/// <summary>
	/// True while the blade was near the target, so the blade snaps back to its start pose only
	/// once after the touch drifts away.
	/// </summary>
	bool onece;

	bool isCutOff;

	/// <summary>
	/// 设置工具的属性
	/// </summary>
	public override void ToolBegin ()
	{
		GetArmAndLegInfo ();

		isCutOff = false;
		canLoseOnece = true;

		blood = transform.FindChild ("Blood").gameObject;
		sawGo = transform.FindChild ("SawGo").gameObject;
		sawAni = sawGo.transform.GetChild(0).gameObject;
		sawTimeInterval = 4;
		startTime = -1;

		// Local blade positions at the start and end of a stroke; the stroke interpolates between
		// them.
		sawOriPos = new Vector3 (0, 0.266f, -0.265f);
		sawTarPos = new Vector3 (0, -0.1f, 0.265f);
	}

	/// <summary>
	/// 工具的功能
	/// </summary>
	public override void ToolFunction ()
	{
		if (Input.touchCount==1) {
			
			ray = Camera.mainCamera.ScreenPointToRay (Input.touches [0].position);

			// The mask limits hits to layers 9 and 12, so limbs that CutOff moves to layer 14 can
			// no longer be hit.
			if (Physics.Raycast (ray, out hit, 100, 1 << 9 | 1 << 12)) {

				if (startTime < 0) {
					startTime = Time.time;
					sawAni.animation.Play();
				}

				AudioManager.Instance.PlaySound (AudioManager.AudioType.S_Saw);

				curHitGo = hit.transform.gameObject;

				transform.position = hit.point;
				transform.up = hit.normal;
				blood.transform.particleSystem.enableEmission = true;

				// An object the saw has moved off is put back on layer 12 unless it is a severed
				// limb on layer 14.
				if (curHitGo != oldHitGo && oldHitGo != null && oldHitGo.layer != 14) {
					oldHitGo.layer = 12;
				}

				if (IsNearOperatePos()) {
					float tempTime = Time.time - startTime;
					if (tempTime < sawTimeInterval) {
						// Example: 2 seconds into a 4 second interval gives t = 0.5, so the blade
						// sits at (0, 0.083, 0), halfway between the two poses.
						sawGo.transform.localPosition = Vector3.Lerp (sawOriPos, sawTarPos, tempTime / sawTimeInterval);
					} else {
						sawGo.transform.localPosition = sawTarPos;
						// This runs on every later frame too, but CutOff returns early once
						// isCutOff is set.
						CutOff ();
					}

					onece = true;

				} else if (onece) {
					onece = false;
					sawGo.transform.localPosition = sawOriPos;
				}

			} else {
				if (curHitGo != null && curHitGo.layer != 14) {
					curHitGo.layer = 12;
				}
				curHitGo = null;

				blood.transform.particleSystem.enableEmission = false;
				// Parking the tool at (100, 100, 100) moves it away from the body while nothing is
				// hit.
				transform.position = Vector3.one * 100;
				startTime = -1;

				sawAni.animation.Stop ();
				AudioManager.Instance.StopSound (AudioManager.AudioType.S_Saw);
			}

			// 手指离开屏幕时，停止检测
			if (Input.touches [0].phase == TouchPhase.Ended) {
				if (curHitGo != null && curHitGo.layer != 14) {
					curHitGo.layer = 12;
				}
				curHitGo = null;
				
				blood.transform.particleSystem.enableEmission = false;
				transform.position = Vector3.one * 100;
				startTime = -1;
				
				sawAni.animation.Stop ();
				AudioManager.Instance.StopSound (AudioManager.AudioType.S_Saw);
			}

			CheckOperate();

		}
		else {

			if (curHitGo != null && curHitGo.layer != 14) {
				curHitGo.layer = 12;
			}
			curHitGo = null;
			
			blood.transform.particleSystem.enableEmission = false;
			transform.position = Vector3.one * 100;
			startTime = -1;
			
			sawAni.animation.Stop ();
			AudioManager.Instance.StopSound (AudioManager.AudioType.S_Saw);
		}

		// Remembered so the next frame can restore the layer of an object the touch has left.
		oldHitGo = curHitGo;
	}

	void GetArmAndLegInfo()
	{
		armAndLeg = new List<GameObject> ();

		Transform tempTransform;

		// A missing child is skipped, so the list can hold fewer than four limbs.
		tempTransform = SelectTool.Instance.patientBody.transform.FindChild ("ArmLeft");
		if (tempTransform != null) {
			armAndLeg.Add(tempTransform.gameObject);
		}
		
		tempTransform = SelectTool.Instance.patientBody.transform.FindChild ("ArmRight");
		if (tempTransform != null) {
			armAndLeg.Add(tempTransform.gameObject);
		}
		
		tempTransform = SelectTool.Instance.patientBody.transform.FindChild ("LegLeft");
		if (tempTransform != null) {
			armAndLeg.Add(tempTransform.gameObject);
		}
		
		tempTransform = SelectTool.Instance.patientBody.transform.FindChild ("LegRight");
		if (tempTransform != null) {
			armAndLeg.Add(tempTransform.gameObject);
		}

		amputationPos = SelectTool.Instance.amputationPos;
	}

	bool IsNearOperatePos()
	{
		// Each amputation type checks the same 1.5 unit radius; arms turn the blade -90 degrees
		// about Y, and legs tilt it to 314 degrees about X. Any other disease type returns false,
		// so the blade never advances.
		if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ArmLeft_Amputation &&
		    Vector3.Distance (transform.position, amputationPos) < 1.5f) {
			sawGo.transform.localRotation = Quaternion.Euler(0, -90, 0);
			return true;
		}

		if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.ArmRight_Amputation &&
		    Vector3.Distance (transform.position, amputationPos) < 1.5f) {
			sawGo.transform.localRotation = Quaternion.Euler(0, -90, 0);
			return true;
		}

		if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.LegRight_Amputation &&
		    Vector3.Distance (transform.position, amputationPos) < 1.5f) {
			sawGo.transform.localRotation = Quaternion.Euler(314, 0, 0);
			return true;
		}

		if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.LegLeft_Amputation &&
		    Vector3.Distance (transform.position, amputationPos) < 1.5f) {
			sawGo.transform.localRotation = Quaternion.Euler(314, 0, 0);
			return true;
		}

		return false;
	}

	// 是否正确的操作
	protected override bool IsRightOperate ()
	{
		return isCutOff;
	}

	/// <summary>
	/// 是否进行了错误的选择或者操作
	/// </summary>
	protected override bool IsBadOperate ()
	{
		ray = Camera.mainCamera.ScreenPointToRay (Input.touches [0].position);
		Physics.Raycast (ray, out hit, 100, 1 << 12);
		// The hit point is compared with the amputation position, and a distance over 3 units
		// counts as a bad operation.
		return Vector3.Distance (hit.point, SelectTool.Instance.amputationPos) > 3;
	}

	protected override void RightOptPunish ()
	{
		// Both punishments take 300 health; they differ only in the lost-health tally, 15 here and
		// 20 for a wrong operation.
		UIPlaying.Instance.CurHalth -= 300f;
		UIPlaying.Instance.LoseHealthVal += 15;
	}
	
	protected override void WrongOptPunish ()
	{
		UIPlaying.Instance.CurHalth -= 300f;
		UIPlaying.Instance.LoseHealthVal += 20;
	}

	void CutOff()
	{
		if (isCutOff) {
			return;
		}

		// If the body has no SetPatientPos, isCutOff stays false, so the next frame tries the cut
		// again.
		SetPatientPos setPos = SelectTool.Instance.patientBody.GetComponent <SetPatientPos> ();
		if (setPos == null) {
			return;
		}

		// 切断肢体部分着色
		MeshRenderer mr = setPos.sickBody.GetComponent <MeshRenderer> ();
		if (mr != null) {
			mr.material = setPos.cutMat;
		}	

		mr = setPos.sickBodyPart.GetComponent <MeshRenderer> ();
		if (mr != null) {
			mr.material = setPos.cutMat;
		}

		// 创建血液
		setPos.amputationBlood.transform.particleSystem.enableEmission = true;

		// 添加刚体，让切断的肢体掉落
		setPos.sickBody.AddComponent <Rigidbody> ();
		setPos.sickBody.rigidbody.useGravity = true;
		setPos.sickBody.rigidbody.isKinematic = false;
		// The high drag makes the dropped limb fall slowly.
		setPos.sickBody.rigidbody.drag = 100;
		// Layer 14 keeps the limb out of the saw's raycast mask and out of the layer-12 resets.
		setPos.sickBody.layer = 14;
		setPos.sickBody.transform.parent = SelectTool.Instance.throwContainer.transform;
		setPos.sickBody.AddComponent <DestroyIfFar> ();
		setPos.sickBody.AddComponent <DestroyIfInvisible> ();
		// Set only after the limb is detached, so a second call returns early and cannot add a
		// second rigidbody.
		isCutOff = true;

		// 完成这一步骤
		DataManager.Instance.isKeyStepFinish = true;
	}
}
