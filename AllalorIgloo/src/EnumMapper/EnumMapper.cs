using System;
using System.Collections.Generic;
using UnityEngine;

namespace Allalor.Igloo.EnumMapper
{
    /// <summary>
    /// T must be an enum type, or Enum.GetValues throws. The two serialized lists pair keys and
    /// values by index, so they must change together.
    /// </summary>
    [Serializable]
    public abstract class EnumMapper<T, U> : ScriptableObject, ISerializationCallbackReceiver
    {
        protected EnumMapper() { }

        #region Unity Editor

        // The value types are stored in the class by Unity to be serialized and deserialized
        [SerializeField]
        protected List<T> m_SerializedT = new List<T>();

        [SerializeField]
        protected List<U> m_SerializedU = new List<U>();

        #endregion

        #region Run

        // The true dictionary which will be used on development
        private Dictionary<T, U> m_Mapping = new Dictionary<T, U>();

        public U this [T aKey]
        {
            get
            {
                // Throws KeyNotFoundException for a missing key. After deserialization every
                // current enum value has an entry, at default(U) if new.
                return m_Mapping[aKey];
            }
        }

        #endregion

        #region Utils

        // Check of the enum values contained in m_SerializedT
        private void UpdateFromEnum()
        {
            // All the values currently defined by the enum
            T[] tEnumValues = (T[])Enum.GetValues(typeof(T));

            // Enum values that are currently in this enum mapped list
            List<T> tEnumValuesAlreadyInList = new List<T>(m_SerializedT);

            // Remove unexisting or unwanted enum values from this enum mapped dictionary
            foreach (T enumValue in tEnumValuesAlreadyInList)
            {
                bool isValueStillExist = false;

                for (int i = 0; i < tEnumValues.Length; ++i)
                {
                    T enumValueToTest = tEnumValues[i];
                    if (enumValueToTest.Equals(enumValue))
                    {
                        isValueStillExist = true;
                        break;
                    }
                }

                if (!isValueStillExist)
                {
                    // Iterates a copy so removing from m_SerializedT is allowed. Both lists lose
                    // the same index to keep pairs aligned.
                    int index = m_SerializedT.IndexOf(enumValue);
                    m_SerializedT.RemoveAt(index);
                    if (index < m_SerializedU.Count)
                        m_SerializedU.RemoveAt(index);
                }
            }

            // Add the new enum values to this enum mapped dictionary
            int lastIndex = 0;

            // lastIndex follows the enum's declaration order. For enum A, B, C and list [A, C], B
            // goes in at index 1, giving [A, B, C] with a default(U) value.
            for (int i = 0; i < tEnumValues.Length; ++i)
            {
                T enumValue = tEnumValues[i];

                if (!m_SerializedT.Contains(enumValue))
                {
                    // Insert the missing value at the current index
                    m_SerializedT.Insert(lastIndex, enumValue);

                    // When the value list is shorter than the insertion point, appending is the
                    // only valid place.
                    if (m_SerializedU.Count <= lastIndex)
                    {
                        m_SerializedU.Add(default(U));
                    }
                    else
                    {
                        m_SerializedU.Insert(lastIndex, default(U));
                    }
                }

                ++lastIndex;
            }

            // Fix de/serialized types count
            if (m_SerializedU.Count > m_SerializedT.Count)
            {
                m_SerializedU.RemoveRange(m_SerializedT.Count, m_SerializedU.Count - m_SerializedT.Count);
            }
            else
            {
                int missingTypeCount = m_SerializedT.Count - m_SerializedU.Count;
                for (int i = 0; i < missingTypeCount; ++i)
                {
                    m_SerializedU.Add(default(U));
                }
            }
        }

        #endregion

        #region ISerializationCallbackReceiver

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            UpdateFromEnum();
            // After Unity deserialized the values, rebuild the dictionary
            m_Mapping = new Dictionary<T, U>(m_SerializedT.Count);
            for (int i = 0; i < m_SerializedT.Count; i++)
                m_Mapping[m_SerializedT[i]] = m_SerializedU[i];
        }

        /// <summary>
        /// The lists are the saved state and are edited directly, so there is nothing to copy back
        /// from the dictionary.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Unity is about to ask us to save our data - so
            // do nothing.
        }

        #endregion
    }
}
