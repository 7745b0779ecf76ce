// Stand-in for Unity's asset bundles (the Unity engine is not rebuilt here): AssetBundle,
// AssetBundleRequest, AssetBundleManifest and Hash128. No asset bundle exists here and none can be
// read: loading one from memory gives null, as Unity does for data that is not a bundle; a request
// for an asset completes at once with none.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            Debug.LogError("Unable to read header from the asset bundle data (" + (binary == null ? 0 : binary.Length) + " bytes).");
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object { return null; }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects) { DestroyNow(); }
    }

    /// <summary>The manifest asset of a bundle build; as no bundle can be read, none is ever loaded.</summary>
    public class AssetBundleManifest : Object
    {
        AssetBundleManifest() { }

        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        [SerializeField] uint m_u32_0;
        [SerializeField] uint m_u32_1;
        [SerializeField] uint m_u32_2;
        [SerializeField] uint m_u32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            m_u32_0 = u32_0;
            m_u32_1 = u32_1;
            m_u32_2 = u32_2;
            m_u32_3 = u32_3;
        }

        public bool isValid { get { return (m_u32_0 | m_u32_1 | m_u32_2 | m_u32_3) != 0; } }

        /// <summary>Reads the 32 hex digits ToString writes (shorter text is zero-padded).</summary>
        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? string.Empty).PadRight(32, '0');
            uint[] parts = new uint[4];
            for (int i = 0; i < 4; i++)
            {
                uint.TryParse(hex.Substring(i * 8, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out parts[i]);
            }
            return new Hash128(parts[0], parts[1], parts[2], parts[3]);
        }

        public override string ToString()
        {
            return m_u32_0.ToString("x8") + m_u32_1.ToString("x8") + m_u32_2.ToString("x8") + m_u32_3.ToString("x8");
        }

        public bool Equals(Hash128 other) { return m_u32_0 == other.m_u32_0 && m_u32_1 == other.m_u32_1 && m_u32_2 == other.m_u32_2 && m_u32_3 == other.m_u32_3; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
