
/// <summary>
/// Fisher-Yates shuffles on the engine's Random, so a seeded Random.InitState repeats them.
/// </summary>
public static class ShuffleUtil
{
    /// <summary>
    /// Shuffles the array in place and returns it.
    /// </summary>
    public static T[] ShuffleArray<T>(T[] aArray)
    {
        aArray.Shuffle();
        return aArray;
    }
}
