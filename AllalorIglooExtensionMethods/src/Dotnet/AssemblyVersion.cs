/*
 * Reads an assembly's informational version string through AssemblyExtension, using the first such
 * attribute found.
 */
using System.Linq;
using System.Runtime.CompilerServices;

namespace Allalor.Igloo.ExtensionMethods.Dotnet
{
    public static class AssemblyVersion
    {
        public static string GetVersion(System.Reflection.Assembly aAssembly)
        {
            var informationAttributes = aAssembly.GetCustomAttributesExt(typeof(System.Reflection.AssemblyInformationalVersionAttribute));
            var informationAttribute = informationAttributes.FirstOrDefault();

            // With no informational version attribute, FirstOrDefault yields null and the fixed
            // placeholder text is returned instead.
            if (!(informationAttribute is System.Reflection.AssemblyInformationalVersionAttribute versionAttribute)) return "[custom version]";
            return versionAttribute.InformationalVersion;
        }
    }
}
