/*
 * UI panel that shows hit points as spaced-thousands text and a slider fill, and passes a State
 * value to an optional animator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShuttleHpPanel : MonoBehaviour
{
    public enum State
    {
        NoText = 0,
        Before = 1,
        After = 2
    }

    #region integrity

    #region unity editor fields

    [SerializeField]
    private TextMeshProUGUI m_HpText;
    [SerializeField]
    private Slider m_Slider;

    [SerializeField]
    private Animator m_Animator;

    #endregion

    #region editor write

    #endregion

    #endregion

    #region Properties

    #endregion

    public void SetHp(int aCurrentHp, int aMaxHp, State aState = State.NoText)
    {
        m_HpText.text = FormatUtil.SpacedThousandsInteger(aCurrentHp) + "/" + FormatUtil.SpacedThousandsInteger(aMaxHp);
        // Fill is the current-to-max ratio, e.g. 250 of 1000 gives 0.25; a zero maximum gives an
        // empty bar instead of dividing by zero.
        m_Slider.value = aMaxHp == 0 ? 0 : (float) aCurrentHp/(float) aMaxHp;

        if (m_Animator != null) m_Animator.SetInteger("State", (int) aState);
    }

    public void SetHpRange(int aMinHp, int aMaxHp)
    {
        m_HpText.text = aMinHp + "-" + aMaxHp;
        // A range has no single ratio, so the bar is simply shown full.
        m_Slider.value = 1;
    }
}
