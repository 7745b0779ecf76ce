using System;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class IntExtension
    {
        public static int Wrap(this int aValue, int aMin, int aMax)
        {
            if (aMin > aMax)
            {
                throw new ArgumentOutOfRangeException($"min ({aMin}) is higher than max ({aMax})");
            }

            int num = aMax - aMin + 1;
            // The range is inclusive, giving period 5 for 0..4; values below it are lifted by
            // whole periods first, so Wrap(-3, 0, 4) becomes 2 and returns 2, and Wrap(7, 0, 4)
            // returns 2 directly.
            if (aValue < aMin)
            {
                aValue += num * ((aMin - aValue) / num + 1);
            }
            
            return aMin + (aValue - aMin) % num;
        }
    }
}
