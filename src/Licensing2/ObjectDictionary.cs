/*
 * An insertion-ordered dictionary with Object keys that keeps its data in two stores at once. A
 * keyed store in dictionary serves lookups by key, and a list of DictionaryEntry items in entries
 * holds order and gives access by index. Each update writes the same key and value to both stores.
 * Count and the Keys and Values snapshots come from the list, while the indexer's get reads the
 * keyed store.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace Licensing2
{
    sealed partial class ArithmeticSupport
    {
        internal sealed partial class ObjectDictionary : IDictionary, ICollection, IEnumerable
        {
            /// <summary>
            /// Keyed store, read and written through GetHashValue, SetHashValue and HashContains.
            /// It holds the same pairs as entries.
            /// </summary>
            Object dictionary;
            /// <summary>
            /// List of DictionaryEntry items in insertion order. Its positions are the indexes used
            /// by ValueAt and SetEntryAt.
            /// </summary>
            Object entries;
            public Int32 Count
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return ListCount(entries);
                }
            }
            public Boolean IsFixedSize
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return false;
                }
            }
            public Boolean IsReadOnly
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return false;
                }
            }
            /// <summary>
            /// No locking is done, and an update writes the two stores in separate steps.
            /// </summary>
            public Boolean IsSynchronized
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return false;
                }
            }
            /// <summary>
            /// Reads the value by position from the list, not from the keyed store.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
            public Object ValueAt(Int32 e)
            {
                return ((DictionaryEntry)ListItem(entries, e)).Value;
            }
            /// <summary>
            /// Replaces the value at a position and keeps its key, then copies the change into the
            /// keyed store. With entries (a,1),(b,2), SetEntryAt(1, 5) leaves (a,1),(b,5) and b
            /// maps to 5. An index of 2 or -1 throws ArgumentOutOfRangeException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
            public void SetEntryAt(Int32 e, Object o)
            {
                if (e < 0 || e >= Count)
                {
                    throw new ArgumentOutOfRangeException((String)GetResourceString(26530));
                }
                DictionaryEntry ac = (DictionaryEntry)ListItem(entries, e);
                Object t = ac.Key;
                SetListItem(entries, e, new DictionaryEntry(t, o));
                SetHashValue(dictionary, t, o);
            }
            public Object this[Object e]
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return GetHashValue(dictionary, e);
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // A new key goes to Add. An existing key is updated in both stores, and its
                    // list position, found through IndexOfKey, is kept.
                    if (!HashContains(dictionary, e))
                    {
                        Add(e, value);
                        return;
                    }
                    SetHashValue(dictionary, e, value);
                    SetListItem(entries, IndexOfKey(e), new DictionaryEntry(e, value));
                }
            }
            public ICollection Keys
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Builds a new ArrayList in list order on every call, so changing the returned
                    // collection does not change the dictionary.
                    ArrayList e = new ArrayList();
                    for (Int32 o = 0; o < ListCount(entries); o++)
                    {
                        ListAdd(e, ((DictionaryEntry)ListItem(entries, o)).Key);
                    }
                    return e;
                }
            }
            public ICollection Values
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Builds a new ArrayList of values in the same order as Keys, so the two line
                    // up position by position.
                    ArrayList e = new ArrayList();
                    for (Int32 o = 0; o < ListCount(entries); o++)
                    {
                        ListAdd(e, ((DictionaryEntry)ListItem(entries, o)).Value);
                    }
                    return e;
                }
            }
        }
    }
}
