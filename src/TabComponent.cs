using System;
using UnityEngine;

/// <summary>
/// A row of tabs, one selected at a time (issue I: the friend picker).
/// </summary>
public class TabComponent : MonoBehaviour
{
	public string SelectedTab
	{
		get { throw new NotImplementedException(); }
	}

	public string[] TabNames
	{
		get { throw new NotImplementedException(); }
	}

	public void Initialize()
	{
		throw new NotImplementedException();
	}

	public void DisableTabs()
	{
		throw new NotImplementedException();
	}

	public void SelectTab(string tabName)
	{
		throw new NotImplementedException();
	}
}
