namespace allalor.common.typeregistry
{
    using System;
    using System.Reflection;

    public static class AssemblyExtension
    {
        /// <summary>
        /// The assembly's name; when GetName is refused (restricted platforms) the name is parsed
        /// from the full name instead.
        /// </summary>
        public static AssemblyName GetNameSafe(this Assembly aAssembly)
        {
            try
            {
                return aAssembly.GetName();
            }
            catch (Exception)
            {
                return new AssemblyName(aAssembly.FullName);
            }
        }
    }
}
