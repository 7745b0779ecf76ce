using System.Collections.Generic;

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
        for (int i = aArray.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = aArray[i];
            aArray[i] = aArray[j];
            aArray[j] = temp;
        }
        return aArray;
    }
}
