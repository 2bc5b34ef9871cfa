/*
 * Runs the drill tool. With one touch, each frame casts a ray from the bonePiece position, built
 * with the tool and main cameras, against layers 12, 20, 21 and 28. It switches bone-chip or blood
 * particles and the drill sound by the layer hit. Holding on one bone-layer object for over 0.5 s
 * detaches it so it falls away, and the first hit on a layer 21 or 12 object adds a blood marker
 * and a penalty. ToolBegin must run first to set the cameras and the list.
 */
using UnityEngine;
using System.Collections.Generic;


public class Drill : ToolInterface {
	public GameObject bonePiece;
	public GameObject bloodParticle;
	
	//用于判定连续操作点是否相同
	private GameObject oldHitGo;
	private GameObject curHitGo;
	private const float operateTimeInterval=.5f;
	private float operateTime;
	private bool findNewGo;
	
	private Camera toolCam;
	private Camera mainCam;
	
	/// <summary>
	/// Each object is penalised only once, because after its first bad hit it is added here and
	/// skipped on later frames.
	/// </summary>
	private List<GameObject> hitOrganList;//用于惩罚可能的误击
	
	/// <summary>
	/// 每产生一个碰撞 都检测一下这个碰撞是否是之前误击列表的对象
	/// </summary>
	void CheckCurrentOperate(){
		// Does nothing before ToolBegin has created the list.
		if(hitOrganList==null){return;}
		
		bool addInBadList=true;
		for(int i=0;i<hitOrganList.Count;i++){
			if(hit.transform.gameObject==hitOrganList[i]){
				addInBadList=false;
				break;
			}
		}
		if(addInBadList && IsBadOperate()){
			GenerateWrongBlood(hit,15);
			WrongOptPunish();
			//添加的是碰撞点上的碰撞体对象
			hitOrganList.Add(hit.transform.gameObject);
		}
	}
	
	void GenerateWrongBlood(RaycastHit tempHit,float num){
		// Blood markers appear only while the camera is in its close-up state, but the penalty in
		// CheckCurrentOperate still applies.
		if(!OperationCamMov.Instance.isIn){
			return;	
		}
		var go=Instantiate(SelectTool.Instance.wrongOptBloodPrb)as GameObject;
		go.transform.parent=SelectTool.Instance.wrongOptBloodContainer.transform;
		// On low performance the marker is still placed but emits no particles.
		go.transform.particleSystem.enableEmission=!DataManager.Instance.IsLowPerformance;
		go.transform.position=hit.point;
		go.transform.forward=hit.normal;
		
		MarkNum	markNum=go.transform.GetComponent<MarkNum>();
		if(markNum==null){
			markNum=go.AddComponent<MarkNum>();	
		}
		markNum.num=num;
		markNum.isHammer=true;
	}
	
	private GameObject drillGo;
	public override void ToolBegin(){
		drillGo=transform.GetChild(0).gameObject;
		
		findNewGo=false;
		mainCam=SelectTool.Instance.mainCamera;
		toolCam=SelectTool.Instance.toolCamera;
		//drill模型初始化位置
		drillGo.transform.localPosition=new Vector3(1.7f,-.048f,1.88f);
		drillGo.transform.localRotation=Quaternion.Euler(16.777f,260,12.5f);
		//初始化错误骨骼列表
		hitOrganList=new List<GameObject>();
	}
	
	
	private Ray ray;
	private RaycastHit hit;
	//drill 操作区域
	protected override bool IsRightOperate(){
		// Checks only layer 20 under the first touch.
		int layerMask=1<<20;
		ray=Camera.mainCamera.ScreenPointToRay(Input.touches[0].position);
		return Physics.Raycast(ray,100,layerMask);	
	}
	//误击判定
	protected override bool IsBadOperate(){
		return hit.transform.gameObject.layer==21 ||hit.transform.gameObject.layer==12;
	}
	
	
	//操作扣血
	protected override void RightOptPunish(){
		UIPlaying.Instance.CurHalth-=100;
		UIPlaying.Instance.LoseHealthVal+=10;
	}
	//误操作扣血
	protected override void WrongOptPunish(){
		UIPlaying.Instance.CurHalth-=150;
		UIPlaying.Instance.LoseHealthVal+=15;
	}
	//击中骨头发射一个粒子 击中器官发射另外一个粒子
	public override void ToolFunction(){
		if(Input.touchCount==1){
			
			//从toolsCamera 往 maincamera 点射线
			ray=ChangeRayFromCam1ToCam2(toolCam,mainCam,bonePiece.transform.position);
			
			//扩大局部显示
			if(OperationCamMov.Instance.isIn){
				transform.localScale=Vector3.one*2f;
			}
			if(Physics.Raycast(ray,out hit,100,(1<<12)|(1<<20)|(1<<21)|(1<<28))){
				CheckCurrentOperate();
				AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Drill);
				//打到骨头层
				if(hit.transform.gameObject.layer==20 || hit.transform.gameObject.layer==28){
					bonePiece.transform.particleSystem.enableEmission=true;
					bloodParticle.transform.particleSystem.enableEmission=false;
					
					curHitGo=hit.transform.gameObject;
					//判定是否换骨头
					if(curHitGo!=oldHitGo){
						// A different object restarts the timer. Misses and non-bone hits do not
						// update curHitGo, so returning to the same bone does not reset it.
						operateTime=Time.time;
						findNewGo=true;
					}

					//连续检查同一骨骼00.5秒是 让骨骼脱离父容器 独立飞
					if(findNewGo && Time.time-operateTime>operateTimeInterval){
						//设定为removed层
						curHitGo.layer=28;
						// Example: touching a bone first at 2.0 s and still touching it at 2.6 s
						// detaches it. It moves to layer 28, which the mask still includes and
						// which still counts as bone, and it gains a Rigidbody and two
						// self-destroy components.
						curHitGo.transform.parent=SelectTool.Instance.throwContainer.transform;
						//飞片添加一个刚体
						curHitGo.AddComponent<Rigidbody>();
						curHitGo.AddComponent<DestroyIfFar>();
						curHitGo.AddComponent<DestroyIfInvisible>();
						findNewGo=false;
					}
					
				}
				//打到非骨头层
				else{
					bloodParticle.transform.particleSystem.enableEmission=true;
					bonePiece.transform.particleSystem.enableEmission=false;
				}
			}else{
				AudioManager.Instance.StopSound(AudioManager.AudioType.S_Drill);
				bonePiece.transform.particleSystem.enableEmission=false;
				bloodParticle.transform.particleSystem.enableEmission=false;
			}
			oldHitGo=curHitGo;
			
			//手指离开联想 立刻停止所有粒子发射
			if(Input.touches[0].phase==TouchPhase.Ended){
				//隐藏骨屑
				bonePiece.transform.particleSystem.enableEmission=false;
				// Clearing oldHitGo and findNewGo on release means the next touch on the same bone
				// starts a new 0.5 s timer.
				oldHitGo=null;
				AudioManager.Instance.StopSound(AudioManager.AudioType.S_Drill);
				findNewGo=false;
				bloodParticle.transform.particleSystem.enableEmission=false;
			}
		}
	}
}
