// Stand-in for Beebyte Obfuscator's [Skip] (Beebyte.Obfuscator, the build-time name obfuscator;
// not rebuilt here): it marks a type whose name must survive obfuscation. Nothing is obfuscated
// here, so it does nothing.
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class SkipAttribute : Attribute
    {
    }
}
