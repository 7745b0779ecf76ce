using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward line of the new milestone popup: its text and icon.
/// </summary>
public class PanelNewMilestoneReward : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_RewardText;
    [SerializeField] private Image m_RewardIcon;

    public void Setup(string aText)
    {
        if (m_RewardText != null)
        {
            m_RewardText.text = aText;
        }
    }

    public void SetRewardIcon(string aAssetDictKey)
    {
        if (m_RewardIcon != null)
        {
            m_RewardIcon.sprite = AssetDictionaryUtil.GetSprite(aAssetDictKey);
        }
    }
}
