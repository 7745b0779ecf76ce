/*
 * Fills a skill label and recolors it, together with its more and less indicator images, according
 * to a modifier state. The colors come from Manager.ConfigModule. When a skill is given, its
 * localized name is formatted with its level. A null skill leaves the current text untouched. Hide
 * empties the text and hides both images without changing colors, and an unhandled state only logs
 * an error.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillTextSetter : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_Text;

    [SerializeField]
    private Image m_MoreImage;

    [SerializeField]
    private Image m_LessImage;

    public void SetText(EModifierState aState, DSkill aSkill = null)
    {
        if(aSkill != null)
        {
            // The skill's Name is used as the key in the content section, and Level fills the
            // localized string's format argument.
            m_Text.text = string.Format(Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content.ToString(), aSkill.Name),aSkill.Level);
        }
        

        switch(aState)
        {
            // Equal shows both images in the neutral color. More and Less each show only their own
            // image.
            case EModifierState.Equal:
                ChangeColor(Manager.ConfigModule.NeutralColor);
                m_MoreImage.gameObject.SetActive(true);
                m_LessImage.gameObject.SetActive(true);
                break;

            case EModifierState.More:
                ChangeColor(Manager.ConfigModule.GoodColor);
                m_MoreImage.gameObject.SetActive(true);
                m_LessImage.gameObject.SetActive(false);
                break;

            case EModifierState.Less:
                ChangeColor(Manager.ConfigModule.BadColor);
                m_MoreImage.gameObject.SetActive(false);
                m_LessImage.gameObject.SetActive(true);
                break;

            // Colors are not touched in this branch, so they keep whatever the last visible state
            // set.
            case EModifierState.Hide:
                m_MoreImage.gameObject.SetActive(false);
                m_LessImage.gameObject.SetActive(false);
                m_Text.text = string.Empty;
                
                break;

            default:
                Debug.LogError("UnknownWrapper Modifier State" + aState);
                break;
        }
    }

    /// <summary>
    /// Applies one color to the text and both images together, so they always match after any
    /// visible state.
    /// </summary>
    private void ChangeColor(Color aColor)
    {
        m_MoreImage.color = aColor;
        m_LessImage.color = aColor;
        m_Text.color = aColor;
    }
}
