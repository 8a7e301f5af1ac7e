/// <summary>
/// Contract with a single Skin method, taking no arguments, returning nothing.
/// </summary>
internal interface ISkinnable
{
	void Skin();
}
