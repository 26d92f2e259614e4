using System;
using System.Collections.Generic;

/// <summary>
/// Shows the items of a reward bundle (a progression chest, a daily spin prize).
/// </summary>
public class ProgressionBonusPopup : PopupController
{
    public void Init(Dictionary<string, int> bundledItems)
    {
        throw new NotImplementedException();
    }
}
