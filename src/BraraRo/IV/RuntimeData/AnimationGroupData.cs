/*
 * Keeps a named group of animation items and reports its property changes through PropertyChanged.
 * It also supplies prepare steps that prune such a list in place. The group listens to its list's
 * OnChange, so adding or removing items reports a change of Animations, just as replacing the list
 * does. Each prepare step carries a priority and rewrites the list it is given. The three concrete
 * steps scan from the last item to the first, so a RemoveAt never shifts an index still to be
 * visited, and each item's target decides whether it stays.
 */
using System.Collections.Generic;
using System.Linq;
using BraraRo.IV.Common;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
    /// <summary>
    /// 动画组数据
    /// </summary>
    public class AnimationGroupData
    {

        ObservableList<AnimationItemData> animations = new ObservableList<AnimationItemData>();
        string name = "动画组";

        /// <summary>
        /// Starts with an empty handler so Changed can raise the event without a null check, even
        /// when nobody has subscribed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = (x, y) => { return; };

        public AnimationGroupData()
        {
            animations.OnChange += AnimationsChanged;
        }

        public ObservableList<AnimationItemData> Animations
        {
            get => animations;
            set
            {
                // Detaches from the old list first; otherwise edits to the discarded list would
                // still raise Animations changes on this group.
                animations.OnChange -= AnimationsChanged;
                animations = value;
                Changed(nameof(Animations));
                animations.OnChange += AnimationsChanged;
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                Changed(nameof(Name));
            }
        }

        void AnimationsChanged()
        {
            Changed(nameof(Animations));
        }

        void Changed(string propertyName)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// MemberwiseClone keeps the name and copies the event's handler list. The list is then
        /// replaced, through the setter, by a new one holding a Copy of each item, so editing the
        /// copy's list leaves the original's list untouched. How deep each item copy goes depends
        /// on that item's own Copy.
        /// </summary>
        public AnimationGroupData Copy()
        {
            AnimationGroupData result = MemberwiseClone() as AnimationGroupData;

            result.Animations = new ObservableList<AnimationItemData>();
            Animations.ForEach(x => result.Animations.Add(x.Copy()));

            return result;
        }
    }

    /// <summary>
    /// 动画组预处理阶段
    /// </summary>
    public abstract class AnimationGroupPrepareBase : IAnimationGroupPrepare
    {
        int priority;
        public AnimationGroupPrepareBase(int priority)
        {
            this.priority = priority;
        }

        /// <summary>
        /// Stored as given. The base Prepare does nothing, so a subclass that does not override it
        /// leaves the list unchanged.
        /// </summary>
        public virtual int Priority => priority;

        public virtual void Prepare(ObservableList<AnimationItemData> animations)
        {
        }
    }

    /// <summary>
    /// 模型动画预处理，一个模型只能有一个动画，重复的删除
    /// </summary>
    public class ModelAnimationPrepareAction : AnimationGroupPrepareBase
    {
        public ModelAnimationPrepareAction(int priority) : base(priority)
        {
        }

        public override void Prepare(ObservableList<AnimationItemData> animations)
        {
            List<Transform> transforms = new List<Transform>();
            // Because the scan runs backwards, the last item for a target is the one kept.
            // Example: model animations on targets A, B, A at indices 0, 1, 2. Index 2 records A,
            // index 1 records B, and index 0 finds A already recorded and is removed, leaving the
            // items that were at 1 and 2.
            for (int i = animations.Count - 1; i >= 0; i--)
            {
                if (animations[i] is ModelAnimationItemData && (animations[i] as ModelAnimationItemData).Target != null)
                {
                    if (transforms.Contains((animations[i] as ModelAnimationItemData).Target))
                    {
                        animations.RemoveAt(i);
                    }
                    else
                    {
                        transforms.Add((animations[i] as ModelAnimationItemData).Target);
                    }
                }
            }
        }
    }

    /// <summary>
    ///  补间动画预处理，目标属于模型动画对象（或其子节点）的补间动画删除
    /// </summary>
    public class TweenAnimationPrepareAction : AnimationGroupPrepareBase
    {
        public TweenAnimationPrepareAction(int priority) : base(priority)
        {
        }

        public override void Prepare(ObservableList<AnimationItemData> animations)
        {
            // Targets of every model animation that has a target, gathered once before any tween
            // is removed; model animations themselves are never removed here.
            var modelAnimations = animations.OfType<ModelAnimationItemData>().Where(x => x.Target != null).Select(x => x.Target).ToList();

            //父子对象取一个
            List<Transform> transforms = new List<Transform>();
            for (int i = animations.Count - 1; i >= 0; i--)
            {
                if (animations[i] is TweenAnimationItemData && (animations[i] as TweenAnimationItemData).Target != null)
                {
                    // A repeated tween target is skipped rather than removed, so duplicates of a
                    // kept tween remain in the list.
                    if (transforms.Contains((animations[i] as TweenAnimationItemData).Target))
                    {
                        continue;
                    }
                    else
                    {
                        transforms.Add((animations[i] as TweenAnimationItemData).Target);

                        foreach (var item in modelAnimations)
                        {
                            if ((animations[i] as TweenAnimationItemData).Target.IsChildOf(item))
                            {
                                // Forgetting the target lets an earlier tween with the same target
                                // be tested and removed too. Since every such tween fails the same
                                // test, all tweens on a model-animated subtree are removed.
                                transforms.Remove((animations[i] as TweenAnimationItemData).Target);
                                animations.RemoveAt(i);
                                break;
                            }
                        }

                    }
                }
            }


        }
    }

    /// <summary>
    /// 显隐动画预处理，一个模型只能有一个显隐动画过滤重复
    /// </summary>
    public class ActiveAnimationPrepareAction : AnimationGroupPrepareBase
    {
        public ActiveAnimationPrepareAction(int priority) : base(priority)
        {
        }

        public override void Prepare(ObservableList<AnimationItemData> animations)
        {
            List<Transform> transforms = new List<Transform>();
            // Same rule as for model animations: the scan runs from the end, so among show/hide
            // animations sharing a target only the last one stays. Items of other types and items
            // without a target are untouched.
            for (int i = animations.Count - 1; i >= 0; i--)
            {
                if (animations[i] is ActiveAnimationItemData && (animations[i] as ActiveAnimationItemData).Target != null)
                {
                    if (transforms.Contains((animations[i] as ActiveAnimationItemData).Target))
                    {
                        animations.RemoveAt(i);
                    }
                    else
                    {
                        transforms.Add((animations[i] as ActiveAnimationItemData).Target);
                    }
                }
            }
        }
    }
}
