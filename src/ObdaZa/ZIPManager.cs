/*
 * Runs 7z extraction and compression jobs, each recorded as a ZIPParam entry in one list, either
 * on a named worker thread or inline on the caller. Decompress adds an entry and starts it only if
 * the list is not over capacity. Otherwise the entry waits unstarted until StartNext starts the
 * oldest unstarted entry. StartNext runs after a compression, a completed extraction or a stopped
 * started job leaves the list. Completion handling is queued onto the main thread, where onFinish
 * gets the state code from the lzma call. The progress queries sum per-entry counters over every
 * entry whose id contains the given text.
 */
using UnityEngine;
using System;
using System.IO;
using ZBase;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Ionic.Zlib;
using Ionic.Zip;
using SevenZip;
using System.Numerics;

namespace ObdaZa
{
    public class ZIPManager
    {
        #region  单例
        private static ZIPManager instance = null;
        //锁   线程安全 
        private static readonly object obj = new object();

        //在解压文件大于30M的时候，解压进度会进度图标顿住闪一下。转换到主线程解决。
        private const int LARGE_FILE_SIZE = 31457280;

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the null
        /// test is repeated inside it so two threads cannot both create one.
        /// </summary>
        public static ZIPManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (obj)
                    {
                        if (instance == null)
                        {
                            instance = new ZIPManager();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

        /// <summary>
        /// 解压任务队列
        /// </summary>
        private List<ZIPParam> ziparams = new List<ZIPParam>();

        /// <summary>
        /// 最大同时解压数
        /// </summary>
        public static int maxtask = 1;

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="type"></param>
        /// <param name="inpath"></param>
        /// <param name="outpath"></param>
        /// <param name="name"></param>
        /// <param name="onFinish"></param>
        /// <param name="isAsync"></param>
        /// <param name="once"></param>
        public void Decompress(ZipType type, string inpath, string outpath, string name, Action<int> onFinish, bool isAsync, bool once)
        {
            // The name becomes both the entry id, used by Stop, Resume and the queries, and the
            // worker thread name.
            ZIPParam param = new ZIPParam();
            param.id = name;
            param.outpath = outpath;
            param.inpath = inpath;
            param.type = type;
            param.onFinish = onFinish;
            param.isAsync = isAsync;
            // filecount is read from lzma.trueTotalFiles just after get7zInfo runs on this
            // archive, so these two lines must stay in this order.
            param.size = lzma.get7zInfo(inpath, null, null);
            param.filecount = lzma.trueTotalFiles;
            param.once = once;

            ziparams.Add(param);

            // The entry is added before this check, so it counts itself. With maxtask 1, the first
            // call leaves Count at 1, which is not over 1, and starts at once. A second call makes
            // Count 2 and leaves its entry queued with started false.
            if (isFullCapacity())
                return;

            param.started = true;

            if (param.isAsync)
            {
                ThreadsHelper.StartThread(name, AsyncDecompressFile, param, true, false);
            }
            else
            {
                DecompressFile(param);
            }
        }

        public void Compress(ZipType type, string inpath, string outpath, string name, Action<int> onFinish, bool isAsync)
        {

            ZIPParam param = new ZIPParam();
            param.id = name;
            param.outpath = outpath;
            param.type = type;
            param.inpath = inpath;
            param.onFinish = onFinish;
            param.isAsync = isAsync;
            // Compress skips the capacity check and always starts at once, but its entry still
            // counts toward isFullCapacity for later Decompress calls until it finishes.
            param.started = true;
            ziparams.Add(param);

            if (isAsync)
            {
                ThreadsHelper.StartThread(name, AsyncCompressFile, param, true, false);
            }
            else
            {
                CompressFile(param);
            }
        }


        public void AsyncDecompressFile(object param)
        {
            ZIPParam p = (ZIPParam)param;
            DecompressFile(p);
        }

        public void BatchDecompress(string inpath, string outpath, Action<int> onfinish, bool isAsync, bool once)
        {
            if (Directory.Exists(inpath))
            {

                // GetFiles returns paths that begin with inpath, and each full path becomes the
                // id. So getProgress(inpath) sums over every archive of this batch. All archives
                // share the one onfinish callback.
                string[] zipPaths = Directory.GetFiles(inpath, "*.7z");
                for (int i = 0; i < zipPaths.Length; i++)
                {

                    Debug.Log("file.FileName = " + zipPaths[i]);
                    Debug.Log("需要解压缩" + zipPaths[i]);
                    Decompress(ZipType.lzma, zipPaths[i], outpath, zipPaths[i], onfinish, isAsync, once);


                }
            }
            else
            {
                Debug.Log("not found directory");
                // A missing folder reports 404 once through the callback, and no entry is added.
                onfinish(404);
            }
        }

        //异步压缩  多线程
        public void AsyncCompressFile(object param)
        {
            ZIPParam p = (ZIPParam)param;
            CompressFile(p);
        }

        private void DecompressFile(ZIPParam p)
        {
            if (!Directory.Exists(p.outpath))
            {
                Directory.CreateDirectory(p.outpath);
            }
            switch (p.type)
            {

                case ZipType.lzma:
                    Debug.Log(p.outpath);
                    Debug.Log(p.inpath);
                    long size = lzma.get7zSize(p.inpath);
                    bool isLargeFile = false;
                    // Archives of at least LARGE_FILE_SIZE bytes (30 × 1024 × 1024) pass true as
                    // the last argument of doDecompress7zip.
                    if (size >= LARGE_FILE_SIZE)
                    {
                        isLargeFile = true;
                    }
                    // p.progess is passed as the same array that getProgress and getProgressInfo
                    // read. A type other than lzma leaves state at 0, so decompressFinish marks
                    // the entry unstarted again and calls no onFinish.
                    p.state = lzma.doDecompress7zip(p.inpath, p.outpath, p.progess, isLargeFile);
                    Debug.Log(p.state);
                    break;

                default:
                    break;
            }
            // Completion is always queued onto the main thread, even for an inline call, so
            // onFinish and the list changes run there.
            ThreadsHelper.QueueOnMainThread(() => { decompressFinish(p); });

        }

        private void CompressFile(ZIPParam p)
        {
            try
            {

                switch (p.type)
                {
                    case ZipType.lzma:
                        p.state = lzma.LzmaUtilEncode(p.inpath, p.outpath);
                        break;
                    default:
                        break;
                }
                // The input is deleted once it is compressed. Exceptions are only logged, and
                // onFinish is not called here.
                if (p.state == 1) File.Delete(p.inpath);

            }
            catch (Exception ex)
            {
                Debug.Log("EXCEPTION = " + ex.Message); ;
            }
            // This runs after a caught exception too, so a compression entry always leaves the
            // list and lets a queued extraction start.
            ThreadsHelper.QueueOnMainThread(() => { ziparams.Remove(p); StartNext(); });
        }


        public int getProgress(string id)
        {
            int progress = 0;
            // Uses Contains rather than Equals, so one prefix such as a batch folder matches
            // several entries. For example, two archives at 40 and 25 give 65.
            for (int i = ziparams.Count - 1; i >= 0; i--)
            {
                if (ziparams[i].id.Contains(id))
                {
                    progress += ziparams[i].progess[0];
                }
            }
            return progress;
        }

        /// <summary>
        /// Index 0 is the summed progress and index 1 the summed file count, both over the same
        /// matching entries.
        /// </summary>
        public int[] getProgressInfo(string id)
        {
            int[] progress = new int[2];
            for (int i = ziparams.Count - 1; i >= 0; i--)
            {
                if (ziparams[i].id.Contains(id))
                {
                    progress[0] += ziparams[i].progess[0];
                    progress[1] += ziparams[i].filecount;
                }
            }
            return progress;
        }

        public int getTotalFiles(string id)
        {
            int count = 0;
            for (int i = ziparams.Count - 1; i >= 0; i--)
            {
                if (ziparams[i].id.Contains(id))
                {
                    count += ziparams[i].filecount;
                }
            }
            return count;
        }

        /// <summary>
        /// Matches the id exactly and is true for queued, unstarted entries and for compression
        /// entries as well.
        /// </summary>
        public bool isExtracting(string path)
        {
            for (int i = ziparams.Count - 1; i >= 0; i--)
            {
                if (ziparams[i].id.Equals(path))
                {
                    return true;
                }
            }
            return false;
        }

        public void Resume(string id)
        {

            for (int i = ziparams.Count - 1; i >= 0; i--)
            {
                if (ziparams[i].id.Equals(id))
                {
                    // Only an entry whose started flag is false is run. The search stops at the
                    // newest entry with this id, whether or not it ran it.
                    if (ziparams[i].started)
                        break;
                    ziparams[i].started = true;
                    if (ziparams[i].isAsync)
                    {
                        AsyncDecompressFile(ziparams[i]);
                    }
                    else
                    {
                        DecompressFile(ziparams[i]);
                    }
                    break;
                }
            }
        }
        public void Stop(string id)
        {
            for (int i = ziparams.Count - 1; i >= 0; i--)
            {
                if (ziparams[i].id.Equals(id))
                {
                    // The worker thread is destroyed before this archive's files are removed from
                    // the output folder, which other archives of a batch share. onFinish is not
                    // called for a stopped task.
                    ThreadsHelper.DestroyThread(id);
                    string path = ziparams[i].outpath;
                    // The return value is discarded. lzma.ninfo is read right after as the names
                    // of the files to delete under outpath.
                    lzma.get7zInfo(ziparams[i].inpath, null, null);
                    foreach (string file in lzma.ninfo)
                    {
                        if (File.Exists(Path.Combine(path, file)))
                            File.Delete(Path.Combine(path, file));
                    }
                    // started is read before removal. Dropping a queued entry frees no running
                    // slot, so only a started one triggers StartNext.
                    bool wasStarted = ziparams[i].started;
                    ziparams.Remove(ziparams[i]);
                    if (wasStarted)
                        StartNext();
                    break;
                }
            }
        }

        /// <summary>
        /// 调用解压所有完成
        /// </summary>
        /// <param name="zipparam"></param>
        private void decompressFinish(ZIPParam zipparam)
        {
            // State 0 keeps the entry in the list with started false. It no longer counts as
            // running, but Resume or StartNext can run it again.
            if (zipparam.state == 0)
            {
                zipparam.started = false;
                return;
            }
            zipparam.onFinish(zipparam.state);

            // Removal, cleanup and starting the next task run in a later main-thread callback, after
            // onFinish has returned; until then the finished entry still counts toward capacity, so
            // a task added meanwhile waits instead of starting twice.
            ThreadsHelper.QueueOnMainThread(() =>
            {
                ziparams.Remove(zipparam);
                // Only entries created with once set, and whose state is 1, delete their source
                // archive.
                if (zipparam.state == 1 && zipparam.once)
                {
                    if (File.Exists(zipparam.inpath))
                        File.Delete(zipparam.inpath);
                    if (Directory.Exists(zipparam.inpath))
                        Directory.Delete(Path.GetDirectoryName(zipparam.inpath));
                }
                StartNext();

            });
        }

        private void StartNext()
        {
            // The next task started is the oldest entry that has not been started.
            for (int i = 0; i < ziparams.Count; i++)
            {
                ZIPParam state = ziparams[i];
                if (state.started)
                    continue;
                state.started = true;
                if (state.isAsync)
                {
                    ThreadsHelper.StartThread(state.id, AsyncDecompressFile, state, true, false);
                }
                else
                {
                    DecompressFile(state);
                }
                // At most one entry starts per call, and capacity is not checked here. An inline
                // start queues its own completion, so this does not recurse.
                return;
            }
        }

        /// <summary>
        /// Strictly greater than: with maxtask N, a new entry starts only while the list, including
        /// that entry, holds at most N items.
        /// </summary>
        public bool isFullCapacity()
        {

            return ziparams.Count > maxtask;
        }

        #region ZIPParam
        /// <summary>
        /// Carries one job's inputs, its callback and the shared counters that the lzma calls and
        /// the queries use.
        /// </summary>
        public class ZIPParam
        {
            public ZIPParam()
            {
            }
            public ZIPParam(ZipType type, string inpath, string outpath, string name, Action<int> onFinish)
            {
                this.type = type;
                this.id = name;
                this.outpath = outpath;
                this.inpath = inpath;
                this.onFinish = onFinish;
                // Only this constructor sets once. The parameterless one leaves it false unless it
                // is assigned later.
                this.once = true;
            }
            public string inpath { get; set; }
            public ZipType type { get; set; }
            public string outpath { get; set; }
            public string id { get; set; }
            public Action<int> onFinish;
            /// <summary>
            /// A one-element array, so that the progress value is reached through a shared
            /// reference.
            /// </summary>
            public int[] progess = new int[1];
            public int filecount { get; set; }
            public long size { get; set; }

            public bool isAsync { get; set; }
            /// <summary>
            /// Holds the return of doDecompress7zip or LzmaUtilEncode. 0 is handled as not
            /// finished, and 1 allows the source file to be deleted.
            /// </summary>
            public int state { get; set; }

            public bool started { get; set; }

            public bool once { get; set; }
        }

    }

    #endregion
}
