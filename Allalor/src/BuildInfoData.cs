/*
 * Holds build metadata read from JSON; with opt-in serialization, only the fields marked
 * JsonProperty map to the snake_case keys.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;
using System.ComponentModel;

[JsonObject("BuildInfoData", MemberSerialization = MemberSerialization.OptIn)]
public class BuildInfoData
{
    #region Fields

    [JsonProperty("build_number")]
    [DefaultValue(0)]
    public int m_BuildNumber;

    /// <summary>
    /// DefaultValue does not assign the field itself, so a new instance still starts with null
    /// strings and zero numbers.
    /// </summary>
    [JsonProperty("next_milestone")]
    [DefaultValue("INTERNAL")]
	public string m_NextMilestone;

    [JsonProperty("svn_revision")]
    [DefaultValue(0)]
    public int m_SvnRevision;

    [JsonProperty("timestamp")]
    public DateTime m_Timestamp;

    [JsonProperty("version")]
    [DefaultValue("INTERNAL")]
    public string m_Version;
	#endregion
}
