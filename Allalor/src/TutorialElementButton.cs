/*
 * A tutorial element wrapping a UI Button. A tutorial click fires the button's onClick listeners
 * directly, without any pointer input.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Elements of type UWUI button
/// </summary>
public class TutorialElementButton : TutorialElement {

    [SerializeField]
    Button m_Button;
    public Button Button { get { return m_Button; } set { m_Button = value; } }

    void Start()
    {
        // Falls back to a Button on the same object when none is assigned in the inspector.
        if (m_Button == null)
        {
            m_Button = GetComponent<Button>();
        }
    }

    public override void Click()
    {
        m_Button.onClick.Invoke();
    }
}
