/*
 * Holds one animation step: its name, an observable list of animation groups, per-step custom data
 * and a Guid-keyed snapshot of every Transform under a root GameObject. Setters raise
 * PropertyChanged through Changed, and the Groups list forwards its OnChange as a "Groups"
 * notification. Record walks the hierarchy under rootObj, drops snapshots whose Guids are no
 * longer present and adds snapshots for new ones, while Record(Transform) updates a single object.
 * Each RecordTransform can later push its stored pose and active flag back with Apply.
 * CheckCustomData reconciles custom data with a template list, and Dispose releases the image and
 * the recorded Transform references.
 */
using BraraRo.IV.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
    /// <summary>
    /// Recording needs the root passed to the constructor; Clone hands the same root to its copy,
    /// so copies record the same hierarchy.
    /// </summary>
    public class AnimationStepData : INotifyPropertyChanged, IDisposable
    {
        [SerializeField]
        private string name = null;
        [SerializeField]
        private ObservableList<AnimationGroupData> groups = new ObservableList<AnimationGroupData>();
        [SerializeField]
        private Guid imageReferenced = Guid.Empty;
        [NonSerialized]
        private Texture2D image = null;

        /// <summary>
        /// Keyed by the ObjectData Guid of each Transform under rootObj; rebuilt by Record and
        /// emptied by Dispose.
        /// </summary>
        private Dictionary<Guid, RecordTransform> recordDic = new Dictionary<Guid, RecordTransform>();
        [NonSerialized]
        private bool disposed = false;

        /// <summary>
        /// 自定义数据
        /// </summary>
        private ObservableList<CustomData> _customDatas = new ObservableList<CustomData>();

        /// <summary>
        /// 动画步骤初始化的操作对象为预览时的场景根节点
        /// </summary>
        private GameObject rootObj = null;

        /// <summary>
        /// Starting with an empty delegate lets Changed invoke the event without a null check, even
        /// when nobody has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// rootObj may be null here, but Record(bool) then throws; the Groups subscription made
        /// here is what carries list edits to PropertyChanged.
        /// </summary>
        public AnimationStepData(GameObject rootObj = null)
        {
            groups.OnChange += () => { Changed("Groups"); };
            this.rootObj = rootObj;
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                Changed("Name");
            }
        }

        /// <summary>
        /// Changing the Guid resets the loaded image to null and notifies under the name
        /// "ImagePath", not "ImageReferenced".
        /// </summary>
        public Guid ImageReferenced
        {
            get => imageReferenced;
            set
            {
                try
                {
                    imageReferenced = value;
                    image = null;
                    Changed("ImagePath");
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.ToString());
                }
            }
        }


        public ObservableList<AnimationGroupData> Groups
        {
            get { return groups; }
            set
            {
                groups.OnChange -= () => { Changed("Groups"); };
                groups = value;
                Changed("Groups");
                groups.OnChange += () => { Changed("Groups"); };
            }
        }

        public ObservableList<CustomData> CustomDatas { get => _customDatas; set => _customDatas = value; }



        /// <summary>
        /// 保存该动画步骤的transform状态
        /// </summary>
        public Dictionary<Guid, RecordTransform> RecordDic
        {
            get { return recordDic; }
            set
            {
                // A null assignment is replaced by an empty dictionary, so Record and Dispose can
                // always enumerate recordDic.
                recordDic = value ?? new Dictionary<Guid, RecordTransform>();
            }
        }

        /// <summary>
        /// 检查是否有自定义数据类型或者自定义数据类型是否和列表中一致
        /// </summary>
        /// <param name="templates"></param>
        public void CheckCustomData(ObservableList<CustomDataTemplate> templates)
        {
            //防止类型改变后仍然是原数据
            for (int i = CustomDatas.Count - 1; i >= 0; i--)
            {
                // Iterating from the end keeps RemoveAt from shifting items not yet visited; an
                // entry goes when its template is null or no longer in templates.
                if (CustomDatas[i].Template == null || !templates.Contains(CustomDatas[i].Template))
                {
                    CustomDatas.RemoveAt(i);
                }
            }

            // The surviving entries are re-checked against their templates before missing ones are
            // created.
            CustomDatas.ForEach(y => y.Check(false));

            //遍历自定义类,会判断该类型是否存在步骤的数据中,不存在则会创建该数据
            templates.ForEach(y =>
            {
                CustomData tempData = null;
                for (int i = 0; i < CustomDatas.Count; i++)
                {
                  
                    // Templates are matched with ==, so at most one CustomData is added per
                    // template that has none; with templates A and B and only A's data present,
                    // one entry from B.CreateCustomData is appended.
                    if (CustomDatas[i].Template == y)
                    {
                        tempData = CustomDatas[i];
                        break;
                    }
                }

                if (tempData == null)
                {
                    CustomDatas.Add(y.CreateCustomData());
                }
            });
        }

        /// <summary>
        /// The finalizer passes false, so it only sets the disposed flag and touches no other
        /// objects.
        /// </summary>
        ~AnimationStepData()
        {
            Dispose(false);
        }

        #region 防止内存泄露的垃圾回收机制
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls after the first do nothing; only an explicit Dispose clears the image and the
        /// recorded Transforms.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    image = null;

                    // Each record's Transform reference is dropped before the dictionary is
                    // emptied.
                    foreach (var item in recordDic)
                    {
                        item.Value.transform = null;
                    }

                    recordDic.Clear();
                }

                disposed = true;
            }
        }

        #endregion

        private void Changed(String propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 复制一个动画步骤
        /// </summary>
        /// <returns></returns>
        public virtual AnimationStepData Clone()
        {
            AnimationStepData animationstepData = new AnimationStepData(rootObj);
            // Writing the field skips Changed; for a step named "Open" the copy is named "Open( 副本
            // )".
            animationstepData.name = name + "( 副本 )";

            // Groups and custom data are copied item by item; recordDic, imageReferenced and image
            // are not carried over, so the copy starts with no snapshots.
            Groups.ForEach(x => animationstepData.Groups.Add(x.Copy()));
            CustomDatas.ForEach(x => animationstepData.CustomDatas.Add(x.Clone()));
            return animationstepData;
        }

        /// <summary>
        /// 记录动画步骤的初始环境
        /// </summary>
        public virtual void Record(bool rerecord)
        {
            if (rootObj == null)
            {
                throw new Exception("the root of record was null");
            }
            // GetComponentsInChildren includes inactive objects and the root itself, which is
            // removed next so that only descendants are recorded.
            List<Transform> objList = rootObj.GetComponentsInChildren<Transform>(true).ToList();
            objList.Remove(rootObj.transform);
            // Every descendant must carry an ObjectData component; objGuidList lines up index for
            // index with objList.
            List<Guid> objGuidList = objList.Select(o => o.GetComponent<ObjectData>().Guid).ToList();

            // allKeys is a live view of the dictionary keys, so after this loop both recordDic and
            // allKeys hold only Guids still found under rootObj.
            var allKeys = recordDic.Keys;
            for (int i = allKeys.Count() - 1; i >= 0; i--)
            {
                if (!objGuidList.Contains(allKeys.ElementAt(i)))
                    recordDic.Remove(allKeys.ElementAt(i));
            }            

            // With rerecord, the surviving snapshots re-read their current Transform; without it
            // they keep their old values. Then Except yields each Guid not yet in recordDic once,
            // and IndexOf maps it back to the first Transform with that Guid to build a new
            // snapshot.
            if (rerecord)
            {
                //重置旧记录
                recordDic.ForEach(x => { x.Value.Record(); });
            }
            //补全新纪录
            objGuidList.Except(allKeys).ForEach(o=>
                recordDic.Add(o,new RecordTransform(objList[objGuidList.IndexOf(o)],true))
            );
        }

        /// <summary>
        /// 记录指定物体状态
        /// </summary>
        /// <param name="tran"></param>
        public virtual void Record(Transform tran)
        {
            // The Guid from ObjectData picks the entry; an existing one is re-pointed at tran and
            // re-read, otherwise a fresh snapshot is added.
            Guid guid = tran.GetComponent<ObjectData>().Guid;
            bool hasValue = recordDic.Keys.Contains(guid);
            if (hasValue)
            {
                recordDic[guid].Rerecord(tran);
            }
            else
            {
                recordDic.Add(guid, new RecordTransform(tran, true));
            }
        }

        /// <summary>
        /// A captured local position, rotation, scale and activeSelf flag for one Transform.
        /// </summary>
        public class RecordTransform
        {
            public Transform transform;

            public Vector3 localPosition;

            public Quaternion localRotation;

            public Vector3 localScale;

            public bool active;

            /// <summary>
            /// Without isRecord the value fields keep their defaults until Record or Rerecord runs.
            /// </summary>
            public RecordTransform(Transform transform, bool isRecord = false)
            {
                this.transform = transform;
                if (isRecord)
                {
                    Record();
                }
            }
            /// <summary>
            /// Writes the stored local values back and sets the active state; transform must not be
            /// null, which it is after Dispose.
            /// </summary>
            public void Apply()
            {
                transform.localPosition = localPosition;
                transform.localRotation = localRotation;
                transform.localScale = localScale;
                transform.gameObject.SetActive(active);
            }
            public void Record()
            {
                Rerecord(transform);
            }

            public void Rerecord(Transform transform)
            {
                // A null transform leaves both the previous snapshot and the stored reference
                // untouched.
                if (transform == null)
                {
                    return;
                }
                this.transform = transform;
                this.localPosition = transform.localPosition;
                this.localRotation = transform.localRotation;
                this.localScale = transform.localScale;
                this.active = transform.gameObject.activeSelf;
            }
        }

    }
}
