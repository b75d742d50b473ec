/*
 * Defines a contract for a string-keyed cache of arbitrary objects, with single removal and full
 * clearing.
 */
using System.Runtime.Caching;

namespace RalvoRa
{
    public interface IGlobalCachingProvider
    {
        void AddItem(string key, object value);
        object GetItem(string key);

        void RemoveItem(string key);

        void RemoveAllItem();
    }
}
