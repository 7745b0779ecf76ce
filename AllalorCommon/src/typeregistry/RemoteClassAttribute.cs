namespace allalor.common.typeregistry
{
    using System;

    /// <summary>
    /// Names the remote (AMF) class a CLR class stands for: <c>[RemoteClass(alias = "com.x.Y")]</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class RemoteClassAttribute : Attribute
    {
        public string alias;
    }
}
