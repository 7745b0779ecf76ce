using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
public class SettingsSaveJobsTests
{
    [Fact]
    public void Dump()
    {
        StringBuilder sb = new StringBuilder();
        Application.logMessageReceived += (c, s, t) => { if (t != LogType.Log) sb.AppendLine(t + ": " + c); };
        GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => File.Exists(GameBoot.SavePath), 600));
            SaveManager.CheatExportSave();
        }
        File.WriteAllText("/tmp/ssj/save.json", Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(GameBoot.SavePath)).ToString());
        File.WriteAllText("/tmp/ssj/log.txt", sb.ToString());
        foreach (var f in Directory.GetFiles(Application.persistentDataPath)) sb.AppendLine("FILE " + f);
        File.WriteAllText("/tmp/ssj/log.txt", sb.ToString());
    }
}
