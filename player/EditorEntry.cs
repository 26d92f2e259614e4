// The level editor's entry (`--editor LEVEL`): a level designer opens the editor scene in the engine's
// editor; here the game boots its managers as usual and, instead of the start-up steps, the editor scene
// opens on that level of the shipped data. What the editor scene holds, as the scene is saved: the
// editor's canvas with LevelEditorManager; its editing view (shown once the level is loaded): the board's
// grid of slot buttons, the piece toolbar, Play, TestLevel with the number of runs, CheckLevel with the
// warnings, the two loss-prevention toggles, the loss-prevention panel with its weight fields and
// objective rows, and the clear-behind target setting; the level-variation label shown while the board
// plays; LevelTestManager; and the game view, which prints what OnGUI draws when it changes. It also
// gives the editor's end popup its Confirm button. It adds no game logic.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.LevelEditor;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ContentParts;

public static class EditorEntry
{
    /// <summary>The level that `--editor LEVEL` opens, or null for the game's own start.</summary>
    public static int? Level;

    /// <summary>Boots the game's managers, then opens the editor scene on the level in place of the start-up steps, and loads the
    /// shared content as start-up does.</summary>
    public static void Open(int level)
    {
        Engine.RegisterScene("LevelEditor", () => Build(level));
        GamePlayer.Boot();
        while (!SceneManager.GetSceneByName("Startup").isLoaded)
        {
            Engine.Step();
        }
        AddConfirmButton();
        SceneManager.LoadScene("LevelEditor");
        Engine.Step();
        // The shared content (the boosters' and currencies' entries) that start-up's DownloadSharedAssets step loads, from
        // the shipped copy.
        string shared = GameSceneManager.GetSharedUIAssetBundleName();
        bool done = false;
        AssetBundleCache.LoadLatestAssetBundle(shared, true, bundle =>
        {
            ContentManager.Instance.LoadFromDownloadedAssetBundle(bundle, shared);
            bundle.Unload(false);
            done = true;
        }, () => done = true);
        Engine.RunUntil(() => done, 5);
    }

    private static void AddConfirmButton()
    {
        var popups = (List<PopupController>)Get(UIManager.Instance, "_popupControllers");
        LevelEditorEndPopup popup = popups.OfType<LevelEditorEndPopup>().First();
        if (popup.transform.Find("Confirm") == null) Button(popup.gameObject, "Confirm", popup, "Confirm");
    }

    private static void Build(int level)
    {
        var root = Ui(null, "LevelEditor");
        Canvas canvas = root.AddComponent<Canvas>();
        // Drawn below the game canvas's HUD and popups: the board's HUD and the editor's end popup show over it.
        canvas.overrideSorting = true;
        canvas.sortingOrder = 5;
        GameObject view = Ui(root, "EditorView");
        view.SetActive(false);
        var manager = root.AddComponent<LevelEditorManager>();
        Set(manager, "_levelId", level);
        Set(manager, "_editorView", view);

        GameObject board = Ui(view, "Board");
        var grid = board.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(80f, 80f);
        grid.startCorner = GridLayoutGroup.Corner.LowerLeft;
        Set(board.AddComponent<BoardEditorController>(), "_slotButton", Engine.BuildAsset(SlotButton));

        GameObject toolbar = Ui(view, "Toolbar");
        foreach (string option in new[] { "Blue", "Red", "Yellow", "Orange", "Green", "Purple", "RandomColor", "Empty", "NoSlot", "Jelly" })
        {
            Ui(toolbar, option).AddComponent<Toggle>().isOn = option == "Red";
        }
        toolbar.AddComponent<ToolbarController>();

        Button(view, "Play", manager, "OnPlay");
        Button(view, "TestLevel", manager, "OnTestLevel");
        InputField runs = Input(view, "Runs", null, null);
        runs.text = "1";
        Set(manager, "_runsInput", runs);
        Button(view, "CheckLevel", manager, "OnCheckLevel");
        Set(manager, "_warningsText", Ui(view, "Warnings").AddComponent<Text>());
        Toggle(view, "LossPrevention1", manager, "OnLossPrevention1");
        Toggle(view, "LossPrevention2", manager, "OnLossPrevention2");

        GameObject panelObject = Ui(view, "LossPreventionPanel");
        panelObject.SetActive(false);
        var panel = panelObject.AddComponent<LossPreventionPanel>();
        foreach (string color in new[] { "Red", "Blue", "Yellow", "Green", "Orange", "Purple" })
        {
            Set(panel, "_" + color.ToLowerInvariant() + "WeightInput", Input(panelObject, color + "WeightInput", panel, "AssignWeights"));
            Set(panel, "_base" + color + "Weight", Ui(panelObject, "Base" + color + "Weight").AddComponent<Text>());
        }
        GameObject content = Ui(panelObject, "Content");
        Set(panel, "_contentPanel", content);
        GameObject generic = Ui(content, "GenericObjectives");
        Set(panel, "_genericObjectiveParent", generic);
        // The rows are cleared from and added to one container.
        GameObject rows = Ui(generic, "Rows");
        Set(panel, "_genericObjectiveContent", rows);
        Set(panel, "_genericObjectivesContent", rows.transform);
        Set(panel, "_lossPreventionGenericObjective", Engine.BuildAsset(GenericObjectiveRow));
        GameObject collection = Ui(content, "CollectionObjectives");
        var collectionRow = collection.AddComponent<LossPreventionCollection>();
        Set(collectionRow, "_collectibleTargetInput", Input(collection, "CollectibleTargetInput", collectionRow, "AssignTargetAmount"));
        Set(collectionRow, "_maxOnBoardInput", Input(collection, "MaxOnBoardInput", collectionRow, "AssignMaxAmount"));
        Set(collectionRow, "_initialCountOnBoardInput", Input(collection, "InitialCountOnBoardInput", collectionRow, "AssignInitialAmount"));
        foreach (string field in new[] { "_collectibleTargetBaseAmount", "_maxOnBoardBaseAmount", "_initialCountBaseAmount" })
        {
            Set(collectionRow, field, Ui(collection, PrefabBuilder.Pretty(field)).AddComponent<Text>());
        }
        Set(panel, "_collectionObjectives", collection);
        GameObject clear = Ui(content, "ClearObjectives");
        Ui(clear, "Note").AddComponent<Text>().text = "A clear-behind level has no loss-prevention objectives";
        Set(panel, "_clearObjectives", clear);
        Button(view, "LossPrevention", panelObject, "SetActive", true).onClick.AddPersistentListener(panel, "Refresh");
        Button(panelObject, "Close", panelObject, "SetActive", false);

        GameObject clearBehind = Ui(view, "ClearBehindSetting");
        clearBehind.SetActive(false);
        var setting = clearBehind.AddComponent<ClearBehindBoardSetting>();
        Set(setting, "_targetInput", Input(clearBehind, "TargetInput", setting, "OnInputEnd"));
        Button(clearBehind, "CountAllLayers", setting, "CountAllLayers");
        Set(manager, "_clearBehindSetting", clearBehind);

        Set(manager, "_variationLabel", Engine.BuildAsset(() =>
        {
            GameObject label = Ui(null, "LevelVariation");
            label.AddComponent<Text>();
            label.AddComponent<LevelVariationDisplay>();
            return label;
        }));

        new GameObject("LevelTestManager").AddComponent<LevelTestManager>();
        new GameObject("GameView").AddComponent<GameView>();
    }

