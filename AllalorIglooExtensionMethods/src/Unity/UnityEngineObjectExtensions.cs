/*
 * Builds multi-line, tab-indented text dumps of Unity objects for debugging, and picks the right
 * destroy call for the editor or a build. Each public FullDescription wraps the matching private
 * PartialDescription in braces at one deeper indent; the overload is chosen by static type. A
 * GameObject description embeds its transform, whose description embeds every child GameObject, so
 * one call on a root dumps the whole subtree. Destroyed objects compare equal to null through
 * Unity's operator and are printed as null.
 */
using System;
using System.Linq;
using Allalor.Igloo.ExtensionMethods.Dotnet;

namespace Allalor.Igloo.ExtensionMethods.Unity
{
    using UnityEngine;

    public static class UnityEngineObjectExtensions
    {
        public static string FullDescription(this UnityEngine.Object aObj, int aIndentLevel = 0)
        {
            if (aObj == null) return $"{{({typeof(UnityEngine.Object)}) null}}";
            
            // The body is indented one level deeper than the braces; at level 0 the fields get one
            // tab and the closing brace none.
            return $"{{\n" +
                   $"{aObj.PartialDescription(aIndentLevel + 1)}\n" +
                   $"{Indentation(aIndentLevel)}}}";
        }

        private static string PartialDescription(this UnityEngine.Object aObj, int aIndentLevel = 0)
        {
            if (aObj == null) return $"({typeof(UnityEngine.Object)}) null";

            return $"{Indentation(aIndentLevel)}name: \"{aObj.name}\",\n" +
                   $"{Indentation(aIndentLevel)}type: {aObj.GetType()},\n" +
                   $"{Indentation(aIndentLevel)}instanceID: {aObj.GetInstanceID()} (0x{aObj.GetInstanceID():X8}),\n" +
                   $"{Indentation(aIndentLevel)}hideFlags: {aObj.hideFlags}";
        }
        
        public static string FullDescription(this UnityEngine.GameObject aGmObj, int aIndentLevel = 0)
        {
            if (aGmObj == null) return $"{{({typeof(GameObject)}) null}}";
            
            return $"{{\n" +
                   $"{aGmObj.PartialDescription(aIndentLevel + 1)}\n" +
                   $"{Indentation(aIndentLevel)}}}";
        }
        
        private static string PartialDescription(this UnityEngine.GameObject aGmObj, int aIndentLevel = 0)
        {
            if (aGmObj == null) return $"({typeof(GameObject)}) null";

            Component[] components = aGmObj.GetComponents(typeof(Component));
            string[] componentsDescriptions;
            if (components != null)
            {
                componentsDescriptions = new string[components.Length];
                for (int i = 0; i < components.Length; i++)
                {
                    // The returned components include the Transform, which is printed again here
                    // with only the base Object fields, because the static type is Component.
                    componentsDescriptions[i] = components[i].FullDescription(aIndentLevel + 1);
                }
            }
            else
            {
                // An empty description array makes the Components section an indented blank line
                // between the brackets.
                componentsDescriptions = new string[0];
            }

            // The cast selects the UnityEngine.Object overload for the shared fields; without it
            // the call would resolve to this method and recurse forever.
            return $"{((UnityEngine.Object)aGmObj).PartialDescription(aIndentLevel)},\n" +
                   $"{Indentation(aIndentLevel)}activeInHierarchy: {aGmObj.activeInHierarchy},\n" +
                   $"{Indentation(aIndentLevel)}activeSelf: {aGmObj.activeSelf},\n" +
                   $"{Indentation(aIndentLevel)}isStatic:{aGmObj.isStatic},\n" +
                   $"{Indentation(aIndentLevel)}layer: {aGmObj.layer},\n" +
                   $"{Indentation(aIndentLevel)}tag: \"{aGmObj.tag}\",\n" +
                   $"{Indentation(aIndentLevel)}transform: {aGmObj.transform.FullDescription(aIndentLevel)}\n" +
                   $"{Indentation(aIndentLevel)}Components: [\n" +
                   $"{Indentation(aIndentLevel)}{Indentation(1) + string.Join(",\n" + Indentation(aIndentLevel + 1), componentsDescriptions)}\n" +
                   $"{Indentation(aIndentLevel)}]";
        }
        
        


        public static string FullDescription(this UnityEngine.Component aCmp, int aIndentLevel = 0)
        {
            if (aCmp == null) return $"{{({typeof(Component)}) null}}";
            
            return $"{{\n" +
                   $"{aCmp.PartialDescription(aIndentLevel + 1)}\n" +
                   $"{Indentation(aIndentLevel)}}}";
        }

        private static string PartialDescription(this UnityEngine.Component aCmp, int aIndentLevel = 0)
        {
            if (aCmp == null) return $"({typeof(Component)}) null";

            // Components add nothing beyond the UnityEngine.Object fields.
            return PartialDescription((UnityEngine.Object)aCmp, aIndentLevel);
        }
        
        
        
        
        
        public static string FullDescription(this UnityEngine.Transform aTrn, int aIndentLevel = 0)
        {
            if (aTrn == null) return $"{{({typeof(Transform)}) null}}";
            
            return $"{{\n" +
                   $"{aTrn.PartialDescription(aIndentLevel + 1)}\n" +
                   $"{Indentation(aIndentLevel)}}}";
        }
        
        private static string PartialDescription(this UnityEngine.Transform aTrn, int aIndentLevel = 0)
        {
            if (aTrn == null) return $"({typeof(Transform)}) null";

            // Children are described in GetChild order, each as a full GameObject block one level
            // deeper.
            string[] childDescriptions = new string[aTrn.childCount];
            for (int i = 0; i < childDescriptions.Length; i++)
            {
                childDescriptions[i] = aTrn.GetChild(i).gameObject.FullDescription(aIndentLevel + 1);
            }

            // The cast reaches the Component overload, which in turn prints the UnityEngine.Object
            // fields.
            return $"{((Component)aTrn).PartialDescription(aIndentLevel)},\n" +
                   $"{Indentation(aIndentLevel)}localPosition: {aTrn.localPosition}; position: {aTrn.position}\n" +
                   $"{Indentation(aIndentLevel)}localEulerAngles: {aTrn.localEulerAngles}; eulerAngles: {aTrn.eulerAngles}\n" +
                   $"{Indentation(aIndentLevel)}localScale: {aTrn.localScale}; lossyScale: {aTrn.lossyScale}\n" +
                   $"{Indentation(aIndentLevel)}Children: [\n" +
                   $"{Indentation(aIndentLevel)}{Indentation(1) + string.Join(",\n" + Indentation(aIndentLevel + 1), childDescriptions)}\n" +
                   $"{Indentation(aIndentLevel)}]";
        }




        /// <summary>
        /// One tab per level; a negative level makes the string constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string Indentation(int aLevel)
        {
            return new string('\t', aLevel);
        }

        public static void Destroy(this UnityEngine.Object aObject)
        {
            // Application.isEditor is also true in Play Mode inside the editor, so there the
            // object is removed at once; in a built player, Destroy defers removal until after the
            // current update loop.
            if (UnityEngine.Application.isEditor) UnityEngine.Object.DestroyImmediate(aObject);
            else UnityEngine.Object.Destroy(aObject);
        }
    }
}
