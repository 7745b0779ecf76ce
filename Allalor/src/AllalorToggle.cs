using System;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Toggle whose change event passes the toggle itself, so one handler (a screen's
/// BtnToggle_OnValueChange) can serve every toggle of a group.
/// </summary>
public class AllalorToggle : Toggle
{
    [Serializable]
    public class AllalorToggleEvent : UnityEvent<AllalorToggle>
    {
    }

    public AllalorToggleEvent OnToggleValueChanged = new AllalorToggleEvent();

    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(bool aIsOn)
    {
        OnToggleValueChanged.Invoke(this);
    }
}
