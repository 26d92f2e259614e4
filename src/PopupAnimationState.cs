/// <summary>
/// A popup's animator states; each name is the trigger and state name.
/// </summary>
public enum PopupAnimationState
{
	Init,
	Enter,
	Exit,
	Enter_Left,
	Exit_Left
}
