/*
 * Saves and loads all animation clips of a project as an index file plus one JSON file per clip.
 * Saving walks every clip name in AnimationManager and writes each clip registered to an object
 * into an AnimatoinClip folder beside the index, named after the first registered object's ID; the
 * index lists those relative paths. Loading reads the index and, for version "1.0", reads each
 * listed file's bytes and hands them to ThreadToParse. AndroidAnimationParse turns one such file
 * back into a clip, adds and registers it in AnimationManager and reports to ThreadToParse. The
 * nested classes are the JsonUtility layout of both file kinds.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;
using BraraRo.IV;
namespace SceneStudio
{
    public sealed class PersistentAnimationFiles
    {
        #region
        [Serializable]
        private class VersionData
        {
            public string version;
        }

        [Serializable]
        private class AnimationFilesData_1
        {
            public string version;
            public List<string> files = new List<string>();
        }

        /// <summary>
        /// One clip file: the curves plus the ID of the object the clip is registered to, which
        /// Save_1 fills from the first registered object.
        /// </summary>
        [Serializable]
        private class AnimationClipData_1
        {
            public string version;
            public string id;
            public List<AnimationClipCurveData_1> animationClipCurveDatas = new List<AnimationClipCurveData_1>();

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

            /// <summary>
            /// The reverse of GetAnimationClipData; the list is cleared first so a reused instance
            /// never keeps earlier curves.
            /// </summary>
            public void SetAnimationClipData(AnimationClipData data)
            {
                animationClipCurveDatas.Clear();
                data.curves.ForEach(x =>
                {
                    AnimationClipCurveData_1 clipcurve = new AnimationClipCurveData_1();
                    clipcurve.SetAnimationCurveData(x);
                    animationClipCurveDatas.Add(clipcurve);
                });
            }
        }

        [Serializable]
        private class AnimationClipCurveData_1
        {
            public string path;
            public string propertyName;
            public string type;
            public AnimationCurveData_1 curve = new AnimationCurveData_1();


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

            public void SetAnimationCurveData(AnimationClipCurveData data)
            {
                curve.SetAnimationCurveData(data.curve);
                path = data.relativePath;
                propertyName = data.propertyName;
                type = data.type;
            }
        }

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

            /// <summary>
            /// Keys are rebuilt from scratch and then the wrap modes are copied, mirroring
            /// GetAnimationCurveData.
            /// </summary>
            public void SetAnimationCurveData(AnimationCurveData data)
            {
                keys.Clear();
                data.keys.ForEach(x =>
                {
                    KeyframeData_1 keyframes = new KeyframeData_1();
                    keyframes.SetKeyframeData(x);
                    keys.Add(keyframes);
                });
                postWrapMode = data.postWrapMode;
                preWrapMode = data.preWrapMode;
            }
        }

        [Serializable]
        private sealed class KeyframeData_1
        {
            public float inTangent;
            public float outTangent;
            public float time;
            public float value;

            public KeyframeData GetKeyframeData()
            {
                KeyframeData data = new KeyframeData();
                data.inTangent = inTangent;
                data.outTangent = outTangent;
                data.time = time;
                data.value = value;
                return data;
            }
            public void SetKeyframeData(KeyframeData data)
            {
                inTangent = data.inTangent;
                outTangent = data.outTangent;
                time = data.time;
                value = data.value;
            }
        }
        #endregion

        public static void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            Save_1(filePath);
        }

        /// <summary>
        /// Only an index whose version is "1.0" is loaded; any other version returns without
        /// loading anything and without calling OnAnimationLoaded.
        /// </summary>
        public static void Load(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            string serialized = System.Text.Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));

            // Only the version field is parsed here; Load_1 parses the same text again as the full
            // index.
            VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);

            switch (versionData.version)
            {
                case "1.0":
                    {
                        Load_1(serialized, filePath);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        //动画资源文件加载
        private static void Load_1(string serialized, string filePath)
        {
            AnimationFilesData_1 data = JsonUtility.FromJson<AnimationFilesData_1>(serialized);
            Debug.Log("读取动画文件版本：" + data.version);
            if (data.files.Count == 0)
            {
                Singleton<StudioDataManager>.Instance.OnAnimationLoaded(); //如果没有动画文件则直接加载完成
                return;
            }
            string DirectoryPath = Singleton<StudioDataManager>.Instance.ProjectPath;
            // The expected count is set before any file is handed over, and AndroidAnimationParse
            // calls ParseFinish once per clip.
            Singleton<ThreadToParse>.Instance.Count = data.files.Count;
            data.files.ForEach(o =>
            {
                // Listed paths are relative, such as AnimatoinClip/<id>.clip, and are joined to
                // ProjectPath with no separator added, so ProjectPath must end with one and point
                // at the folder the index was saved in.
                string path = DirectoryPath + o;
                byte[] _b = Singleton<ReadByte>.Instance.GetBytes(path);
                ThreadToParse.ClipParseData clipdata = new ThreadToParse.ClipParseData(o, _b);

                Singleton<ThreadToParse>.Instance.ThreadAnimationClip(clipdata);
                _b = null;
            });
        }

        /// <summary>
        /// Parses one clip file. The clip is stored under its relative file path, such as
        /// AnimatoinClip/42.clip, not under the name it had when saved, and is registered to the ID
        /// stored in the file.
        /// </summary>
        public static void AndroidAnimationParse(ThreadToParse.ClipParseData clipdata)
        {
            string animationClipSerialized = System.Text.Encoding.UTF8.GetString(clipdata.bytes);
            AnimationClipData_1 animationClipData = JsonUtility.FromJson<AnimationClipData_1>(animationClipSerialized);
            AnimationClipData clipData = animationClipData.GetAnimationClipData();
            Singleton<AnimationManager>.Instance.AddAnimationClipData(clipdata.file, clipData);
            Singleton<AnimationManager>.Instance.RegisterAnimationClipData(clipdata.file, animationClipData.id);
            // ParseFinish runs only after the clip is added and registered, and is not reached if
            // parsing throws.
            Singleton<ThreadToParse>.Instance.ParseFinish();
            clipdata = null;
        }

        private static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            // Every clip known to AnimationManager is considered, but only registered ones are
            // written.
            string[] clipNames = Singleton<AnimationManager>.Instance.AnimationClipNames;

            // For /proj/anim.json this gives /proj/, so the clips go to /proj/AnimatoinClip/.
            string DirectoryPath = Path.GetDirectoryName(filePath) + Path.AltDirectorySeparatorChar;
            if (!Directory.Exists(DirectoryPath + "AnimatoinClip/"))
            {
                Directory.CreateDirectory(DirectoryPath + "AnimatoinClip/");
            }

            AnimationFilesData_1 filesData = new AnimationFilesData_1();

            for (var j = 0; j < clipNames.Length; j++)
            {
                AnimationClipData_1 clipData = new AnimationClipData_1();
                AnimationClipData data = Singleton<AnimationManager>.Instance.GetAnimationClipData(clipNames[j]);

                clipData.SetAnimationClipData(data);
                clipData.version = "1.0";
                string[] register = Singleton<AnimationManager>.Instance.GetRegisteredObjects(clipNames[j]);
                // A clip with no registered object is not saved and does not come back on load.
                // With several registered objects only the first ID is kept and it names the file,
                // so two clips whose first object is the same write the same path and the later
                // one remains.
                if (register != null && register.Length > 0)
                {
                    clipData.id = register[0];
                    string fileName = "AnimatoinClip/" + clipData.id + ".clip";
                    filesData.files.Add(fileName);
                    string clippath = DirectoryPath + fileName;
                    // Clip files are written before the index, so the index lists only files
                    // already written.
                    File.WriteAllBytes(clippath, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(clipData)));
                }
            }
            filesData.version = "1.0";
            // The index is written last with the relative paths, replacing any earlier index at
            // filePath.
            File.WriteAllBytes(filePath, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(filesData)));
            Debug.Log("动画文件版本：" + filesData.version + "已保存");
        }
    }


}
