// Stand-in for the Il2Cpp interop libraries (Il2CppInterop, formerly UnhollowerBaseLib) and the
// Il2CppSystem collections: the managed proxies that the plug-ins see of the game's IL2CPP objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        public Il2CppObjectBase()
        {
        }

        /// <summary>
        /// The pointer is ignored here, while the real base class keeps it as the handle of the
        /// native IL2CPP object.
        /// </summary>
        public Il2CppObjectBase(IntPtr pointer)
        {
        }

        /// <summary>The object as T when it is one, else null.</summary>
        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector
    {
        private static readonly HashSet<Type> _registered = new HashSet<Type>();

        /// <summary>
        /// This only records the type for AddComponent's check, whereas the real call builds an
        /// IL2CPP class for it.
        /// </summary>
        public static void RegisterTypeInIl2Cpp<T>() where T : class => _registered.Add(typeof(T));

        internal static bool IsRegistered(Type type) => _registered.Contains(type);
    }
}

namespace UnhollowerBaseLib
{
    public class Il2CppStringArray : IEnumerable<string>
    {
        private readonly string[] _items;

        public Il2CppStringArray(string[] items) => _items = (string[])items.Clone();

        public int Length => _items.Length;

        public string this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class KeyValuePair<TKey, TValue>
    {
        public KeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }
        public TValue Value { get; }
    }

    public class Dictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly System.Collections.Generic.Dictionary<TKey, TValue> _items = new System.Collections.Generic.Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get => _items[key];
            set => _items[key] = value;
        }

        public int Count => _items.Count;

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (var pair in _items)
                yield return new KeyValuePair<TKey, TValue>(pair.Key, pair.Value);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
