/*
 * Null tests written as generic extension methods so they can be called on any value.
 */
namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class OtherExtension
    {
        public static bool IsNullExt<T>(this T aValue) => (aValue == null);
        public static bool IsNotNullExt<T>(this T aValue) => !(aValue.IsNullExt());
        public static bool NotNullExt<T>(this T aValue) => !(aValue.NullExt());
        /// <summary>
        /// Also returns true for a value equal to the string "null".
        /// </summary>
        public static bool NullExt<T>(this T aValue) => ((aValue == null) || aValue.Equals("null"));
    }
}
