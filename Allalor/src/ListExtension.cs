using System.Collections.Generic;

/// <summary>
/// List helpers the game calls as extensions (global namespace, so no using is needed).
/// </summary>
public static class ListExtension
{
    /// <summary>
    /// True for a null or empty list.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IList<T> aList)
    {
        return aList == null || aList.Count == 0;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place, on the engine's Random.
    /// </summary>
    public static void Shuffle<T>(this IList<T> aList)
    {
        for (int i = aList.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = aList[i];
            aList[i] = aList[j];
            aList[j] = temp;
        }
    }
}
