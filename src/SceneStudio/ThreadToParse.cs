using System;
using System.Collections.Concurrent;
using BraraRo.IV;
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// Queue of animation clip files to parse. Each is handed to PersistentAnimationFiles.AndroidAnimationParse
    /// on the main thread (AnimationManager is not thread-safe); when Count parses have finished,
    /// StudioDataManager.OnAnimationLoaded is called.
    /// </summary>
    public class ThreadToParse : Singleton<ThreadToParse>
    {
        public class ClipParseData
        {
            public string file;
            public byte[] bytes;

            public ClipParseData(string file, byte[] bytes)
            {
                this.file = file;
                this.bytes = bytes;
            }
        }

        private readonly ConcurrentQueue<ClipParseData> queue = new ConcurrentQueue<ClipParseData>();
        private int count;

        /// <summary>Number of clips still to parse.</summary>
        public int Count { set { count = value; } }

        public void ThreadAnimationClip(ClipParseData data)
        {
            queue.Enqueue(data);
        }

        public void ParseFinish()
        {
            if (--count == 0)
                Singleton<StudioDataManager>.Instance.OnAnimationLoaded();
        }

        private void Update()
        {
            ClipParseData data;
            while (queue.TryDequeue(out data))
            {
                try
                {
                    PersistentAnimationFiles.AndroidAnimationParse(data);
                }
                catch (Exception e)
                {
                    // A broken clip file is skipped, so loading still completes.
                    Debug.LogError(data.file + ": " + e.Message);
                    ParseFinish();
                }
            }
        }
    }
}
