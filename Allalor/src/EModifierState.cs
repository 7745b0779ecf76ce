/// <summary>
/// Four values numbered zero to three; an unset field holds Equal.
/// </summary>
public enum EModifierState
{
	Equal,
	More,
	Less,
	Hide
}
