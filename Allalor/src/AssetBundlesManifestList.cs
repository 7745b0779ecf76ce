/// <summary>
/// Serializable record pairing a file name with an asset bundle name, both set together by its
/// constructor.
/// </summary>
[System.Serializable]
public class AssetBundlesManifestList
{

    public string m_Filename;
    public string m_AssetBundleName;

    public AssetBundlesManifestList(string a_Filename, string a_AssetBundleName)
    {
        m_Filename = a_Filename;
        m_AssetBundleName = a_AssetBundleName;
    }

}
