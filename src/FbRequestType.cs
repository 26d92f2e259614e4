/// <summary>
/// Kinds of Facebook app request.
/// </summary>
public enum FbRequestType
{
	Invite,
	Send,
	ReplySend
}
