/*
 * Decodes one AMF3 value from a byte array into CLR values. ReadValue reads a marker byte and
 * hands off to a reader for that type, and those readers call ReadValue again for nested values.
 * The three lists are the format's reference tables, shared by the whole read. Each array, object,
 * byte array and vector is added to m_Objects before its contents are read, so a later reference
 * to it, including one from inside itself, returns that same instance. Calling ReadValue again
 * reads the next value with the tables kept.
 */
namespace Snowstorm.Serialization.Amf
{
    using System;
    using System.Buffers.Binary;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Text;

    using allalor.common.log;
    using allalor.common.typeregistry;

    /// <summary>
    /// AMF3 reader with the three reference tables of the format (strings, objects, traits).
    /// </summary>
    internal sealed class Amf3Reader
    {
        private const byte UNDEFINED_MARKER = 0x00;
        private const byte NULL_MARKER = 0x01;
        private const byte FALSE_MARKER = 0x02;
        private const byte TRUE_MARKER = 0x03;
        private const byte INTEGER_MARKER = 0x04;
        private const byte DOUBLE_MARKER = 0x05;
        private const byte STRING_MARKER = 0x06;
        /// <summary>
        /// Markers not listed here reach the default case of ReadValue and throw.
        /// </summary>
        private const byte ARRAY_MARKER = 0x09;
        private const byte OBJECT_MARKER = 0x0A;
        private const byte BYTE_ARRAY_MARKER = 0x0C;
        private const byte VECTOR_INT_MARKER = 0x0D;
        private const byte VECTOR_DOUBLE_MARKER = 0x0F;
        private const byte VECTOR_OBJECT_MARKER = 0x10;

        /// <summary>
        /// Cached traits of an object class: the class name (empty for an anonymous object),
        /// whether extra named members follow the sealed ones, and the sealed member names in
        /// stream order. A later object can reuse them by index.
        /// </summary>
        private sealed class Traits
        {
            public string ClassName;
            public bool IsDynamic;
            public string[] Members;
        }

        private readonly byte[] m_Data;
        /// <summary>
        /// Index of the next unread byte. Only ReadByte and ReadBytes move it, and only forward.
        /// </summary>
        private int m_Position;

        /// <summary>
        /// Indices follow the order in which values are first read, so every inline value must be
        /// added exactly when it is read, or later reference numbers point at the wrong entry.
        /// </summary>
        private readonly List<string> m_Strings = new List<string>();
        private readonly List<object> m_Objects = new List<object>();
        private readonly List<Traits> m_Traits = new List<Traits>();

        public Amf3Reader(byte[] aData)
        {
            if (aData == null) throw new ArgumentNullException("aData");
            m_Data = aData;
        }

        public object ReadValue()
        {
            byte l_Marker = ReadByte();

            switch (l_Marker)
            {
                case UNDEFINED_MARKER:
                case NULL_MARKER:
                    return null;
                case FALSE_MARKER:
                    return false;
                case TRUE_MARKER:
                    return true;
                case INTEGER_MARKER:
                    // 29-bit signed.
                    int l_Value = ReadU29();
                    // Bit 28 is the sign of the 29-bit value. For example, U29 0x1FFFFFFF becomes
                    // 0x1FFFFFFF - 0x20000000 = -1, while 0x0FFFFFFF stays 268435455.
                    return (l_Value & 0x10000000) != 0 ? l_Value - 0x20000000 : l_Value;
                case DOUBLE_MARKER:
                    // AMF stores doubles as 8 big-endian bytes.
                    return BinaryPrimitives.ReadDoubleBigEndian(ReadBytes(8));
                case STRING_MARKER:
                    return ReadString();
                case ARRAY_MARKER:
                    return ReadArray();
                case OBJECT_MARKER:
                    return ReadObject();
                case BYTE_ARRAY_MARKER:
                    return ReadByteArray();
                case VECTOR_INT_MARKER:
                case VECTOR_DOUBLE_MARKER:
                case VECTOR_OBJECT_MARKER:
                    return ReadVector(l_Marker);
                default:
                    // The marker has already been consumed, so its offset is one less than the
                    // position.
                    throw new FormatException(string.Format("Unsupported AMF3 marker 0x{0:X2} at offset {1}.", l_Marker, m_Position - 1));
            }
        }

        private byte ReadByte()
        {
            if (m_Position >= m_Data.Length) throw new FormatException("Unexpected end of AMF3 data.");
            return m_Data[m_Position++];
        }

        private byte[] ReadBytes(int aCount)
        {
            // Comparing against the remaining length instead of adding aCount to m_Position keeps
            // a huge count from overflowing int.
            if (aCount < 0 || aCount > m_Data.Length - m_Position) throw new FormatException("Unexpected end of AMF3 data.");
            byte[] l_Bytes = new byte[aCount];
            Array.Copy(m_Data, m_Position, l_Bytes, 0, aCount);
            m_Position += aCount;
            return l_Bytes;
        }

