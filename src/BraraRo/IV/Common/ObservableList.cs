/*
 * Wraps a List<T> so that every change raises events. Each item added or removed raises its own
 * add or remove event, then the list raises one structural change followed by OnChange. An item
 * that implements IObservable<T> or INotifyPropertyChanged is subscribed when it enters and
 * unsubscribed when it leaves, so a change inside it comes out as OnCollectionItemChange followed
 * by OnChange. Each event starts with an empty handler, so raising it needs no null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace BraraRo.IV.Common
{
    public delegate void OnChange();
    public delegate void OnChangeWithParameter<T>(T item);

    /// <summary>
    /// Something that reports its own changes and the items added to or removed from it.
    /// </summary>
    public interface IObservable<T>
    {
        event OnChange OnChange;
        event OnChangeWithParameter<T> OnCollectionAddItem;
        event OnChangeWithParameter<T> OnCollectionRemoveItem;
    }

    /// <summary>
    /// A list that raises OnCollectionAddItem/OnCollectionRemoveItem per item, OnCollectionChange on
    /// every structural change and OnCollectionItemChange when an item reports a change; OnChange follows both.
    /// </summary>
    public class ObservableList<T> : IList<T>, IList
    {
        readonly List<T> items = new List<T>();

        public event OnChange OnChange = delegate { };
        public event OnChange OnCollectionChange = delegate { };
        public event OnChange OnCollectionItemChange = delegate { };
        public event OnChangeWithParameter<T> OnCollectionAddItem = delegate { };
        public event OnChangeWithParameter<T> OnCollectionRemoveItem = delegate { };

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => items[index];
            // The setter counts as a removal plus an addition. The old item is unsubscribed before
            // the new one is subscribed, and only then does the single collection change fire.
            set { var old = items[index]; items[index] = value; Removed(old); Added(value); CollectionChanged(); }
        }

        public void Add(T item) { items.Add(item); Added(item); CollectionChanged(); }

        public void AddRange(IEnumerable<T> range)
        {
            // The range is copied once, so a lazy sequence is enumerated a single time and the
            // same items are both stored and announced. The whole range raises one collection
            // change, not one per item.
            var list = new List<T>(range);
            items.AddRange(list);
            list.ForEach(Added);
            CollectionChanged();
        }

        public void Insert(int index, T item) { items.Insert(index, item); Added(item); CollectionChanged(); }

        public bool Remove(T item)
        {
            // Only the first equal item is removed. When there is none, no event fires and false
            // is returned.
            if (!items.Remove(item)) return false;
            Removed(item);
            CollectionChanged();
            return true;
        }

        public void RemoveAt(int index) { var old = items[index]; items.RemoveAt(index); Removed(old); CollectionChanged(); }

        public void Clear()
        {
            // The items are saved before clearing so each one can still be unsubscribed and
            // announced as removed. An empty list raises only the collection change.
            var old = items.ToArray();
            items.Clear();
            Array.ForEach(old, Removed);
            CollectionChanged();
        }

        public bool Contains(T item) => items.Contains(item);
        public int IndexOf(T item) => items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public T[] ToArray() => items.ToArray();

        // Runs over a snapshot, so the action may change the list.
        public void ForEach(Action<T> action) => Array.ForEach(items.ToArray(), action);

        /// <summary>
        /// Enumeration runs straight over the inner list, so changing the list during a foreach
        /// throws. ForEach avoids this because it works on a copy.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        void Added(T item)
        {
            Observe(item, true);
            OnCollectionAddItem(item);
        }

        void Removed(T item)
        {
            Observe(item, false);
            OnCollectionRemoveItem(item);
        }

        void Observe(T item, bool on)
        {
            // IObservable<T> is checked first, so an item that implements both interfaces is
            // watched only through OnChange. An item of neither kind is stored but not watched.
            if (item is IObservable<T> observable)
            {
                // Subscriptions are counted per occurrence. An item added twice gets two handlers
                // and raises OnCollectionItemChange twice for each change until both copies are
                // removed.
                if (on) observable.OnChange += ItemChanged; else observable.OnChange -= ItemChanged;
            }
            else if (item is INotifyPropertyChanged notify)
            {
                if (on) notify.PropertyChanged += ItemPropertyChanged; else notify.PropertyChanged -= ItemPropertyChanged;
            }
        }

        void ItemPropertyChanged(object sender, PropertyChangedEventArgs e) => ItemChanged();

        void ItemChanged()
        {
            OnCollectionItemChange();
            OnChange();
        }

        void CollectionChanged()
        {
            OnCollectionChange();
            OnChange();
        }

        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        /// <summary>
        /// This returns Count - 1 because Add always appends.
        /// </summary>
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        /// <summary>
        /// A null or non-T value counts as absent here and in IndexOf and Remove, where the casting
        /// members would throw instead.
        /// </summary>
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}
