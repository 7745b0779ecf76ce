/*
 * Fills a shuttle carousel card from m_Shuttle: Display stores the shuttle and refreshes, and Show
 * refreshes again whenever the card appears. Without a shuttle, only the base refresh runs.
 */
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carousel card of a shuttle: its name, type, power, crew size and picture. Display sets the
/// shuttle shown and refreshes the card.
/// </summary>
public class BasePanelShuttle : CarouselElementShuttle
{
    [Header("Shuttle")]
    [SerializeField] protected TextMeshProUGUI m_ShuttleNameText;
    [SerializeField] protected TextMeshProUGUI m_ShuttleTypeText;
    [SerializeField] protected TextMeshProUGUI m_ShuttlePowerText;
    [SerializeField] protected TextMeshProUGUI m_CrewSizeText;
    [SerializeField] protected Image m_ShuttleImage;

    public TextMeshProUGUI PowerText { get { return m_ShuttlePowerText; } }

    public void Display(Shuttle aShuttle)
    {
        m_Shuttle = aShuttle;
        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();
        // An empty card returns here after the base refresh and keeps its previous texts and
        // picture.
        if (m_Shuttle == null)
        {
            return;
        }

        // The shuttle's name is looked up as a key in the content section. The type text comes
        // from its template, found by Id.
        m_ShuttleNameText.text = LocalizationDriver.Instance.GetString(ELocSections.content, m_Shuttle.ShuttleName);
        m_ShuttleTypeText.text = TemplateConfig.GetShuttle(m_Shuttle.Id).ShuttleTypeLoc;
        // Power and crew size show the Total of each stat.
        m_ShuttlePowerText.text = m_Shuttle.GetTotalStat(ECharacteristic.Power).Total.ToString();
        m_CrewSizeText.text = m_Shuttle.GetTotalStat(ECharacteristic.CrewSize).Total.ToString();
        m_ShuttleImage.sprite = AssetDictionaryUtil.GetCardSprite(m_Shuttle.Data.AssetDictKey);
    }

    protected override void Show()
    {
        base.Show();
        Refresh();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
