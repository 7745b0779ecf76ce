namespace Snowstorm.Serialization.Amf
{
    public static class AmfUtils
    {
        /// <summary>
        /// Reads one AMF3 value from aData. Typed objects become the CLR types registered under
        /// their alias in the TypeRegistry (an unknown alias is read as a dynamic object), dynamic
        /// objects Dictionary&lt;string, object&gt;, arrays List&lt;object&gt; (a Dictionary when they
        /// have named entries), ByteArray byte[], Vector.&lt;int&gt; List&lt;int&gt;,
        /// Vector.&lt;Number&gt; List&lt;double&gt; and Vector.&lt;Object&gt; List&lt;object&gt;.
        /// Damaged data throws a FormatException.
        /// </summary>
        public static object Deserialize(byte[] aData)
        {
            return new Amf3Reader(aData).ReadValue();
        }
    }
}
