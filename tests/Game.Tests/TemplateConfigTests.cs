using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The shipped data: TemplateConfig.json reads into the template classes the way the game loads it,
/// every template id it names is found in the tables, and the stat map asset loads.
/// </summary>
public class TemplateConfigTests
{
    [Fact]
    public void TemplateConfigJsonLoadsAndEveryReferenceResolves()
    {
        GameBoot.Reset();
        string l_Json = File.ReadAllText(Path.Combine(GameBoot.ResourcesRoot, "TemplateConfig.json"));
        TemplateConfig l_Config = JsonConvert.DeserializeObject<TemplateConfig>(l_Json, TemplateConfig.GetJsonSettings());
        TemplateConfig.ClearAllTemplates();
        l_Config.ExtractAllTemplates();

        Assert.Equal(12, TemplateConfig.VersionsConfig().SavegameVersion);
        Assert.NotNull(TemplateConfig.GetSoftCurrency());
        Assert.NotNull(TemplateConfig.GetHardCurrency());
        Assert.NotNull(TemplateConfig.GetZone(SpaceMapManager.ALPHA_ID));
        Assert.IsType<TTransactionStarterKit>(TemplateConfig.GetTransaction(TemplateConfig.GlobalConfig().StartingKit.Id));
        Assert.NotNull(ECharacteristicMap.Value[ECharacteristic.Power]);
        Assert.All(TemplateConfig.TemplateItems.Values.Where(t => t.ClassTypeReference != null), t => Assert.NotNull(t.ClassTypeReference.Type));

        // Every {type, id} of the file, outside the tutorial ones UI adds, names a loaded template.
        var l_References = JObject.Parse(l_Json).Descendants().OfType<JObject>()
            .Where(o => o.Count == 2 && o["type"] != null && o["id"] != null && (string)o["id"] != string.Empty)
            .Select(o => o.ToObject<TemplateId>())
            .Where(t => t.Type != ETemplateType.Tutorial);
        Assert.All(l_References, t => Assert.NotEqual(typeof(TBase), TemplateConfig.GetTemplate(t).GetType()));
    }
}
