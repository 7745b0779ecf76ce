/*
 * Holds visibility flags for the quick-access menu buttons. OptIn serializes only the JsonProperty
 * fields, and each flag defaults to true, so a key missing from the JSON leaves its button
 * visible.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class QuickAccessMenuConfig
{
	[JsonProperty("btnSpaceMapVisible")]
	public bool BtnSpaceMapVisible = true;

	[JsonProperty("btnGridVisible")]
	public bool BtnGridVisible = true;

	[JsonProperty("btnCommandCenterVisible")]
	public bool BtnCommandCenterVisible = true;

	[JsonProperty("btnFactoryVisible")]
	public bool BtnFactoryVisible = true;

	[JsonProperty("btnAgencyVisible")]
	public bool BtnAgencyVisible = true;

	[JsonProperty("btnHangarVisible")]
	public bool BtnHangarVisible = true;

	[JsonProperty("btnBlackMarketVisible")]
	public bool BtnBlackMarketVisible = true;
}
