using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Generic Dictionary Class to improve .NET Dictionary Class.
    /// </summary>
    /// <typeparam name="TKey">Key</typeparam>
    /// <typeparam name="TValue">Value</typeparam>
    public class COrderdDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        Dictionary<TKey, TValue> m_dict;
        List<TKey> m_keys;
        List<TValue> m_values;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public COrderdDictionary()
        {
            m_dict = new Dictionary<TKey, TValue>();
            m_keys = new List<TKey>();
            m_values = new List<TValue>();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="a_nCapacity">Capacity of dictionary</param>
        public COrderdDictionary(int a_nCapacity)
        {
            m_dict = new Dictionary<TKey, TValue>(a_nCapacity);
            m_keys = new List<TKey>(a_nCapacity);
            m_values = new List<TValue>(a_nCapacity);
        }


        /// <summary>
        /// Adds a key/value pair to the dictionary to the dict and lists.
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public void Add(TKey key, TValue value)
        {
            // The hash add comes first, so a duplicate key throws before the lists are touched and
            // the three stores stay in step.
            m_dict.Add(key, value);
            m_keys.Add(key); 
            m_values.Add(value);
        }

        /// <summary>
        /// Determines whether the dictionary contains a specific key.
        /// </summary>
        /// <param name="key">key to check</param>
        /// <returns>true -  contains the key, otherwise false</returns>
        public bool ContainsKey(TKey key)
        {
            return m_dict.ContainsKey(key);
        }

        /// <summary>
        /// All Keys in the dictionaries.
        /// </summary>
        public ICollection<TKey> Keys
        {
            // Keys come back in insertion order (or Insert position), as read-only views of the
            // live list.
            get { return m_keys.AsReadOnly(); }
        }

        /// <summary>
        /// Removes a key/value from the dictionary and lists.
        /// </summary>
        /// <param name="key">key to remove</param>
        /// <returns>true – if key and values are removed, otherwise false.</returns>
        public bool Remove(TKey key)
        {
            if (!m_dict.ContainsKey(key))
                return false;

            // IndexOf is linear, so removal costs O(n); the index is taken from the key list
            // before anything is removed.
            int nIndex = m_keys.IndexOf(key);
            m_values.RemoveAt(nIndex);
            m_dict.Remove(key);
            m_keys.RemoveAt(nIndex);
            return true;
        }

        /// <summary>
        /// Gets the value for a given key as an ‘out’ parameter.
        /// </summary>
        /// <param name="key">key value</param>
        /// <param name="value">value output</param>
        /// <returns>true – if the key is found, otherwise false.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            value = default(TValue);

            if (m_dict.ContainsKey(key))
            {
                value = m_dict[key];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns all values in the dictionaries as List of values.
        /// </summary>
        public ICollection<TValue> Values
        {
            get { return m_values.AsReadOnly(); }
        }

        /// <summary>
        /// Returns by a key the value pair in the dictionary.
        /// </summary>
        /// <param name="key">key value</param>
        /// <returns>value</returns>
        public TValue this[TKey key]
        {
            get { return m_dict[key]; }

            set
            {
                // Assigning a new key appends it at the end; an existing key keeps its position
                // and only its value changes.
                if (!m_dict.ContainsKey(key))
                {
                    Add(key, value);
                    return;
                }
                m_dict[key] = value;
                int nIndex = m_keys.IndexOf(key);
                m_values[nIndex] = value;
            }
        }

        /// <summary>
        /// Adds key/value pair to the dictionary.
        /// </summary>
        /// <param name="item">key/value pair - item</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value); 
        }

        /// <summary>
        /// Clear – all
        /// </summary>
        public void Clear()
        {
            m_dict.Clear();
            m_keys.Clear();
            m_values.Clear();
        }

        /// <summary>
        /// Determines whether a key/value pair is in the dictionary.
        /// </summary>
        /// <param name="item">item to check</param>
        /// <returns>true – contains that item pair, otherwise false.</returns>
        /// <remarks>Not Supported</remarks>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException(); 
        }

        /// <summary>
        /// Copy array to dictionary
        /// </summary>
        /// <param name="array">values to copy</param>
        /// <param name="arrayIndex">array index copy to</param>
        /// <remarks>Not Supported</remarks>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            throw new NotSupportedException(); 
        }

        /// <summary>
        /// Returns number of key/value elements in the dictionaries.
        /// </summary>
        public int Count
        {
            // Taken from the key list, which always has the same count as the hash and value list.
            get { return m_keys.Count; }
        }

        /// <summary>
        /// ReadOnly dictionary?
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Remove item
        /// </summary>
        /// <param name="item">item to remove</param>
        /// <returns>true -  if removed, otherwise false</returns>
        /// <remarks>Not Supported</remarks>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException(); 
        }

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Enumerator through array.
        /// </summary>
        /// <returns>enumerator</returns>
        /// <remarks>Not Supported</remarks>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Enumerator through dictionary.
        /// </summary>
        /// <returns>IEnumrator through dictionary</returns>
        /// <remarks>Not Supported</remarks>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region methods required for top level save to xml
        /// <summary>
        /// Inserts a value at the specified index.
        /// </summary>
        /// <param name="a_nIndex">index to insert value into</param>
        /// <param name="a_key">key for value</param>
        /// <param name="a_value">value to insert</param>
        internal void Insert(int a_nIndex, TKey a_key, TValue a_value)
        {
            // The hash add runs first, so a duplicate key throws before the lists change; an index
            // out of range throws after the hash add and leaves the stores out of step.
            m_dict.Add(a_key, a_value);
            m_keys.Insert(a_nIndex, a_key);
            m_values.Insert(a_nIndex, a_value);
        }

        /// <summary>
        /// Gets the value at the given index.
        /// </summary>
        /// <param name="a_nIndex">index</param>
        /// <returns>specified value</returns>
        internal TValue GetValueAt(int a_nIndex)
        {
            return m_values[a_nIndex];
        }
        #endregion
    }
}
