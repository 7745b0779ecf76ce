using System.Linq;

using allalor.common.patterns;
using allalor.localization.driver;
using allalor.localization.driver.messaging;

using UnityEngine;
using UnityEngine.UI;

using allalor.common.log;

/// <summary>
/// Base class description of how a component should be behaving when dealing with localization.
/// Sets text on the associated Text field.
/// </summary>
public abstract class UnityGuiLocalizationComponent : MonoBehaviour {
    /// <summary>
    /// Instance of the localization driver.
    /// </summary>
    protected readonly LocalizationDriver Driver = Singleton<LocalizationDriver>.Instance;

    #region Instance members
    /// <summary>
    /// 'Text' instance to set the text on.
    /// </summary>
    [Tooltip("'Text' instance to set the text on.")]
    public Text TextField;

    /// <summary>
    /// If the text field should be empty until the section is loaded.
    /// Will display the default text shown in the editor otherwise.
    /// </summary>
    [Tooltip("If the text field should be empty until the section is loaded. Will display the default text shown in the editor otherwise.")]
    public bool EmptyUntilSectionLoaded = true;

    /// <summary>
    /// Text checked in the localization file as a key.
    /// </summary>
    protected abstract string Text { get; }

    /// <summary>
    /// Name of the section the text should be displayed from.
    /// </summary>
    protected abstract string SectionName { get; }
    #endregion // Instance members

    #region Unity event handlers
    private void Awake ()
    {
        AwakeImpl();
    }

    private void OnDestroy ()
    {
        Driver.OnSectionLoaded -= Driver_OnSectionLoaded;
    }
    #endregion // Unity event handlers

    #region Callbacks
    /// <summary>
    /// Called by Unity once and only once when the component is created.
    /// </summary>
    protected virtual void AwakeImpl() {
        if ( TextField == null ) {
            // Nothing is subscribed when no text field is set, so this component never updates.
            Log.Error ( "Textfield not set on component for section '{0}' with text/key '{1}'", SectionName,
                        Text);
            return;
        }

        // This section is loaded ? don't wait data event
        if (Driver.LoadedSectionNames.Contains(SectionName))
        {
            // The section may have loaded before this component existed, so the text is set now
            // instead of waiting for the event.
            SetText();
        }
        else if (EmptyUntilSectionLoaded)
        {
            TextField.text = string.Empty;
        }

        // Subscribed even when already set, so a later reload of the section updates the text
        // again.
        Driver.OnSectionLoaded += Driver_OnSectionLoaded;
    }

    /// <summary>
    /// Event handler for when a section is loaded in the driver.
    /// </summary>
    protected virtual void Driver_OnSectionLoaded(LocalizationSection loadedSection) {
        // Compared exactly; StringSection lowers section names, so SectionName must be given in
        // lower case to match.
        if (loadedSection.sectionName == SectionName) {
            SetText();
        }
    }
    #endregion // Callbacks

    #region Methods
    /// <summary>
    /// Set the text from the represented localization value.
    /// </summary>
    protected virtual void SetText() {
        TextField.text = Text;
    }
    #endregion // Methods
}
