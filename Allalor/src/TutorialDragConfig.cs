/*
 * Settings for the tutorial drag control: a display flag, a speed, a delay, and start and end
 * points that name UI elements by id.
 */
using Allalor.Igloo.ExtensionMethods;

/// Configuration for tutorial drag controller
public class TutorialDragPointConfig : IElementIdHolder
{
    #region IElementIdHolder Members

    public string ElementId { get; set; }

    #endregion
}

/// Configuration for tutorial drag controller
public class TutorialDragConfig : ITutorialControlConfig, IDelayedDisplay
{
    #region Fields

    public bool DisplayDrag;

    public float DragSpeed;

	/// <summary>
	/// Both points start as new instances, so their ElementId can be read without a null check on
	/// the point.
	/// </summary>
	public TutorialDragPointConfig StartPoint = new TutorialDragPointConfig();

    public TutorialDragPointConfig EndPoint = new TutorialDragPointConfig();

    #endregion

    #region IDelayedDisplay Members

    public float DisplayDelay { get; set; }

    #endregion
}
