/*
 * Tags each message with the full name of T and forwards it to the logger of RuntimeBridge.Self,
 * as a Log, Error or Warning entry. The bridge is looked up on every call, so a logger swapped in
 * through Init or the Logger property also applies to loggers created earlier.
 */
using Allalor.Igloo.QualityManager.Bridge;
using UnityEngine;

namespace Allalor.Igloo.QualityManager.Logging
{
	public class Logger<T>
	{
		#region Fields

		private readonly string m_LoggerTag;

		#endregion

		#region Constructor

		public Logger()
		{
			// The tag includes the namespace, e.g. Allalor.Igloo.QualityManager.QualityManager for
			// Logger<QualityManager>.
			m_LoggerTag = typeof(T).FullName;
		}

		#endregion

		#region Methods

		public void Log(object aMessage)
		{
			RuntimeBridge.Self.Logger.Log(LogType.Log, m_LoggerTag, aMessage);
		}

		/// <summary>
		/// Object is UnityEngine.Object here, because System is not imported.
		/// </summary>
		public void Log(object aMessage, Object aContext)
		{
			RuntimeBridge.Self.Logger.Log(LogType.Log, m_LoggerTag, aMessage, aContext);
		}

		public void LogError(object aMessage)
		{
			RuntimeBridge.Self.Logger.Log(LogType.Error, m_LoggerTag, aMessage);
		}

		public void LogError(object aMessage, Object aContext)
		{
			RuntimeBridge.Self.Logger.Log(LogType.Error, m_LoggerTag, aMessage, aContext);
		}

		public void LogWarning(object aMessage)
		{
			RuntimeBridge.Self.Logger.Log(LogType.Warning, m_LoggerTag, aMessage);
		}

		public void LogWarning(object aMessage, Object aContext)
		{
			RuntimeBridge.Self.Logger.Log(LogType.Warning, m_LoggerTag, aMessage, aContext);
		}

		#endregion
	}
}
