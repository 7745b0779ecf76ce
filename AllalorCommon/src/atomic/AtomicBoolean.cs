namespace allalor.common.atomic
{
    using System.Threading;

    /// <summary>
    /// A boolean updated atomically.
    /// </summary>
    public sealed class AtomicBoolean
    {
        private int m_Value;

        public AtomicBoolean(bool aInitialValue)
        {
            m_Value = aInitialValue ? 1 : 0;
        }

        /// <summary>
        /// Sets the value to aUpdate if it currently equals aExpect; returns whether it was set.
        /// </summary>
        public bool CompareAndSet(bool aExpect, bool aUpdate)
        {
            int l_Expect = aExpect ? 1 : 0;
            return Interlocked.CompareExchange(ref m_Value, aUpdate ? 1 : 0, l_Expect) == l_Expect;
        }
    }
}
