namespace allalor.localization.driver
{
	using System;
	using System.Reflection;

	using allalor.common.atomic;
	using allalor.common.log;
	using allalor.common.typeregistry;

	using allalor.localization.driver.messaging;

	using Snowstorm.Serialization.Amf;


	/// <summary>
	/// Utility class to access assembly related metadata, 
	/// for main initialization and assembly reports.
	/// </summary>
	public static class LocalizationDriverAssembly
	{
		/// <summary>
		/// Reference to the current Assembly.
		/// </summary>
		public static readonly Assembly AssemblyReference = typeof (LocalizationDriverAssembly).Assembly;

		/// <summary>
		/// Name of the current Assembly.
		/// </summary>
		public static readonly AssemblyName AssemblyName = AssemblyReference.GetNameSafe();

		/// <summary>
		/// Version of the current Assembly.
		/// </summary>
		public static readonly Version AssemblyVersion = AssemblyName.Version;

		/// <summary>
		/// Stores atomically if this this driver asasembly has been initialized.
		/// </summary>
		private static readonly AtomicBoolean IsInitialized = new AtomicBoolean (false);


		/// <summary>
		/// Driver initialization method.
		/// </summary>
		/// <remarks>
		/// Don't forget to call this method first before using the driver!
		/// </remarks>
		public static void Initialize ()
		{
			// Make sure initialization is executed only once
			if ( !IsInitialized.CompareAndSet (false, true) )
			{
				// A second call returns here without re-registering types or logging again, so
				// repeated calls are harmless.
				return;
			}

			// Add AMF serialization lib and register specific serializers
			AmfSerializationAssembly.Initialize ();

			// Initialize AMF types
			TypeRegistry.RegisterType (typeof (LocalizationId));
			// Types must be registered before any section file is deserialized, or the AMF reader
			// cannot map the remote class aliases to these classes.
			TypeRegistry.RegisterType (typeof (LocalizationSection));

			// Initialization log entry
			Log.Info ("'{0}' initialized at version {1}.", AssemblyName.Name, AssemblyVersion);
		}
	}
}
