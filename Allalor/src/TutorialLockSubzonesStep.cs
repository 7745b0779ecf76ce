/*
 * Locks space map subzones by broadcasting one SPACEMAP_LOCK_SUBZONE command per subzone and
 * finishes in the same call. Data.ByZone selects the source: the subzone list of each zone in
 * Data.ZoneIds, or Data.SubzoneIds directly.
 */
using System.Collections.Generic;

/// <summary>
/// This step locks subzones
/// </summary>
public class TutorialLockSubzonesStep : TutorialStep<DTutorialLockSubzonesStep>
{
    #region CONSTRUCTORS

    public TutorialLockSubzonesStep(DTutorialLockSubzonesStep aTemplate) : base(aTemplate)
    {
    }

    #endregion
    
    #region METHODS

    public override void Execute()
    {
        base.Execute();

        // Mechanism that locks subzones
        if (Data.ByZone)
        {
            LockByZones();
        }
        else
        {
            LockBySubzones();
        }

        NotifyCurrentStepFinished();
    }

    
    private void LockByZones()
    {
        // For each locked zone
        for (int i = 0; i < Data.ZoneIds.Count; i++)
        {
            TZone zone = TemplateConfig.GetZone(Data.ZoneIds[i].Id);
            LockSubzones(zone.SubZoneList);
        }
    }

    private void LockBySubzones()
    {
        LockSubzones(Data.SubzoneIds);
    }

    /// <summary>
    /// Each template id is resolved through TemplateConfig.GetSubZone, and the command carries the
    /// resolved subzone's Id; an empty list broadcasts nothing.
    /// </summary>
    private void LockSubzones(List<TemplateId> aSubzoneTemplateIds)
    {
        // For each locked subzone
        for (int i = 0; i < aSubzoneTemplateIds.Count; i++)
        {
            TSubZone subZone = TemplateConfig.GetSubZone(aSubzoneTemplateIds[i].Id);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LOCK_SUBZONE, subZone.Id);
        }
    }

    #endregion
}
