using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One video and its files: the HD file for screens whose short side reaches HDMinScreenSize,
/// else FileName.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DVideo
{
    [JsonProperty("Id")]
    public string Id;

    [JsonProperty("FileName")]
    public string FileName;

    [JsonProperty("FileNameHD")]
    public string FileNameHD;

    [JsonProperty("HDMinScreenSize")]
    public int HDMinScreenSize;

    /// <summary>
    /// The file for this screen; empty when the video has none for it.
    /// </summary>
    public string GetFileName()
    {
        if (!string.IsNullOrEmpty(FileNameHD) && Mathf.Min(Screen.width, Screen.height) >= HDMinScreenSize)
        {
            return FileNameHD;
        }
        return FileName;
    }
}
