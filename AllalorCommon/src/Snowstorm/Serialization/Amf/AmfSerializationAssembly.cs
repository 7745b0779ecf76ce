namespace Snowstorm.Serialization.Amf
{
    using System;
    using System.Reflection;

    using allalor.common.atomic;
    using allalor.common.log;
    using allalor.common.typeregistry;

    /// <summary>
    /// Entry point of the AMF serialization library, called once by the libraries that read AMF.
    /// </summary>
    public static class AmfSerializationAssembly
    {
        public static readonly AssemblyName AssemblyName = typeof(AmfSerializationAssembly).Assembly.GetNameSafe();

        private static readonly AtomicBoolean IsInitialized = new AtomicBoolean(false);

        /// <summary>
        /// Runs once; later calls return at once.
        /// </summary>
        public static void Initialize()
        {
            if (!IsInitialized.CompareAndSet(false, true))
            {
                return;
            }

            Log.Info("'{0}' initialized at version {1}.", AssemblyName.Name, AssemblyName.Version);
        }
    }
}
