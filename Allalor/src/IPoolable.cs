/// <summary>
/// A component of a pooled object that resets itself when the object goes back to its pool and
/// prepares itself when the object is taken out again.
/// </summary>
public interface IPoolable
{
    void OnEnterPool();

    void OnExitPool();
}
