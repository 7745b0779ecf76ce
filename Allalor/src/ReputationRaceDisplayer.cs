/*
 * Shows one race's reputation row: its name, images tinted with the energy color, a reputation
 * progress bar and a disabled race button. DisplayRace creates the bar and the button on its first
 * call and reuses them later, so a displayer can be pointed at another race. It then registers
 * with the dispatcher and listens for reputation level-ups of the displayed race to rebuild the
 * button and colors. OnDestroy unregisters when the dispatcher still exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReputationRaceDisplayer : MonoBehaviour, ICDReportListener
{
    [SerializeField]
    private TextMeshProUGUI m_RaceName = null;

    [SerializeField]
    private Image[] m_ColoredImages = null;

    [SerializeField]
    private Transform m_RaceIconContainer = null;

    [SerializeField]
    private Transform m_ReputationBarContainer = null;

    [SerializeField]
    private ProgressBarReputation m_ProgressBarReputationPrefab = null;

    [SerializeField]
    private ButtonRace m_ButtonRacePrefab = null;

    [Header("Tutorial")]
    [SerializeField]
    private TutorialElement m_ProgressBarTutorialElement;
    [SerializeField]
    private TutorialElement m_ClaimRewardTutorialElement;
    [SerializeField]
    private TutorialElement m_NextHabitatTutorialElement;

    /// <summary>
    /// Set by DisplayRace; OnReport compares incoming race ids against its Data.Id.
    /// </summary>
    private Race m_DisplayedRace;
    public Race DisplayedRace
    {
        get => m_DisplayedRace;
        set => m_DisplayedRace = value;
    }

    private ProgressBarReputation m_XpBar;
    private ButtonRace m_ButtonRace;

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
            Manager.CDCore.Unregister(this);
    }

    public void DisplayRace(Race aRace)
    {
        DisplayedRace = aRace;

        // The bar is created once per displayer, and later calls only run its Setup again with the
        // new race id.
        if (m_XpBar == null)
        {
            m_XpBar = Instantiate(m_ProgressBarReputationPrefab, m_ReputationBarContainer, false);
        }
        m_XpBar.Setup(DisplayedRace.Data.Id, ProgressBarReputation.EState.Reputation, true);

        if (Manager.Tutorial.IsTutorialPlaying)
        {
            // Old tutorial elements are removed first so a reused bar does not keep the ids of the
            // race it showed before. The new ids are format strings filled with the race id.
            m_XpBar.Slider.gameObject.RemoveTutorialElements();
            m_XpBar.RewardButton.Button.gameObject.RemoveTutorialElements();
            m_XpBar.NextHabitatText.transform.gameObject.RemoveTutorialElements();

            string lId = aRace.Data.Id;
            m_XpBar.Slider.transform.InjectTutorialElement(string.Format(m_ProgressBarTutorialElement.Id, lId));
            m_XpBar.RewardButton.Button.InjectTutorialElement(string.Format(m_ClaimRewardTutorialElement.Id, lId));
            m_XpBar.NextHabitatText.transform.InjectTutorialElement(string.Format(m_NextHabitatTutorialElement.Id, lId));

        }

        if (m_ButtonRace == null)
        {
            m_ButtonRace = Instantiate(m_ButtonRacePrefab, m_RaceIconContainer, false);
        }
        m_ButtonRace.Setup(DisplayedRace, ButtonRace.EName.Name, ButtonRace.EQty.NoQty, ButtonRace.EState.Normal, ButtonRace.EIsReputation.No);
        m_ButtonRace.DisableButton();

        Refresh();

        // Registration comes last, after the bar, the button and the colors are set, so a later
        // level-up report finds them already built.
        Manager.CDCore.Register(this);
    }

    public void SetupTutorialButton(string aId)
    {
        m_XpBar.SetupTutorialButton(aId);
    }

    public void Refresh()
    {
        // Calling Refresh before any DisplayRace only logs a warning.
        if (m_DisplayedRace == null)
        {
            Debug.LogWarning("no race assigned");
            return;
        }

        if (m_RaceName != null)
            m_RaceName.text = m_DisplayedRace.GetLocalizedName();

        // The color comes from the energy template looked up by the race's energy id and is
        // converted by ColorUtil.
        DisplayColors(ColorUtil.GetColor(TemplateConfig.GetEnergy(m_DisplayedRace.Energy.Id).Color));
    }

    private void DisplayColors(Color aColor)
    {
        // Only RGB is copied, so each image keeps its own alpha. Example: an image at alpha 0.5
        // given a red energy color becomes red at alpha 0.5.
        for (int i = 0; i < m_ColoredImages.Length; i++)
        {
            Color lImageColor = m_ColoredImages[i].color;
            lImageColor.r = aColor.r;
            lImageColor.g = aColor.g;
            lImageColor.b = aColor.b;
            m_ColoredImages[i].color = lImageColor;
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            // Level-ups of other races are ignored. For the displayed race the button is set up
            // again and Refresh reapplies the name and colors; the progress bar is left unchanged.
            case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
                string lRaceId = (string)aCDDispatch.m_Params[0];
                if (lRaceId == DisplayedRace.Data.Id)
                {
                    m_ButtonRace.Setup(DisplayedRace, ButtonRace.EName.Name, ButtonRace.EQty.NoQty, ButtonRace.EState.Normal, ButtonRace.EIsReputation.No);
                    m_ButtonRace.DisableButton();
                    Refresh();
                }
                break;
        }
    }
}
