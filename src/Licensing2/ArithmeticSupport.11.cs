/*
 * Models INI-style configuration text as sections of entries and holds the settings for writing
 * them out. ConfigWriter keeps one named section in an ObjectDictionary keyed by setting name.
 * Settings, comments and blank lines are all stored there as SectionEntry objects, told apart by
 * their EntryKind, and comment and blank-line entries get generated keys. SectionList gathers
 * ConfigWriter sections by name and meets ICollection and IEnumerable by passing each call to its
 * own ObjectDictionary. IniWriter holds the writer's indent, leave-open flag, encoding, line-break
 * and comment characters and base stream, and keeps an indent buffer in step with the indent
 * level.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        internal sealed partial class ConfigWriter
        {
            private string name;
            private string comment;
            /// <summary>
            /// Typed as object, so every member casts it to ObjectDictionary; the constructor is
            /// the only place it is created.
            /// </summary>
            private object entries;
            /// <summary>
            /// Starts at 0 and numbers the keys of comment and blank-line entries, so each such
            /// entry gets a key of its own.
            /// </summary>
            private int suffixCounter;
            /// <summary>
            /// Never assigned, so AssignSettingValue gives an existing entry a null suffix.
            /// </summary>
            private object lastValue;

            /// <summary>
            /// The name is stored as given and backs Name, which SectionList.AddSection uses as the
            /// section's key.
            /// </summary>
            public ConfigWriter(string name)
            {
                this.name = name;
                entries = new ObjectDictionary();
            }

            public string Name
            {
                get { return name; }
            }

            public string Comment
            {
                get { return comment; }
                set { comment = value; }
            }

            /// <summary>
            /// Counts every stored entry, comments and blank lines included.
            /// </summary>
            public int ItemCount
            {
                get { return ((ObjectDictionary)entries).Count; }
            }

            /// <summary>
            /// The text stored under the key, or null when the key is missing.
            /// </summary>
            public string GetValue(string key)
            {
                // A missing key yields null here, as ContainsSetting also relies on, so the null
                // check returns null rather than throwing.
                SectionEntry entry = (SectionEntry)((ObjectDictionary)entries)[key];
                return entry == null ? null : entry.GetText();
            }

            public void Add(string key, string value, string comment)
            {
                SetSettingValue(key, value, comment);
            }

            /// <summary>
            /// Gets the <see cref="SectionEntry"/> at the specified index.
            /// </summary>
            public SectionEntry GetSetting(int e)
            {
                // Reads by position rather than key, covering comment and blank-line entries as
                // well as settings.
                return (SectionEntry)((ObjectDictionary)entries).ValueAt(e);
            }
        
            /// <summary>
            /// Converts to stringarray.
            /// </summary>
            public string[] GetSettingNames()
            {
                ArrayList list = default(ArrayList);
                SectionEntry entry = default(SectionEntry);
                int index = default(int);
                string[] result = default(string[]);
                list = new ArrayList();
                // Walks every stored entry by position, from 0 up to the current count.
                for (index = 0; index < ((ObjectDictionary)entries).Count; index++)
                {
                    entry = (SectionEntry)((ObjectDictionary)entries).ValueAt(index);
                    // Comment and blank-line entries are added with EntryKind.Empty and are
                    // skipped here, so two settings plus one comment give ItemCount 3 but a
                    // two-element array.
                    if (entry.GetKind() != EntryKind.Key)
                        continue;
                    list.Add(entry.Name);
                }
                // The array is sized from the filtered list, so an empty section or one holding
                // only comments returns a zero-length array.
                result = new String[list.Count];
                list.CopyTo(result, 0);
                return result;
            }
        
            public bool ContainsSetting(string key)
            {
                // Presence means the indexer returned a non-null entry for the key.
                return !(((ObjectDictionary)entries)[key] == null);
            }
        
            /// <summary>
            /// Sets the data item.
            /// </summary>
            public void SetSettingValue(string key, string value, string comment)
            {
                SectionEntry entry = default(SectionEntry);
                // An existing key is updated in place, so the same SectionEntry object keeps its
                // slot and no duplicate key is added.
                if (ContainsSetting(key))
                {
                    entry = (SectionEntry)(((ObjectDictionary)entries)[key]);
                    entry.SetText(value);
                    // The comment passed in replaces the entry's suffix, even when it is null.
                    entry.SetSuffix(comment);
                }
                else
                {
                    // A new key becomes a Key-kind entry carrying the value and the comment as its
                    // suffix.
                    entry = new SectionEntry(key, value, EntryKind.Key, comment);
                    ((ObjectDictionary)entries).Add(key, entry);
                }
            }
        
            /// <summary>
            /// Sets the data item.
            /// </summary>
            public void AssignSettingValue(string key, string value)
            {
                SectionEntry entry = default(SectionEntry);
                if (ContainsSetting(key))
                {
                    entry = (SectionEntry)(((ObjectDictionary)entries)[key]);
                    entry.SetText(value);
                    // Unlike SetSettingValue, the suffix comes from the lastValue field, not from
                    // a caller argument.
                    entry.SetSuffix((string)lastValue);
                }
                else
                {
                    // A new entry starts with no suffix.
                    entry = new SectionEntry(key, value, EntryKind.Key, null);
                    ((ObjectDictionary)entries).Add(key, entry);
                }
            }

            public void AddComment(string comment)
            {
                string name = default(string);
                SectionEntry entry = default(SectionEntry);
                // The key joins a fixed resource string with the counter, so the first comment
                // gets counter value 0 and the next gets 1.
                name = string.Concat(global::ResourceStrings.StringTable.GetString(26280), suffixCounter);
                entry = new SectionEntry(name, null, EntryKind.Empty, comment);
                ((ObjectDictionary)entries).Add(name, entry);
                // The counter advances only after Add returns, so if Add throws the same number is
                // used again on the next call.
                suffixCounter++;
            }
        
            public void AddBlankLine()
            {
                // A blank line is stored as an Empty-kind entry whose comment is null.
                AddComment(null);
            }
        
            /// <summary>
            /// Remove an item.
            /// </summary>
            public void RemoveSetting(string key)
            {
                // A missing key is ignored, so Remove is called only for a key that is present.
                if (ContainsSetting(key))
                    ((ObjectDictionary)entries).Remove(key);
            }
        }

        /// <summary>
        /// Section container that passes its count, sync root, copying and enumeration straight to
        /// an inner ObjectDictionary.
        /// </summary>
        internal class SectionList : ICollection, IEnumerable
        {
            /// <summary>
            /// Holds sections keyed by section name, and is created in the constructor.
            /// </summary>
            private ObjectDictionary sections;

            public ConfigWriter this[int index]
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Positional lookup, matching ConfigWriter.GetSetting's use of ValueAt.
                    return (ConfigWriter)(sections.ValueAt(index));
                }
            }
        
            public ConfigWriter this[string name]
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Name lookup goes through the dictionary's string-keyed indexer.
                    return (ConfigWriter)(sections[name]);
                }
            }
        
            #region ICollection Members
        
            public int Count
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return (sections.Count);
                }
            }
        
            public object SyncRoot
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return (sections.SyncRoot);
                }
            }

            public bool IsSynchronized
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return (sections.IsSynchronized);
                }
            }

            /// <summary>
            /// Adds the given section, keyed by its name.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddSection(ConfigWriter attribute)
            {
                // Throws ArgumentException with a resource-table message when the dictionary
                // reports it already holds this section.
                if (sections.Contains(attribute))
                    throw new ArgumentException((string)global::ResourceStrings.StringTable.GetString(26300));
                // The section's Name becomes its key, so name lookup and RemoveSection use the
                // same string.
                sections.Add(attribute.Name, attribute);
            }
        
            /// <summary>
            /// Removes the named entry from this object's list of values if it exists.
            /// </summary>
            /// <param name="name">The name of the section to remove.</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RemoveSection(string name)
            {
                // The call goes straight to the dictionary with no presence check first.
                sections.Remove(name);
            }
        
        
            /// <summary>
            /// Copies all our items to the given array at the given index.
            /// </summary>
            /// <param name="array">Where to copy the contents of this object to.</param>
            /// <param name="index">Where to start in the given array.</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CopyTo(Array array, int index)
            {
                sections.CopyTo(array, index);
            }
        
            /// <summary>
            /// Copies all our items to the given typed array at the given index.
            /// </summary>
            /// <param name="array">Where to copy the contents of this object to.</param>
            /// <param name="index">Where to start in the given array.</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void CopyTo(ConfigWriter[] array, int index)
            {
                ((ICollection)sections).CopyTo(array, index);
            }
        
            #endregion
        
            #region IEnumerable Members
        
            /// <returns>The enumerator for the values in this object's collection.</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public IEnumerator GetEnumerator()
            {
                // The enumerator comes from the dictionary's GetEnumerator3 and is cast to the
                // non-generic IEnumerator.
                return (IEnumerator)sections.GetEnumerator3();
            }
        
            #endregion

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SectionList()
            {
                // The dictionary is created here, so every indexer and collection member can use
                // sections without checking for null.
                sections = new ObjectDictionary();
            }
        }

        internal partial class IniWriter : IDisposable
        {
            /// <summary>
            /// Indent level set through SetIndent, which keeps buffer holding that many spaces.
            /// </summary>
            private int indentLevel;
            /// <summary>
            /// In this code it is only stored and returned, through SetLeaveOpen and GetLeaveOpen.
            /// </summary>
            private bool leaveOpen;
            private TextEncodingInfo encoding;
            /// <summary>
            /// Exposed as the line-break character through GetLineBreak and SetLineBreak, as a
            /// single char.
            /// </summary>
            private char delimiter;
            private char commentChar;
            private Stream baseStream;
            private bool disposed;
            private object writer;
            private object footer;
            /// <summary>
            /// Rebuilt by SetIndent to hold one space for each indent level.
            /// </summary>
            private object buffer;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetIndent()
            {
                return indentLevel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetIndent(int e)
            {
                // A negative level throws before any field changes, so the indent and the buffer
                // keep their earlier values.
                if (e < 0)
                    throw new ArgumentException((string)GetString(26354));
                indentLevel = e;
                // The buffer is emptied from index 0 for its current length before it is refilled,
                // so spaces from the last level do not pile up.
                RemoveFromBuffer(buffer, 0, GetBufferLength(buffer));
                // Appends one space per level, so SetIndent(3) leaves three spaces and
                // SetIndent(0) leaves the buffer empty.
                for (int i = 0; i < e; i++)
                {
                    AppendChar(buffer, ' ');
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetLeaveOpen()
            {
                return leaveOpen;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetLeaveOpen(bool e)
            {
                leaveOpen = e;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TextEncodingInfo GetEncoding()
            {
                return encoding;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public char GetLineBreak()
            {
                return delimiter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetLineBreak(char e)
            {
                delimiter = e;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public char GetCommentChar()
            {
                return commentChar;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetCommentChar(char e)
            {
                commentChar = e;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Stream GetBaseStream()
            {
                // Returns the stored stream as it is, with no check that one has been set.
                return (Stream)(baseStream);
            }
        }
    }
}
