// Stand-in for UnityEngine.AssetBundleManifest and UnityEngine.Hash128: the manifest that an asset
// bundle build writes, listing each bundle with the hash of its content. In a bundle (see AssetBundle.cs)
// it is the asset "AssetBundleManifest" of type AssetBundleManifest, its json an object of bundle name to
// hash: { "bundle.asset": "0a1b..." }.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    public sealed class AssetBundleManifest : Object
    {
        private Dictionary<string, string> _hashes = new Dictionary<string, string>();

        internal static AssetBundleManifest FromJson(string json)
        {
            return new AssetBundleManifest { _hashes = JsonConvert.DeserializeObject<Dictionary<string, string>>(json) };
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            string hash;
            return _hashes.TryGetValue(assetBundleName, out hash) ? Hash128.Parse(hash) : new Hash128();
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly ulong _high, _low;

        public Hash128(ulong u64_0, ulong u64_1) { _high = u64_0; _low = u64_1; }

        /// <summary>Reads up to 32 hex digits, as ToString writes them.</summary>
        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? "").Trim().PadLeft(32, '0');
            if (hex.Length > 32) hex = hex.Substring(hex.Length - 32);
            ulong high, low;
            if (!ulong.TryParse(hex.Substring(0, 16), NumberStyles.HexNumber, null, out high)
                || !ulong.TryParse(hex.Substring(16), NumberStyles.HexNumber, null, out low)) return new Hash128();
            return new Hash128(high, low);
        }

        public override string ToString() { return _high.ToString("x16") + _low.ToString("x16"); }
        public bool Equals(Hash128 other) { return _high == other._high && _low == other._low; }
        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return _high.GetHashCode() ^ _low.GetHashCode(); }
    }
}
