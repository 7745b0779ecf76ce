// Stand-in for the Android runtime-permission plug-in (PermissionPlugin, global namespace; not
// rebuilt here). It answers as a device where every permission is granted: checks and requests
// answer GRANTED, and no rationale is needed. A rationale dialog, if the game still asks for
// one, is logged and left open (no player answers it).
using System;
using Newtonsoft.Json;
using UnityEngine;

public static class PermissionPlugin
{
    public enum ResultState
    {
        GRANTED,
        DENIED
    }

    /// <summary>The answer to a permission request, as the plug-in sends it in JSON.</summary>
    public class Result
    {
        public string permission;
        public ResultState result;
    }

    public static ResultState CheckSelfPermission(string aPermission)
    {
        return ResultState.GRANTED;
    }

    public static bool ShouldShowRequestPermissionRationale(string aPermission)
    {
        return false;
    }

    /// <summary>Answers aCallback at once with the JSON result: granted.</summary>
    public static void RequestPermission(string aPermission, Action<string> aCallback)
    {
        Result lResult = new Result { permission = aPermission, result = ResultState.GRANTED };
        aCallback?.Invoke(JsonConvert.SerializeObject(lResult));
    }

    public static Result ParseResult(string aJsonResult)
    {
        return JsonConvert.DeserializeObject<Result>(aJsonResult);
    }

    public static void ShowRationale(string aMessageKey, Action<string> aCallback, bool aToSettings)
    {
        Debug.Log("[PermissionPlugin] rationale shown: " + aMessageKey + (aToSettings ? " (to settings)" : string.Empty));
    }
}
