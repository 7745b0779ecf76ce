using System;
using Newtonsoft.Json;

/// <summary>
/// A shuttle built in the hangar. Once finished it stays, claimable, until the player claims it:
/// Execute adds the shuttle (crafted) and reports SHUTTLE_CLAIMED [Shuttle, action]; the claim
/// then removes the action.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ShipBuildAction : BaseProductionAction
{
	public ShipBuildAction()
	{
	}

	public ShipBuildAction(TProduction aProduction) : base(aProduction)
	{
	}

	public override bool RemoveOnComplete
	{
		get { return false; }
	}

	/// <summary>
	/// Gives aQuantity shuttles of the recipe, each with its energy regeneration running. Only a
	/// finished build can be claimed.
	/// </summary>
	public void Execute(int aQuantity)
	{
		if (!IsFinished)
		{
			Debug.LogWarning("ShipBuildAction :: claiming a build that is not finished");
			return;
		}

		for (int i = 0; i < aQuantity; i++)
		{
			Shuttle shuttle = GiveProduct(1, "Hangar Screen") as Shuttle;
			if (shuttle != null)
			{
				shuttle.CreateRegenEnergyAction();
				Manager.CDCore.BroadcastReport(CDDispatchId.SHUTTLE_CLAIMED, shuttle, this);
			}
		}

		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}
}
