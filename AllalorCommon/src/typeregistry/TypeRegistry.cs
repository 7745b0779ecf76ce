namespace allalor.common.typeregistry
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Maps remote class aliases to CLR types. A type is registered under its
    /// RemoteClass alias, or under its full name when it has none.
    /// </summary>
    public static class TypeRegistry
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, Type> s_TypesByAlias = new Dictionary<string, Type>();

        public static void RegisterType(Type aType)
        {
            if (aType == null) throw new ArgumentNullException("aType");

            RemoteClassAttribute l_Attribute = aType.GetCustomAttribute<RemoteClassAttribute>(false);
            string l_Alias = l_Attribute != null && !string.IsNullOrEmpty(l_Attribute.alias) ? l_Attribute.alias : aType.FullName;

            lock (s_Lock)
            {
                s_TypesByAlias[l_Alias] = aType;
            }
        }

        /// <summary>
        /// The type registered under aAlias, or null.
        /// </summary>
        public static Type GetType(string aAlias)
        {
            Type l_Type;
            lock (s_Lock)
            {
                return aAlias != null && s_TypesByAlias.TryGetValue(aAlias, out l_Type) ? l_Type : null;
            }
        }
    }
}
