/*
 * Stores an animation clip as four parallel lists, where index i of the relative paths, type
 * names, property names and curves together describe one curve binding. GetClip turns these lists
 * into a legacy UnityEngine.AnimationClip named "Default"; the static GetClip does the same from
 * arrays. Both bind each curve with SetCurve, using the type that BraraRoGetType resolves from its
 * stored name, and both finish with EnsureQuaternionContinuity. Clear empties all four lists
 * together so they stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BraraRo.IV.Common
{
    public class AnimationClipData
    {
        public List<string> RelativePaths
        {
            get { return relativePaths; }
            set { relativePaths = value; }
        }

        public List<string> Types
        {
            get {return types;}
            set { types = value;}
        }

        public List<string> PropertyNames
        {
            get { return propertyNames; }
            set { propertyNames = value; }
        }

        public List<AnimationCurveData> Curves
        {
            get {return curves;}
            set {curves = value;}
        }

        public UnityEngine.AnimationClip GetClip()
        {
            UnityEngine.AnimationClip clip = new UnityEngine.AnimationClip()
            {
                name = "Default",
                legacy = true
            };
            // Walks from the last curve to the first. Each of the other three lists must hold at
            // least curves.Count entries, or the list indexer throws.
            for (int i = this.curves.Count - 1; i >= 0; i--)
            {
                clip.SetCurve(this.relativePaths[i],
                    BraraRoGetType(this.types[i]), this.propertyNames[i], this.curves[i]);
            }
            // Runs only after every curve is set, so any rotation curves added above are included
            // when Unity makes the quaternion keys continuous.
            clip.EnsureQuaternionContinuity();
            return clip;
        }

        /// <summary>
        /// Builds the clip the same way from caller arrays. The loop length comes from curves, so
        /// each other array needs at least that many entries.
        /// </summary>
        public static UnityEngine.AnimationClip GetClip(string[] relativePaths, string[] typeFullNames, string[] propertyNames, AnimationCurveData[] curves)
        {
            UnityEngine.AnimationClip clip = new UnityEngine.AnimationClip()
            {
                name = "Default",
                legacy = true
            };
            for (int i = curves.Length - 1; i >= 0; i--)
            {
                clip.SetCurve(relativePaths[i],
                    BraraRoGetType(typeFullNames[i]), propertyNames[i], curves[i]);
            }
            clip.EnsureQuaternionContinuity();
            return clip;
        }

        public void Clear()
        {
            this.relativePaths.Clear();
            this.types.Clear();
            this.propertyNames.Clear();
            this.curves.Clear();
        }

        protected List<string> relativePaths = new List<string>();

        /// <summary>
        /// 完整全称
        /// </summary>
        protected List<string> types = new List<string>();

        protected List<string> propertyNames = new List<string>();

        protected List<AnimationCurveData> curves = new List<AnimationCurveData>();

        /// <summary>
        /// The switch maps short and qualified names to the same type; for example, "Transform" and
        /// "UnityEngine.Transform" both give typeof(UnityEngine.Transform). SkinnedMeshRenderer
        /// matches only its qualified name, and any other name goes on to the lookups below.
        /// </summary>
        public static Type BraraRoGetType(string typeName)
        {
            switch (typeName)
            {
                case "UnityEngine.Transform":
                case "Transform":
                    return typeof(UnityEngine.Transform);
                case "UnityEngine.Material":
                case "Material":
                    return typeof(UnityEngine.Material);
                case "UnityEngine.Mesh":
                case "Mesh":
                    return typeof(UnityEngine.Mesh);
                case "UnityEngine.Texture":
                case "Texture":
                    return typeof(UnityEngine.Texture);
                case "UnityEngine.Texture2D":
                case "Texture2D":
                    return typeof(UnityEngine.Texture2D);
                case "UnityEngine.SkinnedMeshRenderer":
                    return typeof(UnityEngine.SkinnedMeshRenderer);
                default:
                    break;
            }


            Type curType = null;

            // Appends the assembly name first, so "UnityEngine.Light" is looked up as
            // "UnityEngine.Light,UnityEngine".
            curType = Type.GetType(typeName + ",UnityEngine");
            if (curType != null)
                return curType;

            // Without an assembly name, Type.GetType searches only the calling assembly and the
            // core library.
            curType = Type.GetType(typeName);

            if (curType != null)
                return curType;

            if (typeName.Contains("."))
            {
                // Takes the text before the first dot as the assembly name. For "Foo.Bar.Baz" it
                // loads assembly "Foo" and asks that assembly for "Foo.Bar.Baz".
                string m_AssemblyName = typeName.Substring(0, typeName.IndexOf('.'));
                Assembly m_Assembly = null;
                // A failed load is caught, and the search ends with null instead of throwing.
                try { m_Assembly = Assembly.Load(new AssemblyName(m_AssemblyName)); }
                catch (Exception) { m_Assembly = null; }
                if (m_Assembly == null)
                    return null;
                curType = m_Assembly.GetType(typeName);
                if (curType != null)
                    return curType;
            }

            return null;
        }
    }
}
