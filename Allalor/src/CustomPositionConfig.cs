/// <summary>
/// Mutable value type with two float coordinates, both zero when default-constructed.
/// </summary>
public struct CustomPositionConfig
{
	public float PosX;

	public float PosY;
}
