/*
 * Keeps key/value pairs in a plain list that preserves insertion order and allows duplicate keys.
 * Its lookups compare keys by their lowercase string form rather than by equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeTix.DynamicUtils
{
    public class DictionaryA<T, U> : ICloneable
    {
        public List<KeyValuePair<T, U>> Items { get; set; }
        public DictionaryA()
        {
            Items = new List<KeyValuePair<T, U>>();
        }
        public void Add(T key, U value)
        {
            Items.Add(new KeyValuePair<T, U>(key, value));
        }
        public void Add(DictionaryA<T, U> dicationary)
        {
            Items.AddRange(dicationary.Items);
        }
        public bool ContainsKey(T key)
        {
            // Compares the lowercase ToString of each stored key with that of the argument, so
            // "Name" and "name" match; a null key throws when ToString is called.
            return Items.Any(p => p.Key.ToString().ToLower().Equals(key.ToString().ToLower()));
        }
        public void Clear()
        {
            Items.Clear();
        }
        public List<KeyValuePair<T, U>> GetValuesOrDefault(T key)
        {
            // Case-insensitive substring match, so key "id" returns "Id", "order.Id" and "Width";
            // no match gives an empty list, not null.
            var list = Items.Where(p => p.Key.ToString().ToLower().Contains(key.ToString().ToLower()));

            return list.ToList();
        }

        public object Clone()

        {
            // MemberwiseClone copies the Items reference, so the clone and the original share one
            // list.
            return this.MemberwiseClone();
        }
    }
}
