/*
 * A Unity property attribute that holds no data and only tags a field.
 */
using UnityEngine;

namespace Allalor.Igloo.AssetBundleUtil
{
    public class VariantNameAttribute : PropertyAttribute
    {
        public VariantNameAttribute() { }
    }
}
