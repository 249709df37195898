// Stand-in for Gma.DataStructures.StringSearch.UkkonenTrie (substring search over keys): a plain scan of the keys.
using System.Collections.Generic;

namespace Gma.DataStructures.StringSearch
{
    public class UkkonenTrie<T>
    {
        readonly List<KeyValuePair<string, T>> entries = new List<KeyValuePair<string, T>>();

        public void Add(string key, T value) => entries.Add(new KeyValuePair<string, T>(key, value));

        // The distinct values whose key contains text, in the order they were added.
        public IEnumerable<T> Retrieve(string text)
        {
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, T> entry in entries)
                if (entry.Key.Contains(text) && !found.Contains(entry.Value)) found.Add(entry.Value);
            return found;
        }
    }
}
