// The startup PlayMakerFSM as its asset holds it: one state a start-up step, in the order their data
// needs, each moving on with "StateComplete"; and the analytics that record its states.
using System;
using HutongGames.PlayMaker;
using UnityEngine;

public static class StartupFsm
{
    /// <summary>
    /// Order matters: Build chains each step to the one after it, so a step must come after those
    /// whose data it reads.
    /// </summary>
    public static readonly string[] Steps =
    {
        "ConnectionTest", "Authenticate", "DownloadDataVersion", "DownloadAssetVersion", "DownloadManifest", "DownloadLanguages",
        "DownloadSharedAssets", "DownloadCampaignData", "InitializeGameDataManager", "DownloadGameVariables", "DownloadEconomyData",
        "DownloadFtueData", "DownloadLevelData", "DownloadRegionData", "DownloadPlayerData", "InitializeEventManager",
        "LoadMapScene"
    };

    public static void Build(StartupScreenController controller)
    {
        PlayMakerFSM fsm = controller.GetComponent<PlayMakerFSM>();
        // The analytics component gets the FSM through its private "_fsmComponent" field, set here
        // with ContentParts.
        ContentParts.Set(controller.gameObject.AddComponent<PlayMakerAnalytics>(), "_fsmComponent", fsm);
        fsm.Fsm.AddVariable(new FsmBool("UseLocalData"));
        fsm.Fsm.AddVariable(new FsmBool("UseLocalAsset"));
        string previous = null;
        foreach (string step in Steps)
        {
            // Each step name is looked up as a type with no namespace in the assembly that holds
            // GameManager.
            Type type = typeof(GameManager).Assembly.GetType(step);
            if (type == null)
            {
                Debug.LogWarning("Startup step " + step + " is not in the build yet: the start-up stops before it.");
                // Stopping rather than skipping keeps the chain unbroken, so no state after a
                // missing step is ever added.
                break;
            }
            var action = (FsmStateAction)Activator.CreateInstance(type);
            if (action is LoadMapScene load) load._controller = controller;
            fsm.AddState(step, action);
            // The first step gets no incoming transition; for example, ConnectionTest's
            // "StateComplete" leads to Authenticate.
            if (previous != null) fsm.AddTransition(previous, "StateComplete", step);
            previous = step;
        }
    }
}
