/*
 * Shows one friend as a selectable row. Initialize stores the friend id and the toggle callback,
 * requests the friend's picture asynchronously and writes a short display name. The toggle's
 * change handler forwards the new state to the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FbFriendComponent : ComponentController
{
    [SerializeField]
    private TextMeshProUGUI PlayerName;
    [SerializeField]
    private Image Picture;
    [SerializeField]
    private Toggle Checkmark;

    private System.Action<bool> _onToggleChanged;

    #region PROPERTIES

    public bool IsSelected
    {
        get { return Checkmark.isOn; }
        set { Checkmark.isOn = value; }
    }

    public string FriendId
    {
        get;
        private set;
    }

    #endregion

    public void Initialize(FbFriend fbFriend, System.Action<bool> onToggleChanged)
    {
        FriendId = fbFriend.Id;
        _onToggleChanged = onToggleChanged;

        SingletonGameObject<SocialManager>.Instance.GetFriendTexture(fbFriend.Id, delegate (Texture2D texture)
        {
            // The picture arrives later, so this check skips an Image that was destroyed in the
            // meantime.
            if (Picture != null)
            {
                Picture.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                Picture.color = (Picture.sprite == null) ? Color.clear : Color.white;
            }
        });

        string[] nameSplit = fbFriend.Name.Split(' ');
        // Keeps the first word plus the initial of the last word, so "Ann Marie Lee" becomes "Ann
        // L".
        PlayerName.text = nameSplit[0] + " " + nameSplit[nameSplit.Length - 1].Substring(0, 1);
    }

    #region UI Event Handling

    public void OnToggleChanged(bool isToggleOn)
    {
        _onToggleChanged.SafeInvoke(isToggleOn);
    }

    #endregion
}
