using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TutorialElement is a Unity Behaviour which references some ui element which can be used in tutorials.
/// TutorialManager keeps all tutorial elements in a dictionary.
/// </summary>
public class TutorialElement : MonoBehaviour, ICDCommandListener
{
    [SerializeField, HideInInspector]
    string m_Id; // Note: HideInInspector both hides Id (as they should) and also serializes it so it is kept between Awake/OnDisable etc

    // Setter/getter because editor cannot use STH.Id = STH.NewId
    public string Id { get { return m_Id; } set { UpdateId(value); } }

    void Awake()
    {
    }

    /// <summary>
    /// Subscribes to commands and adds the element to the manager's id lookup; OnDisable undoes
    /// both.
    /// </summary>
    void OnEnable()
    {
        RegisterListener();
        Register();
    }

    void RegisterListener()
    {
        Manager.CDCore.Register(this);
    }

    void UnregisterListener()
    {
        // CDCore may already be gone when objects are disabled during shutdown.
        if (Manager.CDCore != null)
            Manager.CDCore.Unregister(this);
    }

    /// <summary>
    /// Removes the entry under the old id before storing the new one, so the manager keeps no stale
    /// id.
    /// </summary>
    void UpdateId(string aNewId)
    {
        Unregister();
        m_Id = aNewId;
        Register();
    }

    void Register()
    {
        // Elements without an id stay out of the lookup.
        if (!string.IsNullOrEmpty(m_Id))
            Manager.Tutorial.RegisterUiElement(m_Id, this);
    }

    void OnDisable()
    {
        UnregisterListener();
        Unregister();
    }

    void Unregister()
    {
        if (!string.IsNullOrEmpty(m_Id))
            Manager.Tutorial.UnregisterUiElement(m_Id);
    }

    /// <summary>
    /// Forces external reregister of tutorial registering. Sometimes object is disabled so OnEnable is not called and registering is not done
    /// Then re-enabling object still leaves it unregistered
    /// </summary>
    public void ExternalRegister()
    {
        Register();
    }

    public void OnCommand(CDDispatch aDispatch)
    {
        switch (aDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_CLICK_ELEMENT:

                string id = (string)aDispatch.m_Params[0];

                // Every element receives this command; only the one whose id matches clicks.
                if (id == this.m_Id)
                {
                    Click();
                }

                break;
        }
    }

    /// <summary>
    /// Base elements only log; subclasses override this for auto play and scripted clicks.
    /// </summary>
    public virtual void Click()
    {
        Debug.LogWarning("NYI : Tutorial: Unsupported element type for click! " + this.Id);
    }
}
