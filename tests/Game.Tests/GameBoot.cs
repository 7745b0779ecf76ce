using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game in the engine stand-in as the boot scene does (a Starter in MainScene) and
/// records what goes through CDCore once the modules are ready.
/// </summary>
public static class GameBoot
{
    /// <summary>
    /// Every command and report from the modules' readiness on, in the order they were broadcast
    /// (it listens before any module does).
    /// </summary>
    public sealed class Recorder : ICDCommandListener, ICDReportListener
    {
        public readonly List<CDDispatch> Dispatches = new List<CDDispatch>();
        public bool IsRecording;

        public void OnCommand(CDDispatch aCDDispatch) { if (IsRecording) { Dispatches.Add(aCDDispatch); } }

        public void OnReport(CDDispatch aCDDispatch) { if (IsRecording) { Dispatches.Add(aCDDispatch); } }

        public bool Has(CDDispatchType aType, CDDispatchId aId)
        {
            return Dispatches.Exists(d => d.m_DispatchType == aType && d.m_DispatchID == aId);
        }

        public CDDispatch Last(CDDispatchType aType, CDDispatchId aId)
        {
            return Dispatches.FindLast(d => d.m_DispatchType == aType && d.m_DispatchID == aId);
        }
    }

    public static string ResourcesRoot
    {
        get
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Allalor", "Resources");
                if (Directory.Exists(candidate)) { return candidate; }
            }
            throw new DirectoryNotFoundException("Allalor/Resources");
        }
    }

    /// <summary>
    /// A fresh engine and, unless one is given, a fresh persistent data folder.
    /// </summary>
    public static string Reset(string aDataPath = null)
    {
        EngineLoop.Reset();
        string l_DataPath = aDataPath ?? Path.Combine(Path.GetTempPath(), "AllalorGameTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(l_DataPath);
        Application.SetPersistentDataPath(l_DataPath);
        Resources.AddRoot(ResourcesRoot);
        return l_DataPath;
    }

    /// <summary>
    /// Registers the recorder on CDCore once the Starter has made it, before any module registers.
    /// </summary>
    private sealed class RecorderProbe : MonoBehaviour
    {
        public Recorder Recorder;

        private void Start()
        {
            Manager.CDCore.Register(Recorder);
        }
    }

    /// <summary>
    /// Loads MainScene and runs frames until the game reports GAME_STARTED (true) or maxFrames
    /// passed (false).
    /// </summary>
    public static bool Boot(out Recorder aRecorder, int aMaxFrames = 3000)
    {
        Recorder l_Recorder = new Recorder();
        Action<AbstractManager> l_Start = null;
        l_Start = aModule =>
        {
            Starter.OnManagerInited -= l_Start;
            l_Recorder.IsRecording = true;
        };
        Starter.OnManagerInited += l_Start;
        SceneManager.RegisterScene("MainScene", () =>
        {
            new GameObject("RecorderProbe").AddComponent<RecorderProbe>().Recorder = l_Recorder;
            new GameObject("Starter").AddComponent<Starter>();
        });
        SceneManager.LoadScene("MainScene");
        aRecorder = l_Recorder;
        bool l_Started = EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.GAME_STARTED), aMaxFrames);
        Starter.OnManagerInited -= l_Start;
        return l_Started;
    }

    public static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SpilGames.Unity.Base.Implementations.SpilUnityImplementationBase.PrivateGameStateFile); }
    }

    /// <summary>
    /// A server on this machine that answers the game's ping, so that saves are made. Disposing it
    /// stops it and clears the setting.
    /// </summary>
    public static IDisposable StartPingServer()
    {
        TcpListener l_Probe = new TcpListener(IPAddress.Loopback, 0);
        l_Probe.Start();
        int l_Port = ((IPEndPoint)l_Probe.LocalEndpoint).Port;
        l_Probe.Stop();

        string l_Url = "http://localhost:" + l_Port + "/";
        HttpListener l_Listener = new HttpListener();
        l_Listener.Prefixes.Add(l_Url);
        l_Listener.Start();
        Task.Run(async () =>
        {
            while (l_Listener.IsListening)
            {
                try
                {
                    HttpListenerContext l_Context = await l_Listener.GetContextAsync();
                    l_Context.Response.StatusCode = 200;
                    l_Context.Response.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        });
        Environment.SetEnvironmentVariable(PingServerManager.URL_ENVIRONMENT_VARIABLE, l_Url + "ping");
        return new Stopper(() =>
        {
            Environment.SetEnvironmentVariable(PingServerManager.URL_ENVIRONMENT_VARIABLE, null);
            l_Listener.Stop();
            l_Listener.Close();
        });
    }

    private sealed class Stopper : IDisposable
    {
        private readonly Action m_Stop;

        public Stopper(Action aStop) { m_Stop = aStop; }

        public void Dispose() { m_Stop(); }
    }
}
