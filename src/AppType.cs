/// <summary>
/// Application store type.
/// </summary>
public enum AppType
{
	/// <summary>
	/// The first member is 0 and is the default for an unset AppType.
	/// </summary>
	GooglePlay_iOsFree,
	Amazon_iOsFull
}
