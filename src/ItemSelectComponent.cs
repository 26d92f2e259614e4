/*
 * Defines one selectable choice in an item-select popup, plus the event that announces a choice.
 * Init supplies the id, owning popup, sprite and property name. OnSelect first asks the popup to
 * refresh with this choice, then raises an ItemSelectedEvent carrying the id and property name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectedEvent : GameEvent
{
    public int id;
    public string propName;
}

public class ItemSelectComponent : ComponentController
{
    [SerializeField]
    private int _configId;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Button _button;

    private ItemSelectPopupController _popup;

    private string _propName;

    #region PROPERTIES

    public int ConfigId
    {
        get { return _configId; }
    }

    public Button Button
    {
        get { return _button; }
    }

    #endregion

    public void Init(int id, ItemSelectPopupController popup, Sprite sprite, string propName)
    {
        _configId = id;
        _popup = popup;
        _image.sprite = sprite;
        _propName = propName;
    }

    #region External Event Handling
    public void OnSelect()
    {
        _popup.Refresh(this);
        ItemSelectedEvent ev = new ItemSelectedEvent();
        ev.id = _configId;
        ev.propName = _propName;
        Events.Instance.Raise(ev);
    }

    public void SetInteractive(bool interactable)
    {
        _button.interactable = interactable;
    }

    #endregion
}
