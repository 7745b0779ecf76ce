/// <summary>
/// Changes the energy of the player's shuttle built from the configured template by Quantity
/// (negative to drain it), then finishes. Without such a shuttle it only logs and finishes.
/// </summary>
public class TutorialChangeEnergyStep : TutorialStep<DTutorialChangeEnergyStep>
{
    #region CONSTRUCTORS
    public TutorialChangeEnergyStep(DTutorialChangeEnergyStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        Shuttle shuttle = Manager.Inventory.TryGetItem(Data.ShuttleTemplate.Id) as Shuttle;
        if (shuttle != null)
        {
            // Shuttle.ChangeEnergy clamps to 0..MaxEnergy and reports SHUTTLE_ENERGY_CHANGE.
            shuttle.ChangeEnergy(Data.Quantity);
        }
        else
        {
            Debug.LogError("TutorialChangeEnergyStep::No shuttle '" + Data.ShuttleTemplate.Id + "' in the inventory");
        }

        NotifyCurrentStepFinished();
    }
    #endregion
}
