// Stand-in for the Boo and UnityScript runtime libraries (Boo.Lang, UnityScript.Lang) that the
// converted scripts call: only the members they use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace UnityScript.Lang
{
	// UnityScript's dynamic array: a list of boxed values.
	public class Array : IEnumerable
	{
		private readonly List<object> _items = new List<object>();

		public Array()
		{
		}

		public Array(IEnumerable items)
		{
			if (items == null)
				return;
			foreach (object item in items)
				_items.Add(item);
		}

		public virtual int length
		{
			get { return _items.Count; }
		}

		// Reading past the end gives null; writing past the end grows the array with nulls.
		public virtual object this[int i]
		{
			get { return i < _items.Count ? _items[i] : null; }
			set
			{
				while (_items.Count <= i)
					_items.Add(null);
				_items[i] = value;
			}
		}

		public virtual int push(object value)
		{
			_items.Add(value);
			return _items.Count;
		}

		public virtual object shift()
		{
			if (_items.Count == 0)
				return null;
			object first = _items[0];
			_items.RemoveAt(0);
			return first;
		}

		public virtual void RemoveObject(object value)
		{
			_items.Remove(value);
		}

		public virtual void RemoveAt(int i)
		{
			_items.RemoveAt(i);
		}

		public virtual void Clear()
		{
			_items.Clear();
		}

		public virtual IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}
}
