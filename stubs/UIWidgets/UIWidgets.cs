// Stand-in for the UIWidgets plug-in: an observable list and a tile view that builds one tile per data item.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UIWidgets
{
    public delegate void OnChange();

    public interface IObservable
    {
        event OnChange OnChange;
    }

    public interface IViewData<TItem>
    {
        void SetData(TItem item);
    }

    /// <summary>List that raises OnChange after each change, or once at EndUpdate for changes made inside Begin/EndUpdate.</summary>
    public class ObservableList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private int updating;
        private bool changed;

        public event OnChange OnChange;

        public int Count { get { return items.Count; } }

        public T this[int index] { get { return items[index]; } set { items[index] = value; Changed(); } }

        public void Add(T item) { items.Add(item); Changed(); }

        public void Clear() { items.Clear(); Changed(); }

        public bool Contains(T item) { return items.Contains(item); }

        public int IndexOf(T item) { return items.IndexOf(item); }

        public void ForEach(Action<T> action) { items.ForEach(action); }

        public void BeginUpdate() { updating++; }

        public void EndUpdate()
        {
            if (updating > 0 && --updating == 0 && changed)
                Changed();
        }

        private void Changed()
        {
            changed = updating > 0;
            if (!changed && OnChange != null)
                OnChange();
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
                action(item);
        }
    }

    [Serializable]
    public class ListViewBaseEvent : UnityEvent<int, ListViewItem> { }

    /// <summary>One tile; a click selects it in its view.</summary>
    public class ListViewItem : UIBehaviour, IPointerClickHandler
    {
        public int Index = -1;
        internal Action<ListViewItem> onClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
                onClick(this);
        }
    }

    /// <summary>
    /// Single-selection tile view: keeps one copy of DefaultItem under Container per DataSource item and
    /// passes the item to it through IViewData.SetData. OnSelect/OnDeselect get the index and the tile.
    /// </summary>
    public class TileViewCustom<TComponent, TItem> : UIBehaviour where TComponent : ListViewItem
    {
        [SerializeField]
        public TComponent DefaultItem;

        [SerializeField]
        public Transform Container;

        public ListViewBaseEvent OnSelect = new ListViewBaseEvent();
        public ListViewBaseEvent OnDeselect = new ListViewBaseEvent();

        private ObservableList<TItem> dataSource;
        private readonly List<TComponent> components = new List<TComponent>();

        public int SelectedIndex { get; private set; } = -1;

        public ObservableList<TItem> DataSource
        {
            get
            {
                Init();
                return dataSource;
            }
        }

        protected override void Awake()
        {
            Init();
        }

        public virtual void Init()
        {
            if (dataSource != null)
                return;
            if (Container == null)
                Container = transform;
            if (DefaultItem != null)
                DefaultItem.gameObject.SetActive(false);
            dataSource = new ObservableList<TItem>();
            dataSource.OnChange += UpdateView;
        }

        private void UpdateView()
        {
            while (components.Count > dataSource.Count)
            {
                Destroy(components[components.Count - 1].gameObject);
                components.RemoveAt(components.Count - 1);
            }
            while (DefaultItem != null && components.Count < dataSource.Count)
            {
                TComponent component = Instantiate(DefaultItem, Container);
                component.gameObject.SetActive(true);
                component.Index = components.Count;
                component.onClick = o => Select(o.Index);
                components.Add(component);
            }
            for (int i = 0; i < components.Count; i++)
            {
                IViewData<TItem> view = components[i] as IViewData<TItem>;
                if (view != null)
                    view.SetData(dataSource[i]);
            }
            if (SelectedIndex >= dataSource.Count)
                SelectedIndex = -1;
        }

        private TComponent GetComponentAt(int index)
        {
            return index < components.Count ? components[index] : null;
        }

        public void Select(int index)
        {
            if (index < 0 || index >= DataSource.Count || index == SelectedIndex)
                return;
            if (SelectedIndex >= 0)
                Deselect(SelectedIndex);
            SelectedIndex = index;
            OnSelect.Invoke(index, GetComponentAt(index));
        }

        public void Deselect(int index)
        {
            if (index != SelectedIndex)
                return;
            SelectedIndex = -1;
            OnDeselect.Invoke(index, GetComponentAt(index));
        }
    }
}
