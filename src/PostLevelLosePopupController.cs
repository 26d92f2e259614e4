using System;
using EvtaTix.Match.Core;

/// <summary>
/// The popup after a lost level (issue F: end of a level).
/// </summary>
public class PostLevelLosePopupController : PopupController
{
	public void Init(SingleLevelProfile level, bool isLeagueLevel)
	{
		throw new NotImplementedException();
	}
}