        /// <summary>
        /// Variable-length unsigned 29-bit integer: up to 3 bytes of 7 bits, then a full byte.
        /// </summary>
        private int ReadU29()
        {
            // Example: bytes 0x81 0x00 give (1 << 7) | 0 = 128. A fourth byte contributes all 8
            // bits, so the largest value has 7 + 7 + 7 + 8 = 29 bits.
            int l_Result = 0;
            for (int i = 0; i < 3; i++)
            {
                byte l_Byte = ReadByte();
                l_Result = (l_Result << 7) | (l_Byte & 0x7F);
                if ((l_Byte & 0x80) == 0) return l_Result;
            }
            return (l_Result << 8) | ReadByte();
        }

        /// <summary>
        /// The header of an object-table value: the referenced object if the low bit is 0,
        /// otherwise null with the rest of the header in aValue.
        /// </summary>
        private object ReadReferenceHeader(out int aValue)
        {
            // Low bit 0 means the rest is an index into m_Objects. Callers treat a null return as
            // a sign that an inline value follows, with aValue holding its length, count or flags.
            int l_Header = ReadU29();
            aValue = l_Header >> 1;
            if ((l_Header & 1) != 0) return null;
            if (aValue >= m_Objects.Count) throw new FormatException(string.Format("Invalid AMF3 object reference {0}.", aValue));
            return m_Objects[aValue];
        }

        private string ReadString()
        {
            // Low bit 1 means an inline string whose UTF-8 byte length is the rest. For example,
            // header 0x07 gives an inline string of 3 bytes, and header 0x04 gives reference 2.
            int l_Header = ReadU29();
            int l_Value = l_Header >> 1;

            if ((l_Header & 1) == 0)
            {
                if (l_Value >= m_Strings.Count) throw new FormatException(string.Format("Invalid AMF3 string reference {0}.", l_Value));
                return m_Strings[l_Value];
            }

            // The empty string is never put in the reference table.
            if (l_Value == 0) return string.Empty;

            string l_String = Encoding.UTF8.GetString(ReadBytes(l_Value));
            m_Strings.Add(l_String);
            return l_String;
        }

        private object ReadArray()
        {
            int l_DenseCount;
            object l_Reference = ReadReferenceHeader(out l_DenseCount);
            if (l_Reference != null) return l_Reference;

            // The header value is the dense count. Named key/value pairs come first, ending at an
            // empty key. An empty first key means a plain list.
            string l_Key = ReadString();

            if (l_Key.Length == 0)
            {
                List<object> l_List = new List<object>(l_DenseCount);
                // The list is registered before its elements are read, so an element that refers
                // back gets this list.
                m_Objects.Add(l_List);
                for (int i = 0; i < l_DenseCount; i++) l_List.Add(ReadValue());
                return l_List;
            }

            // An array with named entries: dense entries are keyed by their index.
            Dictionary<string, object> l_Map = new Dictionary<string, object>();
            m_Objects.Add(l_Map);
            for (; l_Key.Length != 0; l_Key = ReadString()) l_Map[l_Key] = ReadValue();
            // Dense entries are keyed "0", "1" and so on, and they overwrite a named entry that
            // has the same text.
            for (int i = 0; i < l_DenseCount; i++) l_Map[i.ToString(CultureInfo.InvariantCulture)] = ReadValue();
            return l_Map;
        }

        private object ReadObject()
        {
            int l_Header;
            object l_Reference = ReadReferenceHeader(out l_Header);
            if (l_Reference != null) return l_Reference;

            Traits l_Traits;
            // With the reference bit removed, bit 0 tells whether inline traits follow, bit 1
            // marks externalizable, bit 2 marks dynamic, and the rest is the member count.
            // Example: U29 0x0B gives l_Header 5, which means inline traits, dynamic, and no
            // sealed members.
            if ((l_Header & 1) == 0)
            {
                int l_Index = l_Header >> 1;
                if (l_Index >= m_Traits.Count) throw new FormatException(string.Format("Invalid AMF3 traits reference {0}.", l_Index));
                l_Traits = m_Traits[l_Index];
            }
            else
            {
                if ((l_Header & 2) != 0) throw new FormatException("Externalizable AMF3 objects are not supported.");

                l_Traits = new Traits { IsDynamic = (l_Header & 4) != 0, ClassName = ReadString(), Members = new string[l_Header >> 3] };
                for (int i = 0; i < l_Traits.Members.Length; i++) l_Traits.Members[i] = ReadString();
                m_Traits.Add(l_Traits);
            }

            // An anonymous or unknown class becomes a dictionary. Its members are still read,
            // which keeps the stream aligned.
            Type l_Type = l_Traits.ClassName.Length == 0 ? null : TypeRegistry.GetType(l_Traits.ClassName);
            if (l_Type == null && l_Traits.ClassName.Length != 0)
            {
                Log.Warning("No type registered for remote class '{0}', read as a dynamic object.", l_Traits.ClassName);
            }

            // Passing true allows a non-public parameterless constructor. The object enters the
            // table before its members are read, so members can refer back to it.
            object l_Object = l_Type != null ? Activator.CreateInstance(l_Type, true) : new Dictionary<string, object>();
            m_Objects.Add(l_Object);

