/*
 * Shows the remaining time of the action passed to Setup, refreshing it every frame, and on click
 * broadcasts a command to open the starter-kit popup with that action.
 */
using UnityEngine;

public class ButtonStarterKit : MonoBehaviour
{
  //Serialized Field
  [SerializeField]
  private TMPro.TextMeshProUGUI     m_TxtTimer;

  //Data
  protected StarterKitAction    m_StarterKitAction;
  
  //Function
  public void Setup(StarterKitAction aAction)
  {
    m_StarterKitAction = aAction;
  }

  public void Update()
  {
    if (m_StarterKitAction != null)
    {
      m_TxtTimer.text   = m_StarterKitAction.GetTimeRemainingInText();
    }
  }

  //Events
  public void Btn_OnClick()
  {
    Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupStarterKit, m_StarterKitAction);
  }
}
