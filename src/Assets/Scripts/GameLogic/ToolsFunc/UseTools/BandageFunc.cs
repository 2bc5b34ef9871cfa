/*
 * Lets the player lay a bandage strip by swiping across the patient. When a touch begins, a strip
 * object is created from a template. On each later touch frame the tool turns toward the swipe,
 * and the strip's mesh is rebuilt by casting rays along the swipe onto layers 29 and 12. When the
 * touch ends, an empty strip is discarded and the strip is tested against each wound under
 * cureWoundContainer. A covered wound lowers LoseHealthVal, is destroyed along with all strips,
 * and moves the level or tutorial prompts on. ToolBegin must run before ToolFunction because it
 * creates the lists, the template and the ray step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BandageFunc : ToolInterface {
	private Vector3 touchStartPos;//绘制点起始滑动位置
	private Vector3 touchEndPos;//绘制结束点滑动位置
	private Quaternion startRotation;//初始tool旋转
	
	private float woundLen;//绘制伤口长度
	/// <summary>
	/// Points hit on the body. At first these are the raw hits along the screen swipe; they are
	/// then replaced by world-space samples every 0.05 units. woundNor holds the matching hit
	/// normals, which are later overwritten with their running average.
	/// </summary>
	private List<Vector3> woundPos;//绘制伤口点列表
	private List<Vector3> woundNor;
	
	/// <summary>
	/// Side points found for each centre sample. A row is only complete when both lists got a
	/// point, so the mesh uses the shorter of the two counts.
	/// </summary>
	private List<Vector3> leftWoundPos;
	private List<Vector3> rightWoundPos;
	
	private Vector3 woundDir;
	private float maxWoundLen;//最大绘制长度
	
	private Ray ray;
	private RaycastHit hit;
	
	private MeshFilter woundMeshFilter;//身体绘制纸带mesh组
	/// <summary>
	/// Scales with screen area: 4 px on a 640×600 screen, 16 px on a 1280×1200 screen.
	/// </summary>
	private float rayStep;		//两个绘制点发射射线间隔
	
	/// <summary>
	/// Template strip loaded in ToolBegin. Each stroke instantiates a copy of it, and OnDisable
	/// destroys it.
	/// </summary>
	private GameObject bandageMesh;
	private GameObject cureWoundContainer;
	
	private LineRenderer bandageLineRenderer; 	//静态纸带
	public Material highMeshMat;				//贴图纸帯材质
	
	/// <summary>
	/// True when the bandage is not equipped. CheckCureWound then gives the smaller health reward.
	/// </summary>
	private bool isLowTool;		//是高品质还未低品质
	/// <summary>
	/// Half-width of the strip in world units. It starts at 0.3 and is reset to a value from 0.2 to
	/// 0.4 whenever the camera scale changes.
	/// </summary>
	private float woundWidth;
	
	/// <summary>
	/// Prepares a drawing session. It picks the model and strip material by whether the bandage is
	/// equipped, prepares the strip template, and creates the lists that DrawWoundMesh fills.
	/// </summary>
	public override void ToolBegin(){
		//实例化工具
		bandageMesh=Instantiate(Resources.Load("Assistant/Bandage"),Vector3.zero,Quaternion.identity)as GameObject;
		// An equipped bandage shows the first grandchild, hides the first child and gives the
		// template highMeshMat. Otherwise the visibility is reversed and the template keeps its
		// own material.
		if(DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Bandage)){
			transform.GetChild(0).GetChild(0).gameObject.active=true;	//显示model高模
			transform.GetChild(0).gameObject.active=false; 				//隐藏model模型	
			isLowTool=false;
			bandageMesh.GetComponent<MeshRenderer>().material=highMeshMat;
		}else{
			transform.GetChild(0).GetChild(0).gameObject.active=false;//隐藏model高模
			transform.GetChild(0).gameObject.active=true;//显示model模型	
			isLowTool=true;
		}
		//低性能情况下 给模型添加一个lineRenderer 用于绘制静态图片 而不显示绘制mesh图片
		if(DataManager.Instance.IsLowPerformance){
			// Because the zero-width LineRenderer is added to the template, every strip
			// instantiated from it carries one for GenerateBandageMeshGo to widen.
			var lineRenderer=bandageMesh.AddComponent<LineRenderer>();
			lineRenderer.SetVertexCount(2);
			lineRenderer.SetWidth(0,0);
		}
		//用于判定是否已经切割伤口的引用
		cureWoundContainer=SelectTool.Instance.cureWoundContainer;

		//局部缩小
		transform.GetChild(0).localScale=Vector3.one*.6f;
		//射线检测步长
		rayStep=4*(Screen.height*Screen.width)/(640*600.0f);
		//记录检测点
		woundPos=new List<Vector3>();
		woundNor=new List<Vector3>();
		leftWoundPos=new List<Vector3>();
		rightWoundPos=new List<Vector3>();
		woundWidth=.3f;//绘制伤口宽度范围
		//设置初始化角度
		startRotation=Quaternion.Euler(90,180,0);

		//监听摄像机缩放
		if(OperationCamMov.Instance!=null){
			// OnDisable removes this handler again, so each ToolBegin should be paired with an
			// OnDisable to avoid adding it twice.
			OperationCamMov.Instance.OnScaleChange+=OnCamScaleChange;
		}
		
		//判定是否引导阶段
		if(DataManager.Instance.curLevelIndex<0){
			// A negative level index means the tutorial. The looping gesture runs between points
			// 1.2 units on either side of tutorialPos along world forward, projected into screen
			// space.
			Vector3 starPos=SelectTool.Instance.tutorialPos-Vector3.forward*1.2f;
			Vector3 endPos=SelectTool.Instance.tutorialPos+Vector3.forward*1.2f;
			Vector3 worldstarPos=Camera.mainCamera.WorldToScreenPoint(starPos);
			Vector3 worldendPos=Camera.mainCamera.WorldToScreenPoint(endPos);
			//重复动态手势
			UITutorial.Instance.SetMovStraightGesture(worldstarPos,worldendPos,UITweener.Style.Loop);
		}
		
	}
	
	//如果绘制的区域过小 销毁这个绘制单元
	void CheckBandageMeshAvailable(){
		// A built strip has at least 9 vertices (three per row, at least three rows). Fewer than 6
		// therefore means DrawWoundMesh returned an empty mesh for a short or off-body swipe.
		if(woundMeshFilter!=null &&woundMeshFilter.mesh.vertices.Length<6){
			Destroy(woundMeshFilter.transform.gameObject);
		}
	}
		
	//生成绘制bandageGo 纸带
	void GenerateBandageMeshGo(){
		// Each stroke gets its own copy under bandageContainer, so earlier strips stay visible
		// until a wound is covered or the tool is disabled.
		var bandageGo=Instantiate(bandageMesh)as GameObject;
		bandageGo.transform.parent=SelectTool.Instance.bandageContainer.transform;
		woundMeshFilter=bandageGo.GetComponent<MeshFilter>();
		//如果是低性能直接用线代替绘制
		if(DataManager.Instance.IsLowPerformance){
			// On low performance the mesh renderer is hidden and a 0.6-wide line with the same
			// material is shown instead. Its end points start at the origin and are set later by
			// DrawWoundMesh.
			bandageLineRenderer=bandageGo.GetComponent<LineRenderer>();
			bandageLineRenderer.SetVertexCount(2);
			bandageLineRenderer.SetPosition(0,Vector3.zero);
			bandageLineRenderer.SetPosition(1,Vector3.zero);
			bandageLineRenderer.SetWidth(.6f,.6f);
			woundMeshFilter.renderer.enabled=false;
			bandageLineRenderer.material=woundMeshFilter.renderer.material;
		}
	}
	
	public override void ToolFunction(){
		// Only single-finger input draws. With two or more touches nothing changes and the strip
		// stays as last built.
		if(Input.touchCount==1){
			//开始绘制 生成绘制mesh
			if(Input.touches[0].phase==TouchPhase.Began){
				// The Began frame also falls through to the rotation and rebuild below, so the new
				// strip gets a mesh on its first frame.
				GenerateBandageMeshGo();
				touchStartPos=Input.touches[0].position;
			}
			//结束绘制 检测是否伤口划到 划到有奖励
			else if(Input.touches[0].phase==TouchPhase.Ended){
				//检查当前绘制得面板是否够大 不够大 destroy
				CheckBandageMeshAvailable();
				//检测伤口
				CheckCureWound();
				// Clearing the reference stops later frames and ToolSelfFunction from rebuilding
				// or testing the finished strip.
				woundMeshFilter=null;
				return;
			}
			
			//绘制过程中不断获得结束位置
			touchEndPos=Input.touches[0].position;

			//计算生成绘制纸带 工具旋转
			Quaternion bandageRotation=Quaternion.FromToRotation(Vector3.up,touchEndPos-touchStartPos);
			// The swipe vector lies in the screen plane, so the rotation is about z. Moving its
			// negated z part into y and clearing z turns it into a turn about y. For example, a
			// swipe straight right gives −90° about z, which becomes +90° about y before
			// startRotation is applied.
			bandageRotation.y=-bandageRotation.z;
			bandageRotation.z=0;
			transform.rotation=startRotation*bandageRotation;
		
			//绘制纸带样式
			if(woundMeshFilter==null){return;}
			// Each frame builds a fresh Mesh, so the previous one is destroyed before the new one
			// is assigned.
			Destroy(woundMeshFilter.mesh);
			woundMeshFilter.mesh=DrawWoundMesh(touchStartPos,touchEndPos);
			
		}
	}
		
	public override void ToolSelfFunction(){
		// Handles release through the mouse. With no touches, releasing button 0 runs the same
		// wound test as a touch Ended.
		if(Input.touchCount==0 && Input.GetMouseButtonUp(0)){
			CheckCureWound();
		}
	}
		
	/// <summary>
	/// Tests the current strip against every child of cureWoundContainer that has a MeshFilter. It
	/// uses the first three and last three vertices of each mesh as its two end rows and ignores
	/// height.
	/// </summary>
	void CheckCureWound(){
		//判定绘制纸带mesh是否可用
		if(woundMeshFilter==null){
			return;
		}
		// Fewer than 6 vertices means the strip holds the empty mesh from a failed draw.
		if(woundMeshFilter.mesh.vertices.Length<6){
			return;
		}
		//遍历所有cutwound格子 用于判定绘制纸带是否能覆盖伤口cutwoundmesh
		GameObject cutWoundGo=null;
		for(int i=0;i<cureWoundContainer.transform.childCount;i++){
			cutWoundGo=cureWoundContainer.transform.GetChild(i).gameObject;
			if(cutWoundGo==null){continue;}
			MeshFilter cutMesh=cutWoundGo.GetComponent<MeshFilter>();
			if(cutMesh==null){continue;}
			
			//找出cutMesh四个顶点
			int cutVertNum=cutMesh.mesh.vertices.Length;
			int bandageVertNum=woundMeshFilter.mesh.vertices.Length;
			Vector3[] cutMeshVer=cutMesh.mesh.vertices;//cutwoundmesh顶点列表
			Vector3[] bandageMeshVer=woundMeshFilter.mesh.vertices;//bandagemesh顶点列表

			//cut四角顶点
			Vector3 vex_1=cutMeshVer[1]-cutMeshVer[0];		//左角顶点 与第二个点的向量
			Vector3 vex_2=cutMeshVer[2]-cutMeshVer[0];		//左角顶点 与第三个点的向量
			Vector3 vex_3=cutMeshVer[cutVertNum-2]-cutMeshVer[cutVertNum-3];	//右角顶点 与第三个(逆数)点的向量
			Vector3 vex_4=cutMeshVer[cutVertNum-1]-cutMeshVer[cutVertNum-3];	//右角顶点 与最末尾端点的向量
			//bandage四角顶点
			Vector3 meshVex_1=bandageMeshVer[1]+woundMeshFilter.transform.position-cutMeshVer[0]-cutMesh.transform.position;		//左角顶点 与第二个点的向量
			Vector3 meshVex_2=bandageMeshVer[2]+woundMeshFilter.transform.position-cutMeshVer[0]-cutMesh.transform.position;		//左角顶点 与第三个点的向量
			Vector3 meshVex_3=bandageMeshVer[bandageVertNum-2]+woundMeshFilter.transform.position-cutMeshVer[cutVertNum-3]-cutMesh.transform.position;	//右角顶点 与第三个(逆数)点的向量
			Vector3 meshVex_4=bandageMeshVer[bandageVertNum-1]+woundMeshFilter.transform.position-cutMeshVer[cutVertNum-3]-cutMesh.transform.position;	//右角顶点 与最末尾端点的向量
			//cut长边
			Vector3 cutVec=cutMeshVer[cutVertNum-3]-cutMeshVer[0];
			//bandagemesh长方向
			Vector3 bandageVec=bandageMeshVer[bandageVertNum-3]-bandageMeshVer[0];
			// Zeroing y makes every comparison in the horizontal plane, so height differences on
			// the body do not change the result.
			cutVec.y=0;
			
			vex_1.y=0;
			vex_2.y=0;
			vex_3.y=0;
			vex_4.y=0;
			
			meshVex_1.y=0;
			meshVex_2.y=0;
			meshVex_3.y=0;
			meshVex_4.y=0;
			
			bandageVec.y=0;
			//cutmesh方向和属性meshfilter方向
			if(Vector3.Dot(bandageVec,cutVec)<0){
				//meshVex&Vex
				//1&3吻合
				//2&4吻合
				if(!(Vector3.Dot(meshVex_1,vex_3)<0 ||Vector3.Dot(meshVex_2,vex_4)<0 || Vector3.Dot(meshVex_3,vex_1)<0 ||Vector3.Dot(meshVex_4,vex_2)<0)){
					if(cutWoundGo!=null){
						KnifeWoundMgr knifeWoundMgr=cutWoundGo.GetComponent<KnifeWoundMgr>();
						if(knifeWoundMgr!=null){
							// Example: a loseVal of 20 lowers LoseHealthVal by 4 with the
							// unequipped tool and by 5 with the equipped one. A wound without a
							// KnifeWoundMgr gives 3 or 4 instead.
							UIPlaying.Instance.LoseHealthVal-=isLowTool? knifeWoundMgr.loseVal/5:knifeWoundMgr.loseVal/4;
						}else{
							UIPlaying.Instance.LoseHealthVal-=isLowTool?3:4;
						}
					}else{
						UIPlaying.Instance.LoseHealthVal-=isLowTool?3:4;
					}
					//消灭纸带mesh
					for(int j=0;j<SelectTool.Instance.bandageContainer.transform.childCount;j++){
						// Destroy takes effect at the end of the frame. Counting up over
						// childCount therefore still reaches every strip, and the loop over wounds
						// keeps testing the same strip in this call.
						Destroy(SelectTool.Instance.bandageContainer.transform.GetChild(j).gameObject);
					}
					//消灭伤口
					Destroy(cutWoundGo);
					
					//完成单次绘制 就进入下一步
					if(DataManager.Instance.curLevelIndex==0 && UISBTutorial.Instance!=null){
						// Levels 0, 1 and 2 each show their own advice index after a wound is
						// covered; other non-negative levels show none.
						UISBTutorial.Instance.ShowAdvice(0,true,18,true);
					}else if(DataManager.Instance.curLevelIndex==1 && UISBTutorial.Instance!=null){
						UISBTutorial.Instance.ShowAdvice(0,true,14,true);
					}else if(DataManager.Instance.curLevelIndex==2 && UISBTutorial.Instance!=null){
						UISBTutorial.Instance.ShowAdvice(0,true,1,true);
					}
					
					//如果是引导阶段
					if(DataManager.Instance.curLevelIndex<0){
						AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Right);
						UIPlaying.Instance.arrowScript.gameObject.SetActiveRecursively(false);
						UITutorial.Instance.HideGesture();
						UIPlaying.Instance.arrowScript.enabled=false;
						StartCoroutine(DelayGoToNextTutorialStep());
					}
				}
				
			}else{
				// For a strip running the same way as the cut, each end row is compared with the
				// cut edges at its own end, crossed (second with first, first with second). Again
				// all four products must be non-negative.
				if(!(Vector3.Dot(meshVex_1,vex_2)<0 ||Vector3.Dot(meshVex_2,vex_1)<0 || Vector3.Dot(meshVex_3,vex_4)<0 ||Vector3.Dot(meshVex_4,vex_3)<0)){
					if(cutWoundGo!=null){
						KnifeWoundMgr knifeWoundMgr=cutWoundGo.GetComponent<KnifeWoundMgr>();
						if(knifeWoundMgr!=null){
							UIPlaying.Instance.LoseHealthVal-=isLowTool?	knifeWoundMgr.loseVal/5:	knifeWoundMgr.loseVal/4;
						}else{
							UIPlaying.Instance.LoseHealthVal-=isLowTool?3:4;
						}
					}else{
						UIPlaying.Instance.LoseHealthVal-=isLowTool?3:4;
					}
					//消灭纸带mesh
					for(int j=0;j<SelectTool.Instance.bandageContainer.transform.childCount;j++){
						Destroy(SelectTool.Instance.bandageContainer.transform.GetChild(j).gameObject);
					}
					Destroy(cutWoundGo);
					
					//完成单次绘制 就进入下一步
					if(DataManager.Instance.curLevelIndex==0 && UISBTutorial.Instance!=null){
						UISBTutorial.Instance.ShowAdvice(0,true,18,true);
					}else if(DataManager.Instance.curLevelIndex==1 && UISBTutorial.Instance!=null){
						UISBTutorial.Instance.ShowAdvice(0,true,14,true);
					}else if(DataManager.Instance.curLevelIndex==2 && UISBTutorial.Instance!=null){
						UISBTutorial.Instance.ShowAdvice(0,true,1,true);
					}
					
					if(DataManager.Instance.curLevelIndex<0){
						AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Right);
						UIPlaying.Instance.arrowScript.gameObject.SetActiveRecursively(false);
						UITutorial.Instance.HideGesture();
						UIPlaying.Instance.arrowScript.enabled=false;
						StartCoroutine(DelayGoToNextTutorialStep());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Waits one second, then re-enables the back button, marks the suture step finished and
	/// highlights the case button with a click gesture.
	/// </summary>
	IEnumerator DelayGoToNextTutorialStep(){
		yield return new WaitForSeconds(1f);
		UITutorial.Instance.backBtn.active=true;
		UITutorial.Instance.curTutorialStep=UITutorial.TutorialStep.SurtureFinish;
		UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.Finish);
		UITutorial.Instance.ShowHighLightBtn(UITutorial.DisplayBtnType.CaseBtn,UITutorial.GestureType.Click);
	}
	
	/// <summary>
	/// 从屏幕开始发射射线检测纸带绘制对象 并绘制纸带样式
	/// </summary>
	/// <returns>The wound mesh.</returns>
	/// <param name="screenStart">Screen start.</param>
	/// <param name="screenEnd">Screen end.</param>
	private Mesh DrawWoundMesh(Vector3 screenStart,Vector3 screenEnd){
		//生成一个新mesh 用于此次绘制
		Mesh mesh=new Mesh();
		//射线检测layermask
		int layerMask=(1<<29)|(1<<12);
		//清空发生碰撞的点
		woundPos.Clear();
		woundNor.Clear();
		leftWoundPos.Clear();
		rightWoundPos.Clear();
		
		//计算初始化方向
		Vector3 woundDir=(screenEnd-screenStart).normalized;
	
		//计算从开始碰撞到结束点总体长度
		maxWoundLen=Vector3.Distance(screenStart,screenEnd);
		//通过射线步长判定总共需要发射射线的次数
		int rayCount=(int)(maxWoundLen/rayStep);
		// Rays step along the swipe in screen space; for example, a 200-pixel swipe with a 4-pixel
		// step casts 50 rays. Collection stops at the first miss after any hit, so only the first
		// continuous stretch on the body is kept.
		bool foundWound=false;
		//限定最低绘制长度 用于过滤误操作
		if(rayCount>3){
			//获得初始化绘制单位为panel 绘制方向
			this.woundDir=woundDir;
		}
		//遍历每次射线发射点
		for(int i=0;i<rayCount;i++){
		
			ray=Camera.mainCamera.ScreenPointToRay(screenStart+i*rayStep*woundDir);
			//按绘制的细化程度质量发射很多射线
			if(Physics.Raycast(ray,out hit,100,layerMask)){
				woundPos.Add(hit.point);
				foundWound=true;
			}else if(foundWound){
				break;
			}
		}
		
		//先找出绘制过程中发射射线在皮肤层碰撞的最远点 以这两点作为绘制基底
		//碰撞点少于3个 则绘制无效
		if(woundPos.Count<3){
			// With fewer than three hits, an empty mesh is returned and the strip is moved to the
			// origin. Callers treat its zero vertex count as no strip.
			woundMeshFilter.transform.position=Vector3.zero;
			return mesh;
		}
		
		//获得投射到皮肤上多个线段点的次方向 用于计算伤口宽度与高度修饰
		Vector3 bandageDir=(woundPos[woundPos.Count-1]-woundPos[0]).normalized;
		
		//根据所得的碰撞到的最远两个点 求出绘制长度
		woundLen=Vector3.Distance(woundPos[0],woundPos[woundPos.Count-1]);
		
		//计算每次绘制单元的位置
		//先用最远距离控制在x轴长度上 每0.05f生成一个绘制单元
	
		Vector3 startWoundPos=woundPos[0];
		// The stretch from the first hit to the last is resampled every 0.05 world units with rays
		// from the camera position, so a 1-unit stretch gives 20 samples. Samples whose ray misses
		// are skipped.
		float dis=.05f;
		woundPos.Clear();
		rayCount=(int)(woundLen/dis);
		for(int i=0;i<rayCount;i++){
			ray.origin=Camera.mainCamera.transform.position;
			ray.direction=startWoundPos+bandageDir*dis*i-ray.origin;
			if(Physics.Raycast(ray,out hit,100,layerMask)){
				woundPos.Add(hit.point);
				woundNor.Add(hit.normal);
			}
		}
		
		//根据纸带个数 计算每次所得纸带mesh 顶点集合
		Vector3 storeNormal=Vector3.zero;
		for(int i=0;i<woundPos.Count;i++){
			//法线插值赋值
			storeNormal=(storeNormal*i+woundNor[i])/(i+1);
			woundNor[i]=storeNormal;	
			
			//先根据法线与纸带方向 得出方向垂直于纸带方向 在与法线相同方向的向量
			Vector3 woundFromNormal=Vector3.Cross(storeNormal,bandageDir);
			//绘制单元左右端点
			Vector3 panelVex_Left=woundPos[i]-woundFromNormal*woundWidth;
			// The cross product of the smoothed normal and the strip direction points across the
			// strip, tangent to the surface, and is scaled by woundWidth.
			Vector3 panelVex_Right=woundPos[i]+woundFromNormal*woundWidth;
			
			//从眼睛设备射线打向这两个端点
			bool leftMove=false;
			ray.origin=Camera.mainCamera.transform.position;
			//从最大宽度开始
			for(int j=0;j<8;j++){
				// Each side tries offsets from the full width down to 0.3 of it in tenths (j =
				// 0..7) and keeps the first that hits. With the default width that runs from 0.3
				// down to 0.09 units.
				panelVex_Left=woundPos[i]-(1-.1f*j)*woundFromNormal*woundWidth;
				ray.direction=panelVex_Left-ray.origin;
				//如果匹配到物体 则储存此点
				if(Physics.Raycast(ray,out hit,100,layerMask)){
					leftWoundPos.Add(hit.point);
					leftMove=true;
					break;	
				}
			}
			//左侧端点不符合要求 退出射线之旅
			if(!leftMove){break;}
			//右侧端点一样移动射线
			leftMove=false;
			ray.origin=Camera.mainCamera.transform.position;
			for(int j=0;j<8;j++){
				panelVex_Right=woundPos[i]+(1-.1f*j)*woundFromNormal*woundWidth;
				ray.direction=panelVex_Right-ray.origin;
				if(Physics.Raycast(ray,out hit,100,layerMask)){
					rightWoundPos.Add(hit.point);
					leftMove=true;
					break;
				}
			}
			// If a side finds no hit at any width, the strip ends at that row.
			if(!leftMove){break;}
		}
		//创建mesh用的顶点列表 UV列表 法线列表 三角面列表
		int vexNum=Mathf.Min(rightWoundPos.Count,leftWoundPos.Count);
		// At least three complete rows are needed for a mesh. With fewer, the same empty mesh is
		// returned as in the earlier check.
		if(vexNum<3){
			woundMeshFilter.transform.position=Vector3.zero;
			return mesh;
		}
		// Each row has three vertices (centre, right, left), and four triangles (12 indices) join
		// each pair of neighbouring rows.
		Vector3[] vex=new Vector3[vexNum*3];
		Vector3[] nor=new Vector3[vexNum*3];
		
		Vector2[] uv=new Vector2[vexNum*3];
		int[] tri=new int[(vexNum-1)*12];
		
		Vector3 tempC=(woundPos[0]+woundPos[woundPos.Count-1])/2;
		// Vertices are stored relative to the midpoint of the first and last centre samples, and
		// that midpoint becomes the strip object's position. CheckCureWound adds this position
		// back.
		woundMeshFilter.transform.position=tempC;
		//遍历绘制 获得mesh所需属性
		for(int i=0;i<vexNum*3;i+=3){
			//顶点列表
			vex[i]=woundPos[i/3]-tempC;
			vex[i+2]=leftWoundPos[i/3]-tempC;
			vex[i+1]=rightWoundPos[i/3]-tempC;
			//法线列表
			nor[i]=woundNor[i/3];
			nor[i+2]=nor[i];
			nor[i+1]=nor[i];
			//uv列表
			uv[i]=new Vector2(.5f,1-(float)(i/3)/(vexNum-1));
			uv[i+1]=new Vector2(0,1-(float)(i/3)/(vexNum-1));
			uv[i+2]=new Vector2(1,1-(float)(i/3)/(vexNum-1));
		}
		
		for(int i=0;i<(vexNum-1)*12;i+=12){
			//三角面列表
			tri[i]=i/4;
			tri[i+1]=tri[i]+3;
			tri[i+2]=tri[i]+4;
			
			tri[i+3]=tri[i];
			tri[i+4]=tri[i]+4;
			tri[i+5]=tri[i]+1;
			
			tri[i+6]=tri[i];
			tri[i+7]=tri[i]+2;
			tri[i+8]=tri[i]+5;
			
			tri[i+9]=tri[i];
			tri[i+10]=tri[i]+5;
			tri[i+11]=tri[i]+3;
		}
		//赋值mesh
		mesh.vertices=vex;
		mesh.normals=nor;
		mesh.uv=uv;
		mesh.triangles=tri;
		if(DataManager.Instance.IsLowPerformance){
			// The low-performance line runs between the first and last centre vertices in world
			// space.
			bandageLineRenderer.SetPosition(0,vex[0]+woundMeshFilter.transform.position);
			bandageLineRenderer.SetPosition(1,vex[vex.Length-3]+woundMeshFilter.transform.position);
		}
		return mesh;
	}
		
	/// <summary>
	/// Removes the camera handler, clears every drawn strip and destroys the template, so the next
	/// ToolBegin starts fresh.
	/// </summary>
	void OnDisable(){
		//销毁时 移除监听
		if(OperationCamMov.Instance!=null){
			OperationCamMov.Instance.OnScaleChange-=OnCamScaleChange;
		}
		if(SelectTool.Instance!=null && SelectTool.Instance.bandageContainer!=null){
			for(int i=0;i<SelectTool.Instance.bandageContainer.transform.childCount;i++){
				Destroy(SelectTool.Instance.bandageContainer.transform.GetChild(i).gameObject);
			}
		}
		
		Destroy(bandageMesh);
	}
	
	/// <summary>
	/// Lerp clamps ceof to the range 0 to 1; a coefficient of 0.5 gives the default 0.3.
	/// </summary>
	void OnCamScaleChange(float ceof){
		woundWidth=Mathf.Lerp(.2f,.4f,ceof);
	}
}
