using System;
using System.Net.Http;

public static class NetworkUtil
{
    private static readonly HttpClient s_HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    /// <summary>
    /// Asks the server of aUrl for its headers (blocking, at most a few seconds): false when it
    /// does not answer.
    /// </summary>
    public static bool IsServerReachable(string aUrl)
    {
        try
        {
            using (HttpRequestMessage l_Request = new HttpRequestMessage(HttpMethod.Head, aUrl))
            using (HttpResponseMessage l_Response = s_HttpClient.Send(l_Request))
            {
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
