/*
 * Supplies a lazily created shared bridge whose logger starts as Unity's default logger, and Init
 * lets another implementation replace it.
 */
using UnityEngine;

namespace Allalor.Igloo.QualityManager.Bridge
{
	public class RuntimeBridge : IRuntimeBridge
	{
		#region Static

		private static IRuntimeBridge s_Self;

		public static void Init(IRuntimeBridge aInstance)
		{
			s_Self = aInstance;
		}

		#endregion

		#region Constructor

		public RuntimeBridge()
		{
			Logger = Debug.logger;
		}

		#endregion

		#region Properties

		public ILogger Logger { get; set; }

		#endregion

		#region StaticProperties

		/// <summary>
		/// A new RuntimeBridge is created only while no instance is set, so Init(null) makes the
		/// next read rebuild the default.
		/// </summary>
		public static IRuntimeBridge Self => s_Self ?? (s_Self = new RuntimeBridge());

		#endregion
	}
}
