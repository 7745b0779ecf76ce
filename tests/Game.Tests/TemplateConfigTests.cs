using System.IO;
using System.Linq;
using allalor.localization.driver;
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

    [Fact]
    public void EveryTextKeyOfTemplateConfigJsonHasTextInEnglishAndFrench()
    {
        GameBoot.Reset();
        Assert.True(GameBoot.Boot(out _));
        // The section the code reads each field from: the toaster, GetCategoryLoc, the main menu and
        // local notifications read general; names, descriptions, choice, lore, dialogue and
        // tutorial texts read content.
        string[] l_Fields = { "name", "description", "TextSuccess", "TextFailure", "LoresPreview", "TitleId", "TextsId", "TextLoc", "TextId", "Title", "Content" };
        var l_Keys = JObject.Parse(File.ReadAllText(Path.Combine(GameBoot.ResourcesRoot, "TemplateConfig.json"))).Descendants().OfType<JProperty>()
            .Where(p => l_Fields.Contains(p.Name))
            .SelectMany(p => p.Value.Type == JTokenType.Array ? p.Value.Values<string>() : new[] { (string)p.Value }, (p, k) => new
            {
                Section = new[] { "TextId", "Title", "Content" }.Contains(p.Name) || new[] { "TNotification", "TItemCategories" }.Contains(p.Ancestors().OfType<JProperty>().Last().Name) ? ELocSections.general : ELocSections.content,
                Key = k,
            })
            .Where(k => !string.IsNullOrEmpty(k.Key)).ToList();

        foreach (ELanguage l_Language in new[] { ELanguage.French, ELanguage.English })
        {
            LocalizationDriver.Instance.ChangeLanguage(l_Language);
            Assert.All(l_Keys, k => Assert.NotEqual(k.Key, LocalizationDriver.Instance.GetStringOrElse(k.Section.ToString(), k.Key)));
        }
    }
}
