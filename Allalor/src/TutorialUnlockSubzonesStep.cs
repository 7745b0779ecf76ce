/*
 * A step that unlocks map subzones as it executes and finishes in the same call. With ByZone set,
 * every subzone listed by each zone template in ZoneIds is unlocked; otherwise the SubzoneIds list
 * is used as given.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialUnlockSubzonesStep : TutorialStep<DTutorialUnlockSubzonesStep>
{
    public TutorialUnlockSubzonesStep(DTutorialUnlockSubzonesStep aTemplate) : base(aTemplate)
    {

    }

    public override void Execute()
    {
        base.Execute();

        if (Data.ByZone)
        {
            UnlockByZones();
        }
        else
        {
            UnlockBySubzones();
        }

        NotifyCurrentStepFinished();
    }

    private void UnlockByZones()
    {
        for (int i = 0; i < Data.ZoneIds.Count; i++)
        {
            TZone zone = TemplateConfig.GetZone(Data.ZoneIds[i].Id);

            UnlockSubzones(zone.SubZoneList);
        }
    }

    private void UnlockBySubzones()
    {
        UnlockSubzones(Data.SubzoneIds);
    }

    private void UnlockSubzones(List<TemplateId> aSubzoneTemplateIds)
    {
        for (int i = 0; i < aSubzoneTemplateIds.Count; i++)
        {
            // Each id is resolved through its template, and the template's own Id is sent with
            // SPACEMAP_UNLOCK_SUBZONE.
            TSubZone subzone = TemplateConfig.GetSubZone(aSubzoneTemplateIds[i].Id);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_SUBZONE, subzone.Id);
        }
    }
}
