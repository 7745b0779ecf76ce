// Stand-in for TypeReferences.ClassTypeReference (the serializable type-reference plug-in; not
// rebuilt here): holds a class by its name "Full.TypeName, AssemblyName" (the game's classes are
// "TypeName, Assembly-CSharp"); Type resolves it. In Newtonsoft JSON (templates, saves) it is that
// plain string.
using System;
using System.Linq;
using Newtonsoft.Json;

namespace TypeReferences
{
    [Serializable]
    [JsonConverter(typeof(ClassTypeReferenceConverter))]
    public sealed class ClassTypeReference
    {
        string m_ClassRef;
        Type m_Type;

        public ClassTypeReference()
        {
        }

        public ClassTypeReference(string aAssemblyQualifiedClassName)
        {
            m_ClassRef = aAssemblyQualifiedClassName;
        }

        public ClassTypeReference(Type aType)
        {
            Type = aType;
        }

        /// <summary>The referenced class, or null when the name is empty or names no loaded class.</summary>
        public Type Type
        {
            get
            {
                if (m_Type == null && !string.IsNullOrEmpty(m_ClassRef))
                {
                    m_Type = Resolve(m_ClassRef);
                }
                return m_Type;
            }
            set
            {
                m_Type = value;
                m_ClassRef = GetClassRef(value);
            }
        }

        /// <summary>"Full.TypeName, AssemblyName", or "" for null.</summary>
        public static string GetClassRef(Type aType)
        {
            return aType == null ? string.Empty : aType.FullName + ", " + aType.Assembly.GetName().Name;
        }

        public static implicit operator ClassTypeReference(Type aType)
        {
            return new ClassTypeReference(aType);
        }

        public override string ToString()
        {
            return m_ClassRef ?? string.Empty;
        }

        static Type Resolve(string aClassRef)
        {
            Type lType = Type.GetType(aClassRef, false);
            if (lType != null)
            {
                return lType;
            }
            // The assembly may be loaded without being resolvable by name from here.
            string[] lParts = aClassRef.Split(new[] { ',' }, 2);
            string lAssembly = lParts.Length > 1 ? lParts[1].Trim() : null;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => lAssembly == null || a.GetName().Name == lAssembly)
                .Select(a => a.GetType(lParts[0].Trim(), false))
                .FirstOrDefault(t => t != null);
        }

        /// <summary>Writes and reads the reference as its plain class-name string.</summary>
        sealed class ClassTypeReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type aObjectType)
            {
                return aObjectType == typeof(ClassTypeReference);
            }

            public override void WriteJson(JsonWriter aWriter, object aValue, JsonSerializer aSerializer)
            {
                aWriter.WriteValue(aValue.ToString());
            }

            public override object ReadJson(JsonReader aReader, Type aObjectType, object aExistingValue, JsonSerializer aSerializer)
            {
                return aReader.TokenType == JsonToken.Null ? null : new ClassTypeReference((string)aReader.Value);
            }
        }
    }
}
