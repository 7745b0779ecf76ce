/*
 * A tutorial element for a toggle. A tutorial click only sets it on and never switches it off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Elements of type toggle
/// </summary>
public class TutorialElementToggle : TutorialElement
{
    [SerializeField]
    AllalorToggle m_Toggle;
    public AllalorToggle Toggle { get { return m_Toggle; } set { m_Toggle = value; } }

    public override void Click()
    {
        m_Toggle.isOn = true;
    }
}
