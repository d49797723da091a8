/*
 * Hashtable is a Dictionary keyed and valued by object that also acts as the non-generic
 * IDictionary, so it can be used where a classic hashtable is expected. Both indexers return null
 * for a missing key instead of throwing. Enumeration goes through HashtableEnumerator, which wraps
 * the dictionary's own enumerator and yields DictionaryEntry values instead of KeyValuePair.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Assets.Scripts.Utils
{
	public class Hashtable : Dictionary<object, object>, IDictionary
	{
		public Hashtable() {}
		public Hashtable(int capacity) : base(capacity) {}
		public Hashtable(System.Collections.Generic.IDictionary<object, object> dictionary) : base(dictionary) {}
		/// <summary>
		/// TryGetValue leaves value as null on a miss, so a lookup of an absent key gives null; the
		/// setter adds the pair or overwrites it.
		/// </summary>
		object IDictionary.this[object key]
		{
			get
			{
				object value;
                base.TryGetValue(key, out value);
                return value;
			}
			set { base[key] = value; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			Dictionary<object, object>.Enumerator wrap = base.GetEnumerator();
			return new HashtableEnumerator(wrap);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			Dictionary<object, object>.Enumerator wrap = base.GetEnumerator();
			return new HashtableEnumerator(wrap);
		}

		public bool Contains(object key)
		{
			return ContainsKey(key);
		}

		public object Clone()
		{
			return new Hashtable(this);
		}

        /// <summary>
        /// This public indexer hides the base one, so even typed callers get null rather than
        /// KeyNotFoundException.
        /// </summary>
        public object this[object key] {
            get {
                object value = null;
                base.TryGetValue(key, out value);
                return value;
            }
            set {
                base [key]=value;
            }
        }
        /// <summary>
        /// Going through the IDictionary version makes foreach over a Hashtable yield
        /// DictionaryEntry items.
        /// </summary>
        public System.Collections.IDictionaryEnumerator GetEnumerator () 
		{
            return ((System.Collections.IDictionary)this).GetEnumerator ();
        }

        [Serializable]
		public struct HashtableEnumerator : IDisposable, IEnumerator, IEnumerator<DictionaryEntry>, IDictionaryEnumerator
		{
			/// <summary>
			/// The field is not readonly, so MoveNext advances this stored enumerator rather than a
			/// defensive copy.
			/// </summary>
			private Dictionary<object, object>.Enumerator CurrentImpl;
			public HashtableEnumerator(Dictionary<object, object>.Enumerator wrap)
			{
				CurrentImpl = wrap;
			}

			DictionaryEntry IEnumerator<DictionaryEntry>.Current
			{
				get { return Entry; }
			}

			public object Current
			{
				get { return Entry; }
			}

			public void Reset()
			{
				CurrentImpl.Dispose();
			}

			public bool MoveNext()
			{
				return CurrentImpl.MoveNext();
			}

			public void Dispose()
			{
				CurrentImpl.Dispose();
			}

			public object Key
			{
				get { return CurrentImpl.Current.Key; }
			}

			public object Value
			{
				get { return CurrentImpl.Current.Value; }
			}

			/// <summary>
			/// A new entry is built from Current on every read, so it is only meaningful after
			/// MoveNext has returned true.
			/// </summary>
			public DictionaryEntry Entry
			{
				get { return new DictionaryEntry(CurrentImpl.Current.Key, CurrentImpl.Current.Value); }
			}

			public static implicit operator DictionaryEntry(HashtableEnumerator he)
			{
				return he.Entry;
			}
		}
	}
}
