/*
 * Keeps key-value pairs in a dictionary for lookup and a linked list ordered from most to least
 * recently used, each dictionary entry pointing at its list node.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Core.Utils
{
    /// <summary>
    /// A bounded cache: once it holds more than maxSize entries, the least recently used ones are
    /// dropped until size entries are left.
    /// </summary>
    public class LruCacheHelper<K, V>
    {
        private readonly int m_Size;
        private readonly int m_MaxSize;
        private readonly Dictionary<K, LinkedListNode<KeyValuePair<K, V>>> m_Map = new Dictionary<K, LinkedListNode<KeyValuePair<K, V>>>();
        private readonly LinkedList<KeyValuePair<K, V>> m_List = new LinkedList<KeyValuePair<K, V>>();

        public LruCacheHelper(int size, int maxSize)
        {
            m_Size = size;
            m_MaxSize = maxSize;
        }

        public V Get(K key)
        {
            LinkedListNode<KeyValuePair<K, V>> node;
            if (!m_Map.TryGetValue(key, out node))
                return default(V);
            // A hit moves the node to the front; a miss returns default(V), which cannot be told
            // apart from a stored default.
            m_List.Remove(node);
            m_List.AddFirst(node);
            return node.Value.Value;
        }

        public void Add(K key, V value)
        {
            LinkedListNode<KeyValuePair<K, V>> node;
            if (m_Map.TryGetValue(key, out node))
                m_List.Remove(node);
            m_Map[key] = m_List.AddFirst(new KeyValuePair<K, V>(key, value));
            // Trimming starts only past maxSize and then cuts down to size: with size 8 and
            // maxSize 10, the 11th entry drops the three oldest.
            if (m_List.Count <= m_MaxSize)
                return;
            while (m_List.Count > m_Size)
            {
                m_Map.Remove(m_List.Last.Value.Key);
                m_List.RemoveLast();
            }
        }

        public void Clear()
        {
            m_Map.Clear();
            m_List.Clear();
        }
    }
}
