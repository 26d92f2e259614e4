using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of tab buttons, each named after its tab; one is selected at a time, and the selected tab's
/// button cannot be pressed again.
/// </summary>
public class TabComponent : MonoBehaviour
{
	[SerializeField]
	private Button[] _tabs;

	public string SelectedTab { get; private set; }

	public string[] TabNames
	{
		get { return _tabs.Select(tab => tab.name).ToArray(); }
	}

	public void Initialize()
	{
		SelectTab(_tabs[0].name);
	}

	public void DisableTabs()
	{
		gameObject.SetActive(false);
	}

	public void SelectTab(string tabName)
	{
		SelectedTab = tabName;
		foreach (Button tab in _tabs)
		{
			tab.interactable = tab.name != tabName;
		}
	}
}
