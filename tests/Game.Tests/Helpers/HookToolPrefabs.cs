using UnityEngine;

// The prefabs of the narcosis syringe, the styptic spray and the plate forceps (Resources "Tools/<name>") as they
// hold them: a disabled ToolFunMgr with the tool's type, the tool script with its point (needle, nozzle, tips) and
// the premium and low models.
public static class HookToolPrefabs
{
    public static void Put()
    {
        // The syringe's blue and gray models sit under a "Model" child, unlike the spray's, as
        // ToolBoxItem builds the "Syrine" box item.
        GameObject syrine = Tool<SyringeFunc>("Syrine", ToolFunMgr.ToolType.Syringe);
        GameObject model = OperationScene.Child(syrine, "Model");
        OperationScene.Child(model, "blue");
        OperationScene.Child(model, "gray");
        syrine.GetComponent<SyringeFunc>().operatePos = OperationScene.Child(syrine, "Needle");

        GameObject spray = Tool<SprayFunc>("Spray", ToolFunMgr.ToolType.Spray);
        OperationScene.Child(spray, "Blue");
        OperationScene.Child(spray, "Gray");
        spray.GetComponent<SprayFunc>().operatePos = OperationScene.Child(spray, "Nozzle");

        GameObject tweezers = Tool<TweezersFunc>("Tweezers", ToolFunMgr.ToolType.Tweezers);
        tweezers.GetComponent<TweezersFunc>().operatePos = OperationScene.Child(tweezers, "Tips");
    }

    static GameObject Tool<T>(string name, ToolFunMgr.ToolType type) where T : ToolInterface
    {
        GameObject go = Host.NewPrefab(name);
        ToolFunMgr mgr = go.AddComponent<ToolFunMgr>();
        mgr.curType = type;
        mgr.enabled = false;
        go.AddComponent<T>();
        // The key is "Tools/" plus the name the tool box asks for, so it must stay "Syrine" as in
        // OperationScene.ToolBox.
        Host.PutResource("Tools/" + name, go);
        return go;
    }
}
