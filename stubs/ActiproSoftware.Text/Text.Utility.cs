// Stand-in for the ActiproSoftware text/parsing framework (ActiproSoftware.Text.Utility): only the members this project's callers use; holds no logic.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ActiproSoftware.Text.Utility {
	public interface IKeyedObject { string Key { get; } }

	public interface IServiceLocator {
		T GetService<T>() where T : class;
		void RegisterService<T>(T service) where T : class;
		void UnregisterService<T>() where T : class;
	}

	public class StringPropertyChangedEventArgs : EventArgs {
		public StringPropertyChangedEventArgs(string oldValue, string newValue) { OldValue = oldValue; NewValue = newValue; }
		public string OldValue { get; }
		public string NewValue { get; }
	}

	public class CollectionChangeEventArgs<T> : EventArgs {
		public CollectionChangeEventArgs(T item) { Item = item; }
		public T Item { get; }
	}

	public class SimpleSynchronizedCollection<T> : Collection<T> {
		public event EventHandler<CollectionChangeEventArgs<T>> ItemAdded;
		public event EventHandler<CollectionChangeEventArgs<T>> ItemRemoved;
		public virtual bool IsReadOnly => false;
		public object SyncRoot { get; } = new object();
		public bool TryFindItem(Predicate<T> predicate, out T item) { foreach (T candidate in this) if (predicate(candidate)) { item = candidate; return true; } item = default; return false; }
		protected override void InsertItem(int index, T item) { base.InsertItem(index, item); ItemAdded?.Invoke(this, new CollectionChangeEventArgs<T>(item)); }
		protected override void RemoveItem(int index) { T item = this[index]; base.RemoveItem(index); ItemRemoved?.Invoke(this, new CollectionChangeEventArgs<T>(item)); }
	}

	public class PropertyDictionary : Dictionary<object, object> {
		public T GetOrCreateSingleton<T>(object key, Func<T> creator) where T : class {
			if (!TryGetValue(key, out object value)) this[key] = value = creator();
			return (T)value;
		}
	}
}
