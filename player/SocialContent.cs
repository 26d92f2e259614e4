// What the social popups' prefabs hold beyond their serialized fields, as they are saved: the settings
// popup's music and sound toggles call their handlers; the life refill popup's Facebook buttons connect
// and ask friends for lives; the friend picker's two tabs (game friends, then invitable friends) call
// OnTabClick with themselves, its Facebook button sends and its select-all toggle selects all; a friend
// row's checkmark starts on and tells the row of each change; the progress overwrite prompt has its
// confirm button; the name popup's field shows its text and tells the popup of each edit. A prefab
// already complete is left as it is.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ContentParts;

public static class SocialContent
{
    public static void Register(UIManager ui)
    {
        var popups = (List<PopupController>)Get(ui, "_popupControllers");
        var components = (List<ComponentController>)Get(ui, "_componentControllers");
        MultiFriendSelectorController picker = popups.OfType<MultiFriendSelectorController>().First();
        var tabs = (TabComponent)Get(picker, "_tabs");
        if (((Button[])Get(tabs, "_tabs")).Length > 0) return;
        Engine.BuildAsset(() =>
        {
            SettingsPopupController settings = popups.OfType<SettingsPopupController>().First();
            Wire((Toggle)Get(settings, "_musicToggle"), settings, "OnMusicBtn");
            Wire((Toggle)Get(settings, "_soundToggle"), settings, "OnSoundBtn");

            LifeRefillPopupController refill = popups.OfType<LifeRefillPopupController>().First();
            ((Button)Get(refill, "_fbConnect")).onClick.AddPersistentListener(refill, "FacebookConnect");
            ((Button)Get(refill, "_fbAskFriends")).onClick.AddPersistentListener(refill, "RequestLives");

            Set(tabs, "_tabs", new[] { "FriendsTab", "InviteTab" }.Select(name =>
            {
                var tab = UIChild(tabs.transform, name).AddComponent<Button>();
                tab.onClick.AddPersistentListener(picker, "OnTabClick", tab.gameObject);
                return tab;
            }).ToArray());
            ((GameObject)Get(picker, "_inviteOnlyTab")).SetActive(false);
            Object.DestroyImmediate(picker.transform.Find("Submit").gameObject);
            ((Button)Get(picker, "_fbButton")).onClick.AddPersistentListener(picker, "OnSubmit");
            Wire((Toggle)Get(picker, "_selectAll"), picker, "ToggleAll");

            FbFriendComponent row = components.OfType<FbFriendComponent>().First();
            Object.DestroyImmediate(row.transform.Find("ToggleChanged").gameObject);
            var checkmark = (Toggle)Get(row, "Checkmark");
            checkmark.isOn = true;
            checkmark.onValueChanged.AddPersistentListener(row, "OnToggleChanged");

            OverwritePlayerProgressController overwrite = popups.OfType<OverwritePlayerProgressController>().First();
            UIChild(overwrite.transform, "Confirm").AddComponent<Button>().onClick.AddPersistentListener(overwrite, "Confirm");

            PlayerNameInputPopupController naming = popups.OfType<PlayerNameInputPopupController>().First();
            Object.DestroyImmediate(naming.transform.Find("ValueChanged").gameObject);
            var field = (TMP_InputField)Get(naming, "_inputField");
            field.textComponent = UIChild(field.transform, "Text").AddComponent<TextMeshProUGUI>();
            field.onValueChanged.AddPersistentListener(naming, "OnValueChanged");
            return picker;
        });
    }

    /// <summary>A toggle whose changes call a handler with no parameter, unless the prefab builder already wired it.</summary>
    private static void Wire(Toggle toggle, Object target, string handler)
    {
        if (toggle.onValueChanged.GetPersistentEventCount() == 0) toggle.onValueChanged.AddPersistentListener(target, handler);
    }

    private static GameObject UIChild(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.layer = parent.gameObject.layer;
        go.transform.SetParent(parent, false);
        return go;
    }
}
