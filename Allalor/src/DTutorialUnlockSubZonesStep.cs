/*
 * Runtime view of a subzone unlock step. ByZone, SubzoneIds and ZoneIds are read from the
 * TTutorialUnlockSubzonesStep template on each access.
 */
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialUnlockSubzonesStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialUnlockSubzonesStep()
    {
    }

    /// Default constructor
    public DTutorialUnlockSubzonesStep(TTutorialUnlockSubzonesStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Fields


    public bool ByZone
    {
        get { return ((TTutorialUnlockSubzonesStep)Template).ByZone; }
    }

    /// <summary>
    /// Both id lists are the template's own list instances, so changes made through them persist in
    /// the template.
    /// </summary>
    public List<TemplateId> SubzoneIds
    {
        get { return ((TTutorialUnlockSubzonesStep)Template).SubzoneIds; }
    }

    public List<TemplateId> ZoneIds
    {
        get { return ((TTutorialUnlockSubzonesStep)Template).ZoneIds; }
    }

    #endregion
}
