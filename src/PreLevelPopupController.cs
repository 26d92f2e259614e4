using System;

/// <summary>
/// The popup before a level: its goals, the pre-level boosters and Play (issue E: play a level).
/// </summary>
public class PreLevelPopupController : PopupController
{
	public void Init(int levelId, bool isLeague = false)
	{
		throw new NotImplementedException();
	}
}
