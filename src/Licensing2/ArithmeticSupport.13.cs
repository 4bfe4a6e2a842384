/*
 * Keeps key/value pairs in insertion order by storing every pair twice: once in a Hashtable for
 * key lookup and once in an ArrayList of DictionaryEntry values that fixes order and position.
 * Add, Insert2, Remove, RemoveAt2 and Clear change both stores so they hold the same keys.
 * Contains and CopyTo read only the Hashtable, while the enumerators walk the ArrayList from first
 * to last. OrderedDictionaryEnumerator moves a cursor over that same ArrayList reference, starting
 * just before the first item. ConfigContext is a plain holder of public fields with no behavior.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        internal sealed partial class ObjectDictionary : System.Collections.IDictionary, System.Collections.ICollection, System.Collections.IEnumerable
        {
            /// <summary>
            /// HashAdd runs first because Hashtable.Add throws ArgumentException on a duplicate key
            /// and ArgumentNullException on a null key. The list is appended only once the key has
            /// been accepted, so a rejected key leaves both stores unchanged.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Add(object e, object o)
            {
                HashAdd(dictionary, e, o); ListAdd(entries, new System.Collections.DictionaryEntry(e, o));
            }

            /// <summary>
            /// Returns the instance itself, so callers that lock on SyncRoot lock the whole
            /// dictionary object.
            /// </summary>
            public object SyncRoot { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return this; } }
            /// <summary>
            /// Empties both stores together. Clearing only one would make Contains and enumeration
            /// disagree about what the dictionary holds.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Clear()
            {
                HashClear(dictionary); ListClear(entries);
            }

            /// <summary>
            /// Answers from the Hashtable in expected constant time, rather than through the linear
            /// IndexOfKey scan.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool Contains(object e)
            {
                return HashContains(dictionary, e);
            }

            /// <summary>
            /// Copies from the Hashtable, so entries land in hash order, not the insertion order
            /// the enumerators give. Each element written is a DictionaryEntry, and the target
            /// needs room starting at index o.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CopyTo(System.Array e, int o)
            {
                HashCopyTo(dictionary, e, o);
            }

            /// <summary>
            /// Same Hashtable copy as CopyTo, but into a typed DictionaryEntry array, so no element
            /// conversion is needed.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CopyTo2(System.Collections.DictionaryEntry[] e, int o)
            {
                HashCopyTo(dictionary, e, o);
            }

            /// <summary>
            /// Position e may equal Count, which appends at the end. Example with three entries:
            /// Insert2(3, k, v) adds k last, while Insert2(4, k, v) throws with resource string
            /// 26530 before either store changes.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Insert2(int e, object o, object t)
            {
                if (e > Count)
                    throw new ArgumentOutOfRangeException((string)GetResourceString(26530));

                // The Hashtable is updated before the list so that a duplicate or null key throws
                // before any list position shifts.
                HashAdd(dictionary, o, t);
                ListInsert(entries, e, new System.Collections.DictionaryEntry(o, t));
            }

            /// <summary>
            /// For a key that is not present, Hashtable.Remove does nothing and IndexOfKey returns
            /// -1, so the call has no effect.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Remove(object e)
            {
                HashRemove(dictionary, e);
                // Locating the list position is a linear scan, so removing by key costs time
                // proportional to the number of entries.
                int index = IndexOfKey(e);
                if (index >= 0)
                    ListRemoveAt(entries, index);
            }

            /// <summary>
            /// Reads the key stored at list position e so the same pair can be dropped from the
            /// Hashtable, then removes that position. Any e of Count or more throws with resource
            /// string 26530 and changes nothing.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RemoveAt2(int e)
            {
                if (e < Count)
                    HashRemove(dictionary, ((System.Collections.DictionaryEntry)ListItem(entries, e)).Key);
                else
                    throw new ArgumentOutOfRangeException((string)GetResourceString(26530));

                // This runs after the Hashtable removal because the key was read from the list
                // entry at e. Removing it first would make that entry unreadable.
                ListRemoveAt(entries, e);
            }

            /// <summary>
            /// Passes the dictionary's own entries list, not a copy, so adding or removing entries
            /// during enumeration shifts which entry the cursor reaches.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public System.Collections.IEnumerator GetEnumerator3()
            {
                return new OrderedDictionaryEnumerator((System.Collections.ArrayList)entries);
            }

            /// <summary>
            /// Explicit IDictionary implementation, reached when the object is used through that
            /// interface. It yields entries in list order.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            System.Collections.IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
            {
                return new OrderedDictionaryEnumerator((System.Collections.ArrayList)entries);
            }

            /// <summary>
            /// Lets foreach over the object as IEnumerable yield boxed DictionaryEntry values in
            /// insertion order.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new OrderedDictionaryEnumerator((System.Collections.ArrayList)entries);
            }

            /// <summary>
            /// Scans from position 0 and returns the first index whose stored key Equals e, or -1
            /// if none does. Because the Hashtable rejects duplicate keys, at most one position
            /// normally matches.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private int IndexOfKey(object e)
            {
                int o = 0;

                while (o < ListCount(entries))
                {
                    System.Collections.DictionaryEntry t = (System.Collections.DictionaryEntry)ListItem(entries, o);

                    // Uses the stored key's own Equals rather than the Hashtable's comparer. The
                    // stored key cannot be null, because Hashtable.Add refuses null keys before
                    // anything reaches the list.
                    if (t.Key.Equals(e))
                        return o;

                    o++;
                }

                return -1;
            }

            /// <summary>
            /// Both stores start empty here. Every public member dereferences them, so they must
            /// exist before any other call.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ObjectDictionary()
            {
                // The startup hook runs before either store exists.
                InvokeStartupHook(); dictionary = new System.Collections.Hashtable(); entries = new System.Collections.ArrayList();
            }

            /// <summary>
            /// Runs once for the type, before the first instance is created or any static member is
            /// used.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static ObjectDictionary()
            {
                RunStaticInit();
            }

            /// <summary>
            /// The helpers below take the stores typed as object and cast them. Passing anything
            /// but the expected ArrayList or Hashtable throws InvalidCastException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ListCount(object e)
            {
                return ((System.Collections.ArrayList)e).Count;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue()
            {
                return true;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse()
            {
                return false;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ListItem(object e, int o)
            {
                return ((System.Collections.ArrayList)e)[o];
            }

            /// <summary>
            /// Looks up a message by numeric id in ResourceStrings.StringTable. Both range checks
            /// in this class use id 26530.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int e)
            {
                return ResourceStrings.StringTable.GetString(e);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetListItem(object e, int o, object t)
            {
                ((System.Collections.ArrayList)e)[o] = t;
            }

            /// <summary>
            /// Unlike HashAdd, the indexer setter adds a new key or replaces an existing value
            /// without throwing. It touches only the Hashtable, leaving the list as it was.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetHashValue(object e, object o, object t)
            {
                ((System.Collections.Hashtable)e)[o] = t;
            }

            /// <summary>
            /// The Hashtable indexer returns null for a missing key instead of throwing, so null
            /// can mean either that the key is absent or that a null value is stored.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetHashValue(object e, object o)
            {
                return ((System.Collections.Hashtable)e)[o];
            }

            /// <summary>
            /// Tests only for keys, not values.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool HashContains(object e, object o)
            {
                return ((System.Collections.Hashtable)e).Contains(o);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ListAdd(object e, object o)
            {
                return ((System.Collections.ArrayList)e).Add(o);
            }

            /// <summary>
            /// Throws for a key that is already present or null, which is what lets Add and Insert2
            /// stop before touching the list.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void HashAdd(object e, object o, object t)
            {
                ((System.Collections.Hashtable)e).Add(o, t);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void HashClear(object e)
            {
                ((System.Collections.Hashtable)e).Clear();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ListClear(object e)
            {
                ((System.Collections.ArrayList)e).Clear();
            }

            /// <summary>
            /// The target must be one-dimensional and have enough space from index t. Each element
            /// written is a DictionaryEntry.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void HashCopyTo(object e, object o, int t)
            {
                ((System.Collections.Hashtable)e).CopyTo((System.Array)o, t);
            }

            /// <summary>
            /// Index o may equal the current count to append. Entries at o and after move up by
            /// one.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ListInsert(object e, int o, object t)
            {
                ((System.Collections.ArrayList)e).Insert(o, t);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void HashRemove(object e, object o)
            {
                ((System.Collections.Hashtable)e).Remove(o);
            }

            /// <summary>
            /// Later entries move down by one, so positions held by callers after this point refer
            /// to different pairs.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ListRemoveAt(object e, int o)
            {
                ((System.Collections.ArrayList)e).RemoveAt(o);
            }

            /// <summary>
            /// Called at the start of the instance constructor, before the stores are created.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InvokeStartupHook()
            {
                Startup.ComponentInitializer.Initialize();
            }

            /// <summary>
            /// Called from the static constructor, so it runs once for the type.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RunStaticInit()
            {
                StaticInitializer.StaticInitializer.Run();
            }
        }

        internal sealed partial class OrderedDictionaryEnumerator : System.Collections.IDictionaryEnumerator, System.Collections.IEnumerator
        {
            /// <summary>
            /// A value of -1 means the cursor is before the first entry, and any value of the list
            /// count or more means it is past the end. Only positions 0 through Count-1 can be
            /// read.
            /// </summary>
            private int position;
            /// <summary>
            /// Holds the same ArrayList the dictionary uses for ordering, typed as object and cast
            /// on each access.
            /// </summary>
            private object list;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal OrderedDictionaryEnumerator(System.Collections.ArrayList e)
            {
                // The startup hook runs before the cursor and list are set.
                InvokeEnumStartupHook();
                // Starts before the first entry, so MoveNext must be called before Current can be
                // read.
                position = -1;
                list = e;
            }

            object System.Collections.IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    // Reading before the first MoveNext or after MoveNext has returned false
                    // throws. Example with two entries: MoveNext moves position to 0 (true), then
                    // 1 (true), then 2 (false), and Current at 2 throws.
                    if (position < 0 || position >= GetListCount(list))
                        throw new System.InvalidOperationException();

                    return GetListItem(list, position);
                }
            }

            /// <summary>
            /// Uses the same bounds check as Current, then casts the list item to DictionaryEntry.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public System.Collections.DictionaryEntry GetEntry()
            {
                if (position < 0 || position >= GetListCount(list))
                    throw new System.InvalidOperationException();

                return (System.Collections.DictionaryEntry)GetListItem(list, position);
            }

            /// <summary>
            /// Entry, Key and Value each go through GetEntry, so each read repeats the bounds check
            /// against the current list count.
            /// </summary>
            public System.Collections.DictionaryEntry Entry { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetEntry(); } }
            public object Key { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Entry.Key; } }
            public object Value { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Entry.Value; } }
            /// <summary>
            /// The count is read fresh on every call, so entries appended during enumeration are
            /// still visited. Past the end, position keeps increasing and every call returns false.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                position++; if (position >= GetListCount(list))
                    return false; return true;
            }

            /// <summary>
            /// Returns the cursor to before the first entry, so the next MoveNext starts again at
            /// position 0.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Reset()
            {
                position = -1;
            }

            /// <summary>
            /// Runs once for the enumerator type, before its first use.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static OrderedDictionaryEnumerator()
            {
                RunEnumeratorStaticInit();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InvokeEnumStartupHook()
            {
                Startup.ComponentInitializer.Initialize();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsAlwaysTrue()
            {
                return true;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsAlwaysFalse()
            {
                return false;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetListCount(object e)
            {
                return ((System.Collections.ArrayList)e).Count;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetListItem(object e, int o)
            {
                return ((System.Collections.ArrayList)e)[o];
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void RunEnumeratorStaticInit()
            {
                StaticInitializer.StaticInitializer.Run();
            }
        }

        internal sealed partial class ConfigContext
        {
            /// <summary>
            /// ConfigContext only holds values. Every field is public except Handle and Data, and
            /// each keeps its language default until assigned: false, 0, null, an empty Color or
            /// DateTime.MinValue.
            /// </summary>
            public bool IsEnabled2, IsLoaded, IsChecked2, IsEnabled, IsDirty2, IsVisible, IsSelected2, IsHidden2, IsLocked2, IsSelected, IsMarked, IsDirty, IsCancelled, IsFocused, IsPaused, IsRetrying, IsSuspended, IsRequired2, IsValid, IsModified, IsInitialized, IsHovered, IsActive, IsConnected, IsReady, IsBusy, IsSorted2, IsFiltered, IsReadOnly, IsAscending, IsSearching, IsCollapsed, IsWrapped2, IsMultiline2, IsBorderVisible, IsShadowed, IsRounded, IsBold, IsItalic, IsUnderlined, IsChecked, IsEditable, IsUnderlined2, IsSorted, IsGrouped, IsExpanded, IsDefault, IsOpaque, CacheEnabled, IsRequired, IsMultiline, IsWrapped, IsResizable, IsMovable;
            public int Priority, Columns, SelectedIndex, Rows, Spacing, Margin, Padding, Version;
            public object ContentKey, Name2, Description, Label2, Tooltip, Caption, Prefix2, Prefix, Suffix, Hint, Separator, Footer, Header, Watermark, Placeholder, Icon, Language, Footnote, Note, Badge, Overlay, Title, Tagline, Subtitle, Glyph, Summary, Buffer, Label, Properties;
            internal object Handle;
            public System.Drawing.Color AccentColor, BorderColor;
            public bool IsTransparent, IsLocked, IsHidden, IsAnimated, Secure, Trace, Compressed, IsSelectable;
            public System.DateTime CreatedAt, CreatedOn;
            /// <summary>
            /// Both fields are typed as Licensing.TrialLimit, from the Licensing namespace rather
            /// than Licensing2.
            /// </summary>
            public Licensing.TrialLimit Alignment, Entry;
            public bool IsAutoSize, Dirty, IsRecording, Hidden;
            /// <summary>
            /// Internal like Handle, so it is visible only inside this assembly.
            /// </summary>
            internal object Data;
        }
    }
}
