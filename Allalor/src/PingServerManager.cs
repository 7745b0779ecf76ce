using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Pings the game server every few seconds and keeps whether it answered: IsConnectedToServer gates
/// every save, and each answer is reported as PING_SERVER_SUCCESS (the game resumes from a pause on
/// it). The server address is a setting; the environment variable ALLALOR_PING_SERVER_URL
/// overrides it. When nothing answers there the ping fails and the game stays offline.
/// </summary>
public class PingServerManager : AbstractManager
{
    public const string URL_ENVIRONMENT_VARIABLE = "ALLALOR_PING_SERVER_URL";

    private static readonly HttpClient s_HttpClient = new HttpClient();

    [SerializeField]
    private string m_PingServerUrl = "http://localhost:8080/ping";

    /// <summary>
    /// Seconds between two pings.
    /// </summary>
    [SerializeField]
    private float m_PingInterval = 10f;

    [SerializeField]
    private float m_PingTimeout = 5f;

    private bool m_IsConnectedToServer;
    private bool m_HasFailedOnce;
    private Coroutine m_PingRoutine;

    public bool IsConnectedToServer
    {
        get { return m_IsConnectedToServer; }
    }

    public string PingServerUrl
    {
        get
        {
            string l_Url = Environment.GetEnvironmentVariable(URL_ENVIRONMENT_VARIABLE);
            return string.IsNullOrEmpty(l_Url) ? m_PingServerUrl : l_Url;
        }
    }

    public override void Register()
    {
        Manager.PingServerManager = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        StartPingServer();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "PingServerManager");
    }

    public void StartPingServer()
    {
        if (m_PingRoutine == null)
        {
            m_PingRoutine = StartCoroutine(PingRoutine());
        }
    }

    /// <summary>
    /// Stops pinging; the game counts as offline until StartPingServer.
    /// </summary>
    public void StopPingServer()
    {
        if (m_PingRoutine != null)
        {
            StopCoroutine(m_PingRoutine);
            m_PingRoutine = null;
        }
        m_IsConnectedToServer = false;
    }

    /// <summary>
    /// Back from the background, the server is asked at once.
    /// </summary>
    private void OnApplicationPause(bool aPaused)
    {
        if (!aPaused && m_PingRoutine != null)
        {
            StopCoroutine(m_PingRoutine);
            m_PingRoutine = null;
            StartPingServer();
        }
    }

    private IEnumerator PingRoutine()
    {
        while (true)
        {
            string l_Url = PingServerUrl;
            Task<bool> l_Ping = Ping(l_Url, m_PingTimeout);
            while (!l_Ping.IsCompleted)
            {
                yield return null;
            }
            OnPingAnswered(l_Url, l_Ping.Result);

            yield return new WaitForSecondsRealtime(m_PingInterval);
        }
    }

    private static async Task<bool> Ping(string aUrl, float aTimeout)
    {
        try
        {
            using (var l_Cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(aTimeout)))
            using (HttpResponseMessage l_Response = await s_HttpClient.GetAsync(aUrl, l_Cancel.Token).ConfigureAwait(false))
            {
                return l_Response.IsSuccessStatusCode;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void OnPingAnswered(string aUrl, bool aSuccess)
    {
        bool l_WasConnected = m_IsConnectedToServer;
        m_IsConnectedToServer = aSuccess;
        if (aSuccess)
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.PING_SERVER_SUCCESS);
        }
        else if (l_WasConnected || !m_HasFailedOnce)
        {
            // Logged when the server stops answering, not on every failed ping.
            m_HasFailedOnce = true;
            Debug.LogWarning("PingServerManager :: no answer from " + aUrl + ", the game is offline and does not save");
        }
    }
}