            // Values are read in trait order even when SetMember finds no matching field, because
            // skipping a read would misalign every value after it.
            foreach (string l_Member in l_Traits.Members) SetMember(l_Object, l_Member, ReadValue());

            if (l_Traits.IsDynamic)
            {
                for (string l_Key = ReadString(); l_Key.Length != 0; l_Key = ReadString()) SetMember(l_Object, l_Key, ReadValue());
            }

            return l_Object;
        }

        private object ReadByteArray()
        {
            int l_Length;
            object l_Reference = ReadReferenceHeader(out l_Length);
            if (l_Reference != null) return l_Reference;

            byte[] l_Bytes = ReadBytes(l_Length);
            m_Objects.Add(l_Bytes);
            return l_Bytes;
        }

        private object ReadVector(byte aMarker)
        {
            int l_Count;
            object l_Reference = ReadReferenceHeader(out l_Count);
            if (l_Reference != null) return l_Reference;

            // The "fixed" flag does not matter when reading.
            ReadByte();

            if (aMarker == VECTOR_INT_MARKER)
            {
                List<int> l_Ints = new List<int>();
                m_Objects.Add(l_Ints);
                // Each element is a 4-byte big-endian signed int.
                for (int i = 0; i < l_Count; i++) l_Ints.Add(BinaryPrimitives.ReadInt32BigEndian(ReadBytes(4)));
                return l_Ints;
            }

            if (aMarker == VECTOR_DOUBLE_MARKER)
            {
                List<double> l_Doubles = new List<double>();
                m_Objects.Add(l_Doubles);
                for (int i = 0; i < l_Count; i++) l_Doubles.Add(BinaryPrimitives.ReadDoubleBigEndian(ReadBytes(8)));
                return l_Doubles;
            }

            // Vector.<Object>: the element type name is not needed, each element carries its own.
            ReadString();
            List<object> l_Objects = new List<object>();
            m_Objects.Add(l_Objects);
            for (int i = 0; i < l_Count; i++) l_Objects.Add(ReadValue());
            return l_Objects;
        }

        /// <summary>
        /// Sets a member of a dynamic object, or the public field or property of that name on a
        /// typed object (converted to its type); a typed object ignores members it does not have.
        /// </summary>
        private static void SetMember(object aObject, string aName, object aValue)
        {
            // A dictionary target keeps every name. A typed target checks a public field before a
            // property, and skips a name that has neither or whose property cannot be written.
            Dictionary<string, object> l_Map = aObject as Dictionary<string, object>;
            if (l_Map != null)
            {
                l_Map[aName] = aValue;
                return;
            }

            Type l_Type = aObject.GetType();
            FieldInfo l_Field = l_Type.GetField(aName, BindingFlags.Public | BindingFlags.Instance);
            if (l_Field != null)
            {
                l_Field.SetValue(aObject, ConvertTo(aValue, l_Field.FieldType));
                return;
            }

            PropertyInfo l_Property = l_Type.GetProperty(aName, BindingFlags.Public | BindingFlags.Instance);
            if (l_Property != null && l_Property.CanWrite)
            {
                l_Property.SetValue(aObject, ConvertTo(aValue, l_Property.PropertyType));
            }
        }

        /// <summary>
        /// Converts a read value to a member type: numbers between numeric types (AMF has no long,
        /// longs travel as Number), lists element by element (List&lt;List&lt;long&gt;&gt;
        /// from a Vector.&lt;Object&gt; of Vector.&lt;Number&gt;, ...).
        /// </summary>
        private static object ConvertTo(object aValue, Type aType)
        {
            if (aValue == null)
            {
                // A null value for a value type gives its default, for example 0 for an int
                // member.
                return aType.IsValueType ? Activator.CreateInstance(aType) : null;
            }

            // A value that already fits is returned as is, so shared references keep pointing to
            // one instance.
            if (aType.IsInstanceOfType(aValue)) return aValue;

            IList l_Source = aValue as IList;
            // This builds a new list, so the result is no longer the instance held in m_Objects.
            // Example: List<double> {1, 2} converted to List<long> gives {1L, 2L}, each element
            // going through ConvertTo in turn.
            if (l_Source != null && aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type l_ElementType = aType.GetGenericArguments()[0];
                IList l_List = (IList)Activator.CreateInstance(aType);
                foreach (object l_Item in l_Source) l_List.Add(ConvertTo(l_Item, l_ElementType));
                return l_List;
            }

            if (aValue is IConvertible && typeof(IConvertible).IsAssignableFrom(aType))
            {
                // Double to integral conversions round to the nearest value, with halves going to
                // the even number, so 2.5 becomes 2.
                return Convert.ChangeType(aValue, aType, CultureInfo.InvariantCulture);
            }

            // For example, a dictionary or a byte[] assigned to a member of a class type ends
            // here.
            throw new FormatException(string.Format("Cannot convert AMF3 value of type '{0}' to '{1}'.", aValue.GetType(), aType));
        }
    }
}
