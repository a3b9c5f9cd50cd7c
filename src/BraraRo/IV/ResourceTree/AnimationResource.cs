/*
 * Holds an animation as a Unity AnimationClip together with an AnimationClipData package, and
 * drives its loading and saving through strategies from ResourceStrategyFactory. Load first calls
 * the inherited Prepare. If no clip exists and no load is running, it stores a load strategy in
 * loadStrategy and waits for its OnLoaded event, which clears that field, optionally empties
 * clipdata, and calls Loaded. Save runs only when a clip is present and no strategy of any kind is
 * in flight, and it clears saveStrategy when onSaved fires. Unload and the Initialized setter
 * destroy the clip through Unity.
 */
using System;
using UnityEngine;
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 数据封装为AnimationClipData，通过ClipData获取，存取AnimationClip即为存取数据
    /// </summary>
    public class AnimationResource : ResourceNode
    {
        /* -----内存加载的动画数据包，直接索引的动画对象AnimationClip，未分割的动画对象数据包----- */
        private AnimationClip clip;
        /// <summary>
        /// Created with the instance, so ClipData is non-null until a caller replaces it; Unload
        /// and the default Load empty it rather than replace it.
        /// </summary>
        protected AnimationClipData clipdata = new AnimationClipData();
        
        /* -----构造方法----- */
        public AnimationResource() {}

        /* -----动画数据包由内存加载或存储时的字节码获得----- */
        public AnimationClipData ClipData//ClipData作为BraraRo.IV.ResourceTree.AnimationResource的公开属性提供访问与修改
        {
            get { return clipdata; }
            set { clipdata = value; }
        }

        /* -----AnimationClip----- */
        public AnimationClip Clip
        {
            get { return clip; }
            set { clip = value; }
        }

        /* -----初始化与卸载方法----- */
        public override bool Initialized
        {
            get
            {
                // Unity's overloaded == treats a destroyed object as null, so this turns false
                // once a Destroy on the clip has taken effect.
                return Clip != null;
            }
            set
            {
                // Acts only when the requested state differs from the current one, so setting true
                // on an existing clip keeps that clip.
                if (value != (Clip != null))
                {
                    if (value == true)
                    {
                        // An empty clip with no curves; its content has to come from a load or
                        // from the caller.
                        clip = new AnimationClip();
                    }
                    else
                    {
                        Clip.ClearCurves();
                        UnityEngine.Object.Destroy(Clip);
                    }
                }
            }
        }
        public override void Unload()
        {
            // Cleared before the null check, so the data package is emptied even when no clip was
            // ever made.
            clipdata.Clear();
            if (Clip == null)
            {
                return;
            }
            Clip.ClearCurves();
            UnityEngine.Object.Destroy(Clip);
        }

        /* -----数据包更改方法----- */
        /// <summary>
        /// 加载动画资源，加载完成后清空clipdata
        /// </summary>
        public override void Load(ContainerNode root = null)
        {
            Prepare((result) =>
            {
                // Skips when a clip already exists or when an earlier load is still waiting for
                // OnLoaded.
                if (Initialized == true || loadStrategy != null)
                {
                    return;
                }
                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);
                    if (loadStrategy == null)
                    {
                        return;
                    }
                    loadStrategy.OnLoaded += () => {
                        // Released before Loaded runs, so a handler of Loaded can start a new
                        // load.
                        loadStrategy = null;
                        clipdata.Clear();
                        Loaded();
                    };
                    loadStrategy.Load(this, root);
                }
            }, false);
        }
        /// <summary>
        /// 加载动画资源，可选择是否保留clipdata
        /// </summary>
        /// <param name="root"></param>
        /// <param name="persistData"></param>
        public void Load(ContainerNode root = null, bool persistData = false)
        {
            Prepare((result) =>
            {
                if (Initialized == true || loadStrategy != null)
                {
                    return;
                }
                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);
                    if (loadStrategy == null)
                    {
                        return;
                    }
                    loadStrategy.OnLoaded += () => {
                        loadStrategy = null;
                        // With persistData true, the package the strategy read stays in clipdata
                        // after loading instead of being emptied.
                        if (persistData == false)
                        {
                            clipdata.Clear();
                        }
                        Loaded();
                    };
                    loadStrategy.Load(this, root);
                }
            }, false);
        }

        /// <summary>
        /// 保存动画资源
        /// </summary>
        public override void Save(ContainerNode root = null)
        {
            // Any strategy still in flight blocks the save, so a save never overlaps a load,
            // another save or a delete.
            if (Initialized == false || saveStrategy != null || loadStrategy != null || deleteStrategy != null)
            {
                return;
            }
            saveStrategy = ResourceStrategyFactory.GetSaveStrategy(this);
            if (saveStrategy != null)
            {
                saveStrategy.onSaved += () =>
                {
                    saveStrategy = null;
                    Saved();
                };
                saveStrategy.Save(this, root);
            }
        }
    }
}
