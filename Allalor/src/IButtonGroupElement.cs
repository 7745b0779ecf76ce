using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A member of a ButtonGroup: it reports its clicks with its Button, and is told after each click
/// whether it is the selected one.
/// </summary>
public interface IButtonGroupElement
{
    Button Button { get; }

    UnityEvent<Button> OnClicked { get; }

    void OnGroupButtonClicked(bool aIsSelected);
}
