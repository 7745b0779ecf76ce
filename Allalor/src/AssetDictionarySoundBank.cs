/// <summary>
/// Serializable pair tying a string key to an AudioController sound bank, set in the Inspector.
/// </summary>
[System.Serializable]
public class AssetDictionarySoundBank
{
    #region Fields

    public string m_Key;
    public AudioController m_SoundBank;
    #endregion

}
