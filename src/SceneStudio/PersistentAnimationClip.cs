/*
 * Reads a single animation clip from a JSON file into the app's AnimationClipData. Load decodes
 * the file's bytes as UTF-8, parses only the version field first, then parses the whole text into
 * the version-1 classes below. It converts them level by level: clip to curves, curve to keys, key
 * to keyframe. These nested classes are the JsonUtility layout, so their field names are the JSON
 * keys.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace SceneStudio
{
    public class PersistentAnimationClip
    {
        /// <summary>
        /// JsonUtility fills only declared fields, so parsing the full text into this class reads
        /// just the version.
        /// </summary>
        [Serializable]
        private class VersionData
        {
            public string version = string.Empty;
        }

        [Serializable]
        private class AnimationClipData_1
        {
            public string version = string.Empty;
            public List<AnimationClipCurveData_1> animationClipCurveDatas = new List<AnimationClipCurveData_1>();

            /// <summary>
            /// Curves are cleared before filling so the result holds exactly the file's curves, in
            /// file order.
            /// </summary>
            public AnimationClipData GetAnimationClipData()
            {
                AnimationClipData data = new AnimationClipData();
                data.curves.Clear();
                foreach (AnimationClipCurveData_1 curveData in animationClipCurveDatas)
                {
                    data.curves.Add(curveData.GetAnimationCurveData());
                }
                return data;
            }
        }

        [Serializable]
        private class AnimationClipCurveData_1
        {
            public AnimationCurveData_1 curve = new AnimationCurveData_1();
            public string path = string.Empty;
            public string propertyName = string.Empty;
            public string type = string.Empty;

            /// <summary>
            /// The JSON key is path, but the runtime field it feeds is relativePath.
            /// </summary>
            public AnimationClipCurveData GetAnimationCurveData()
            {
                var data = new AnimationClipCurveData
                {
                    relativePath = path,
                    propertyName = propertyName,
                    type = type,
                    curve = curve.GetAnimationCurveData()
                };
                return data;
            }
        }

        /// <summary>
        /// Wrap modes are Unity enums, which JsonUtility stores as integers.
        /// </summary>
        [Serializable]
        private class AnimationCurveData_1
        {
            public WrapMode postWrapMode;
            public WrapMode preWrapMode;
            public List<KeyframeData_1> keys = new List<KeyframeData_1>();

            public AnimationCurveData GetAnimationCurveData()
            {
                AnimationCurveData data = new AnimationCurveData();
                data.postWrapMode = postWrapMode;
                data.preWrapMode = preWrapMode;
                data.keys.Clear();
                foreach (KeyframeData_1 keyframe in keys)
                {
                    data.keys.Add(keyframe.GetKeyframeData());
                }
                return data;
            }
        }

        [Serializable]
        private sealed class KeyframeData_1
        {
            public float inTangent;
            public float outTangent;
            public float time;
            public float value;

            /// <summary>
            /// Each key carries only time, value and the two tangents.
            /// </summary>
            public KeyframeData GetKeyframeData()
            {
                KeyframeData data = new KeyframeData();
                data.inTangent = inTangent;
                data.outTangent = outTangent;
                data.time = time;
                data.value = value;
                return data;
            }
        }

        public static void Save(string filePath, AnimationClipData clip)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            Save_1(filePath, clip);
        }

        /// <summary>
        /// Returns null for a null or empty path. Version "1" and every other value, including an
        /// empty or absent one, go to Load_1, so any file is read with the version-1 layout.
        /// </summary>
        public static AnimationClipData Load(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            // The whole file is read into memory through ReadByte before decoding.
            string serialized = System.Text.Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));

            VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);

            switch (versionData.version)
            {
                case "1":
                    {
                        return Load_1(serialized);
                    }
                default:
                    {
                        return Load_1(serialized);
                    }
            }
        }

        private static AnimationClipData Load_1(string serialized)
        {
            AnimationClipData_1 data = JsonUtility.FromJson<AnimationClipData_1>(serialized);
            return data.GetAnimationClipData();
        }

        private static void Save_1(string filePath, AnimationClipData data)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
        }
    }
}
