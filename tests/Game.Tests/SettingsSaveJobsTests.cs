using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
public class SettingsSaveJobsTests
{
    [Fact]
    public void Dump()
    {
        StringBuilder sb = new StringBuilder();
        Application.logMessageReceived += (c, s, t) => { if (t != LogType.Log && !c.Contains("prefab") && !c.Contains("asset bundle")) sb.AppendLine(t + ": " + c); };
        string l_Path = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
            string a = File.ReadAllText(GameBoot.SavePath);
            GameBoot.Reset(l_Path);
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
            string b = File.ReadAllText(GameBoot.SavePath);
            File.WriteAllText("/tmp/ssj/a.json", JObject.Parse(a).ToString());
            File.WriteAllText("/tmp/ssj/b.json", JObject.Parse(b).ToString());
            for (int v = 1; v <= 11; v++)
            {
                JObject s = JObject.Parse(a); s["ver"] = v; s["tutorialcompleted"] = new JArray("TUTORIAL_SET_01");
                File.WriteAllText(GameBoot.SavePath, s.ToString());
                sb.AppendLine("=== V" + v);
                GameBoot.Reset(l_Path);
                bool ok = GameBoot.Boot(out _);
                sb.AppendLine("ok " + ok + " ver " + Manager.Save.GameState.m_SaveVersion + " soft " + Manager.Inventory.GetItemQuantityById("CURRENCY_Soft"));
                foreach (var e in EngineLoop.Exceptions) sb.AppendLine("EXC " + e);
            }
        }
        File.WriteAllText("/tmp/ssj/log.txt", sb.ToString());
    }
}
