using System.Collections.Generic;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The toast that shows one in-game notification: its title and description (from the
/// template's keys), then whatever its parts (INotifType) add: icons, info lines, gauges. A tap
/// on a notification that redirects opens its destination screen and ends the notification.
/// </summary>
public class NotificationToaster : MonoBehaviour
{
    /// <summary>
    /// Where a part's content goes.
    /// </summary>
    public enum EContainer
    {
        Icons,
        Info,
        Shuttle_Hp
    }

    [SerializeField] private TextMeshProUGUI m_TitleText;
    [SerializeField] private TextMeshProUGUI m_ContentText;
    [SerializeField] private RectTransform m_IconsContainer;
    [SerializeField] private RectTransform m_InfoContainer;
    [SerializeField] private RectTransform m_ShuttleHpContainer;
    [SerializeField] private Button m_Button;
    [SerializeField] private Animator m_Animator;

    private NotificationData m_Data;
    private readonly List<GameObject> m_AddedContent = new List<GameObject>();

    public NotificationData Data { get { return m_Data; } }

    private void Awake()
    {
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnClick);
        }
    }

    /// <summary>
    /// Fills the toaster for this notification, removing what the previous one (a pooled toaster)
    /// added.
    /// </summary>
    public void Init(NotificationData aData)
    {
        m_Data = aData;
        for (int i = 0; i < m_AddedContent.Count; i++)
        {
            Destroy(m_AddedContent[i]);
        }
        m_AddedContent.Clear();

        LocalizationDriver localization = LocalizationDriver.Instance;
        SetText(NotifTypeText.EPanelSection.Type, localization.GetString(ELocSections.general, aData.TitleLocId));
        SetText(NotifTypeText.EPanelSection.Content, localization.GetString(ELocSections.general, aData.DescLocId));

        for (int i = 0; i < aData.NotifTypes.Count; i++)
        {
            aData.NotifTypes[i].Configure(this);
        }
    }

    /// <summary>
    /// Plays the toaster's appearance.
    /// </summary>
    public void Start()
    {
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetTrigger("Show");
        }
    }

    public void SetText(NotifTypeText.EPanelSection aSection, string aText)
    {
        TextMeshProUGUI text = aSection == NotifTypeText.EPanelSection.Type ? m_TitleText : m_ContentText;
        if (text != null)
        {
            text.text = aText;
        }
    }

    public void AddToContainer(GameObject aContent, EContainer aContainer)
    {
        RectTransform container = aContainer == EContainer.Icons ? m_IconsContainer
            : aContainer == EContainer.Info ? m_InfoContainer
            : m_ShuttleHpContainer;
        aContent.transform.SetParent(container != null ? container : transform, false);
        m_AddedContent.Add(aContent);
    }

    /// <summary>
    /// Adds an icon (an image of the sprite) to the icons.
    /// </summary>
    public void AddIcon(Sprite aSprite)
    {
        GameObject icon = new GameObject("NotifIcon", typeof(RectTransform));
        icon.AddComponent<Image>().sprite = aSprite;
        AddToContainer(icon, EContainer.Icons);
    }

    /// <summary>
    /// Adds a line of text to the info.
    /// </summary>
    public void AddInfo(string aText)
    {
        GameObject info = new GameObject("NotifInfo", typeof(RectTransform));
        info.AddComponent<TextMeshProUGUI>().text = aText;
        AddToContainer(info, EContainer.Info);
    }

    private void OnClick()
    {
        if (m_Data == null)
        {
            return;
        }
        if (m_Data.RedirectUserOnClick && m_Data.DestinationScreen != EScreen.None)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, m_Data.DestinationScreen, m_Data.DestinationScreenParams);
        }
        Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_END);
    }
}
