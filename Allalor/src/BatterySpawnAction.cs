using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Spawns batteries in the unlocked subzones of one zone, one per run while the zone holds fewer
/// than one per subzone, and collects them: a tapped battery (SPACEMAP_BATTERY_TAP) gives its
/// energy to the shuttle in its subzone (BATTERY_COLLECTED), unless there is none or it is full
/// (BATTERY_COLLECT_FAILED_NO_SHUTTLE, BATTERY_COLLECT_FAILED_FULL_ENERGY).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BatterySpawnAction : BaseTimedAction, ICDReportListener
{
	/// <summary>
	/// Seconds between two spawns.
	/// </summary>
	public const int SPAWN_PERIOD = 3600;

	[JsonProperty("zone")]
	private string m_ZoneId;

	[JsonProperty("batteries")]
	private List<Battery> m_ActiveBatteries = new List<Battery>();

	public BatterySpawnAction()
	{
	}

	public BatterySpawnAction(TTimedAction aTimedActionTemplate, string aZoneId) : base(aTimedActionTemplate)
	{
		m_ZoneId = aZoneId;
	}

	public static BatterySpawnAction CreateSpawnActionForZone(DZone aZone)
	{
		return new BatterySpawnAction(new TTimedAction(0, 0, 0, SPAWN_PERIOD, 0, true, true), aZone.Id);
	}

	public string ZoneId
	{
		get { return m_ZoneId; }
	}

	public List<Battery> ActiveBatteries
	{
		get { return m_ActiveBatteries; }
	}

	/// <summary>
	/// Spawns a battery of a random template in a random unlocked subzone of the zone. Nothing
	/// spawns without battery templates or unlocked subzones.
	/// </summary>
	public void SpawnBattery()
	{
		List<TBattery> templates = new List<TBattery>(TemplateConfig.TemplateBatteries.Values);
		List<string> subZones = GetUnlockedSubZones();
		if (templates.Count == 0 || subZones.Count == 0)
		{
			return;
		}

		SpawnBattery(templates[UnityEngine.Random.Range(0, templates.Count)], subZones[UnityEngine.Random.Range(0, subZones.Count)]);
	}

	/// <summary>
	/// Spawns a battery of aTemplate in aSubZoneId and reports BATTERY_ADD [Battery].
	/// </summary>
	public void SpawnBattery(TBattery aTemplate, string aSubZoneId)
	{
		Battery battery = new Battery(aTemplate, aSubZoneId);
		m_ActiveBatteries.Add(battery);

		DZone zone = Manager.SpaceMap.GetZone(m_ZoneId);
		if (zone != null)
		{
			zone.BatteriesSpawnedSinceReset++;
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.BATTERY_ADD, battery);
	}

	public override void OnComplete()
	{
		if (m_ActiveBatteries.Count < GetUnlockedSubZones().Count)
		{
			SpawnBattery();
		}
	}

	public override void OnAdded()
	{
		Manager.CDCore.Register((ICDReportListener)this);
	}

	public override void OnRemoved()
	{
		Manager.CDCore.Unregister((ICDReportListener)this);
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		if (aCDDispatch.m_DispatchID == CDDispatchId.SPACEMAP_BATTERY_TAP)
		{
			Battery battery = aCDDispatch.m_Params[0] as Battery;
			if (battery != null && m_ActiveBatteries.Contains(battery))
			{
				CollectBattery(battery);
			}
		}
	}

	private void CollectBattery(Battery aBattery)
	{
		DSubZone subZone = Manager.SpaceMap.GetSubZone(aBattery.BatteryData.SubZoneId);
		Shuttle shuttle = subZone != null ? subZone.Shuttle : null;

		if (shuttle == null || shuttle.Data.IsTravelling)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.BATTERY_COLLECT_FAILED_NO_SHUTTLE, aBattery);
			return;
		}

		if (shuttle.Energy >= shuttle.MaxEnergy)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.BATTERY_COLLECT_FAILED_FULL_ENERGY, aBattery);
			return;
		}

		m_ActiveBatteries.Remove(aBattery);
		Manager.CDCore.BroadcastReport(CDDispatchId.BATTERY_COLLECTED, aBattery);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	private List<string> GetUnlockedSubZones()
	{
		List<string> subZones = new List<string>();
		DZone zone = Manager.SpaceMap.GetZone(m_ZoneId);
		if (zone == null)
		{
			return subZones;
		}

		foreach (string subZoneId in zone.SubZoneList)
		{
			if (subZoneId != SpaceMapManager.ALPHA_ID && Manager.SpaceMap.HasSubZone(subZoneId) && !Manager.SpaceMap.GetSubZone(subZoneId).IsLocked)
			{
				subZones.Add(subZoneId);
			}
		}
		return subZones;
	}
}
