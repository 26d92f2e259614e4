using UnityEngine;

/// <summary>
/// A map prop the player can customise: it shows one of its configurations (the child of the same
/// index) and opens the picker for them.
/// </summary>
public class CustomPropGroup : MonoBehaviour
{
    public PropData[] propConfigurations;

    [SerializeField]
    private string _propName;

    public string PropName
    {
        get
        {
            return _propName;
        }
    }

    private void Awake()
    {
        Events.Instance.AddListener<ItemSelectEvent>(OnItemSelect);
        Events.Instance.AddListener<ProgressionPropRefreshEvent>(OnProgressionPropRefresh);
    }

    private void Start()
    {
        Refresh();
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<ItemSelectEvent>(OnItemSelect);
        Events.Instance.RemoveListener<ProgressionPropRefreshEvent>(OnProgressionPropRefresh);
    }

    public void SetupProps(int configIdx, bool playAnimation = false)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == configIdx);
        }

        if (playAnimation)
        {
            MapAnimator.Enter(transform.GetChild(configIdx).gameObject);
        }
    }

    /// <summary>
    /// Shows the equipped configuration again, dropping any preview.
    /// </summary>
    public void Refresh()
    {
        SetupProps(PropUtils.GetEquippedConfig(PropName));
    }

    public void EnablePropSelection(bool questReward)
    {
        SingletonGameObject<UIManager>.Instance.OpenPopup<ItemSelectPopupController>().Init(this, questReward);
    }

    /// <summary>
    /// A quest asks for its reward item to be picked: the picker opens in quest reward mode.
    /// </summary>
    private void OnItemSelect(ItemSelectEvent ev)
    {
        if (ev.itemName == PropName)
        {
            EnablePropSelection(true);
        }
    }

    private void OnProgressionPropRefresh(ProgressionPropRefreshEvent ev)
    {
        if (ev.PropName == PropName)
        {
            SetupProps(ev.Index, ev.PlayAnimation);
        }
    }
}
