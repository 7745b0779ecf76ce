/// <summary>
/// Who moves the grid camera: the player (Manual), or nobody while it waits for a focus to end.
/// </summary>
public enum EGridCameraType
{
	Manual,
	Waiting,
}
