using allalor.common.log;
using UnityEngine;

/// <summary>
/// A wrapper for UnityEngine.Debug - unavailable in utility scripts.
/// </summary>
public static class Debug
{
    /// <summary>
    /// Outside play mode, or before the error manager has registered, messages go straight to the
    /// Unity console and the level is ignored.
    /// </summary>
    public static void Log(string aLog, LogLevel aLogLevel = LogLevel.Severe)
    {
        // The default level for plain logs is Severe, so they still pass a filter set above Info.
        if (Application.isPlaying && Manager.Error != null)
        {
            Manager.Error.Log(aLog, aLogLevel);
        }
        else
        {
            UnityEngine.Debug.Log(aLog);
        }       
    }

    /// <summary>
    /// A value other than text is logged as its text, as UnityEngine.Debug.Log takes it.
    /// </summary>
    public static void Log(object aLog)
    {
        Log(aLog == null ? "Null" : aLog.ToString());
    }

    /// <summary>
    /// In play mode this reaches a toaster handler in the error manager.
    /// </summary>
    public static void LogInToaster(string aLog)
    {
        if (Application.isPlaying && Manager.Error != null)
        {
            Manager.Error.LogInToaster(aLog);
        }
        else
        {
            UnityEngine.Debug.Log(aLog);
        }
    }

    public static void LogWarning(string aLog, LogLevel aLogLevel = LogLevel.Warning)
    {
        if (Application.isPlaying && Manager.Error != null)
        {
            Manager.Error.Log(aLog, aLogLevel);
        }
        else
        {
            UnityEngine.Debug.LogWarning(aLog);
        }
    }

    public static void LogError(string aLog, LogLevel aLogLevel = LogLevel.Error)
    {
        if (Application.isPlaying && Manager.Error != null)
        {
            Manager.Error.Log(aLog, aLogLevel);
        }
        else
        {
            UnityEngine.Debug.LogError(aLog);
        }
    }
}
