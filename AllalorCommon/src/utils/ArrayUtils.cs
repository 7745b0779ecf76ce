namespace allalor.common.utils
{
    using System;

    public static class ArrayUtils
    {
        /// <summary>
        /// A new array holding aFirst followed by aSecond.
        /// </summary>
        public static T[] Concat<T>(T[] aFirst, T[] aSecond)
        {
            T[] l_Result = new T[aFirst.Length + aSecond.Length];
            Array.Copy(aFirst, 0, l_Result, 0, aFirst.Length);
            Array.Copy(aSecond, 0, l_Result, aFirst.Length, aSecond.Length);
            return l_Result;
        }
    }
}