    /// <summary>The slot button: a button showing its cell in a label; a click edits the cell.</summary>
    private static GameObject SlotButton()
    {
        GameObject slot = Ui(null, "SlotButton");
        var button = slot.AddComponent<Button>();
        var script = slot.AddComponent<EvtaTix.LevelEditor.SlotButton>();
        Set(script, "_label", Ui(slot, "Label").AddComponent<Text>());
        button.onClick.AddPersistentListener(script, "OnClick");
        return slot;
    }

    /// <summary>A row of the loss-prevention panel for one objective: its name, its amount field and the board's amount.</summary>
    private static GameObject GenericObjectiveRow()
    {
        GameObject row = Ui(null, "GenericObjective");
        var script = row.AddComponent<LossPreventionGenericObjective>();
        Set(script, "_amountInput", Input(row, "AmountInput", script, "AssignNewValue"));
        Set(script, "_objectiveText", Ui(row, "ObjectiveText").AddComponent<Text>());
        Set(script, "_baseAmount", Ui(row, "BaseAmount").AddComponent<Text>());
        return row;
    }

    /// <summary>What OnGUI draws goes to the console when it changes: the stand-in has no game view.</summary>
    private class GameView : MonoBehaviour
    {
        private string _shown = "";

        private IEnumerator Start()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                string drawn = string.Join(Environment.NewLine, GUI.Labels.OrderBy(l => l.Key.y).ThenBy(l => l.Key.x).Select(l => "  " + l.Value));
                if (drawn == _shown) continue;
                _shown = drawn;
                if (drawn.Length > 0) Console.WriteLine("gui:" + Environment.NewLine + drawn);
            }
        }
    }

    private static GameObject Ui(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.layer = LayerMask.NameToLayer("UI");
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static Button Button(GameObject parent, string name, UnityEngine.Object target, string method, object argument = null)
    {
        var button = Ui(parent, name).AddComponent<Button>();
        button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    private static void Toggle(GameObject parent, string name, UnityEngine.Object target, string method)
    {
        Ui(parent, name).AddComponent<Toggle>().onValueChanged.AddPersistentListener(target, method);
    }

    /// <summary>An input field; the end of an edit calls the method when one is given.</summary>
    private static InputField Input(GameObject parent, string name, UnityEngine.Object target, string method)
    {
        var field = Ui(parent, name).AddComponent<InputField>();
        if (target != null) field.onEndEdit.AddPersistentListener(target, method);
        return field;
    }
}
