using System.Collections.Generic;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class IListExtension
    {
        /// <summary>
        /// Overwrites every existing slot with the same value without changing Count; a
        /// reference-type value ends up shared by all slots.
        /// </summary>
        public static void InitializeExt<T>(this IList<T> aList, T aDefaultValue)
        {
            int count = aList.Count;
            for (int i = 0; i < count; i++)
            {
                aList[i] = aDefaultValue;
            }
        }
    }
}
