/*
 * A popup that keeps an optional callback from Init and passes it to ClosePopup when canceled.
 */
using System;

public class CoreLoopPopupController : PopupController
{
	private Action _closeCallback;

	public void Init(Action callback = null)
	{
		_closeCallback = callback;
		base.Init();
	}

	public override void OnCancel()
	{
		ClosePopup(_closeCallback);
	}
}
