/*
 * Implements ILogger by forwarding every level to Unity's Debug console. The one-argument
 * overloads pass a null context object, so clicking the console entry highlights no scene object.
 */
using UnityEngine;

namespace Allalor.Igloo.CheatManager
{
    public class LoggerUnity : ILogger
    {
        public LoggerUnity() { }

        // ILogger
        public void Log(string aMessage)
        {
            Log(aMessage, null);
        }

        public void Log(string aMessage, Object aObject)
        {
            Debug.Log(aMessage, aObject);
        }

        public void Info(string aMessage)
        {
            Info(aMessage, null);
        }

        public void Info(string aMessage, Object aObject)
        {
            // Info uses Debug.Log, the same call as Log, so the console shows the two levels
            // identically.
            Debug.Log(aMessage, aObject);
        }

        public void Warn(string aMessage)
        {
            Warn(aMessage, null);
        }

        public void Warn(string aMessage, Object aObject)
        {
            Debug.LogWarning(aMessage, aObject);
        }

        public void Error(string aMessage)
        {
            Error(aMessage, null);
        }

        public void Error(string aMessage, Object aObject)
        {
            Debug.LogError(aMessage, aObject);
        }

        public void Fatal(string aMessage)
        {
            Fatal(aMessage, null);
        }

        public void Fatal(string aMessage, Object aObject)
        {
            // Fatal uses Debug.LogError, the same call as Error, and nothing here stops execution
            // after logging.
            Debug.LogError(aMessage, aObject);
        }
        // ILogger
    }
}
