using UnityEngine;

/// <summary>
/// Shows one shuttle in detail (EScreen.ShuttleInspector, opened with the shuttle). Each
/// InspectorPanel below it is updated with this screen once the shuttle is known.
/// </summary>
public class ShuttleInspectorScreen : BaseScreen
{
    public Shuttle Shuttle { get; private set; }

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);
        Shuttle = aInfo as Shuttle;

        InspectorPanel[] panels = GetComponentsInChildren<InspectorPanel>(true);
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].UpdatePanel(this);
        }
    }

    public void OnBackButtonClicked()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.HangarScreen);
    }
}
