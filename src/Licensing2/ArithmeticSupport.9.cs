/*
 * Provides three helper types for the licensing code. ByteEncoding encodes a string as ASCII,
 * passes the bytes through ComputeCrc32Bytes, and joins each resulting byte, formatted with a
 * looked-up format string, into one string; its other members wrap BitConverter, encodings and
 * startup calls. SettingsTable parses an array of text lines with two looked-up regular
 * expressions into a key-to-value Hashtable, where a key may carry its value on the same line or
 * on the next one. CipherStream reads a ConfigSource into loose leading lines plus a list of
 * sections, and writes them back in that order through an IniWriter.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        internal sealed partial class ByteEncoding
        {
            /// <summary>
            /// The bytes formatted here are not the text's own bytes but the value
            /// ComputeCrc32Bytes returns for its ASCII encoding, reached through EncodeWith and
            /// GetEncodedBytes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string ToHexString(object text)
            {
                string result = "";
                // Encoding.ASCII replaces any character outside 0 to 127 with '?' before the bytes
                // are processed, so such characters all give the same input.
                byte[] bytes = (byte[])EncodeWith(text, GetAsciiEncoding());
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte's formatted text is appended in index order, so byte 0 ends up
                    // leftmost in the result.
                    result = (string)ConcatStrings(result, bytes[i].ToString((string)LookupString(24136)));
                }
                return result;
            }

            /// <summary>
            /// Gets the bytes of text with the given Encoding and returns what CopyBytes, and so
            /// ComputeCrc32Bytes, makes of them; text must be a string and encoding an Encoding, or
            /// the casts throw InvalidCastException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] GetEncodedBytes(object text, object encoding)
            {
                byte[] bytes = (byte[])GetStringBytes(encoding, text);
                return (byte[])CopyBytes(bytes);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeLibrary()
            {
                // Forwards to the shared component initializer, the same one SettingsTable and
                // CipherStream call from their constructors.
                Startup.ComponentInitializer.ocx0f6Bz2SpB3();
            }

            /// <summary>
            /// Marked NoInlining, so each call stays a real call that returns the constant.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTrue()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsFalse()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeHost()
            {
                StaticInitializer.StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
            }

            /// <summary>
            /// Returns the four bytes of value in the machine's byte order; on little-endian
            /// hardware 1 becomes 01 00 00 00.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object IntToBytes(int value)
            {
                return BitConverter.GetBytes(value);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static uint ReadUInt32(object bytes, int offset)
            {
                return BitConverter.ToUInt32((byte[])bytes, offset);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void PushValue(uint value)
            {
                // Passes value unchanged to BuildTable.
                BuildTable(value);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object LookupString(int id)
            {
                // Each format string, pattern and default text in this file is fetched by id
                // through this lookup rather than written inline.
                return ResourceStrings.StringTable.Sg2rAh8hw6(id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object UIntToBytes(uint value)
            {
                return BitConverter.GetBytes(value);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetAsciiEncoding()
            {
                return Encoding.ASCII;
            }

            /// <summary>
            /// Takes text first and encoding second, while GetStringBytes takes them the other way
            /// round, so the order matters when editing callers.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object EncodeWith(object text, object encoding)
            {
                return ByteEncoding.GetEncodedBytes(text, encoding);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object first, object second)
            {
                // string.Concat treats a null part as empty, so the accumulating result in
                // ToHexString never becomes null.
                return string.Concat((string)first, (string)second);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetStringBytes(object encoding, object text)
            {
                return ((Encoding)encoding).GetBytes((string)text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object CopyBytes(object bytes)
            {
                // Returns the value ComputeCrc32Bytes produces for bytes, which is what
                // GetEncodedBytes hands back.
                return ComputeCrc32Bytes(bytes);
            }
        }

        internal sealed partial class SettingsTable
        {
            /// <summary>
            /// Hashtable from setting name to value; once a key has a value, later lines with the
            /// same key are ignored, so the first occurrence wins.
            /// </summary>
            private object values;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SettingsTable(string[] lines)
            {
                // Runs the shared initializer first, before the looked-up patterns are built.
                InitializeRuntime();
                values = new Hashtable();
                // Splits each line into at most three parts, and the number of parts picks the
                // case: three means key and value on one line, two means a key whose value is on
                // the next line, one means a bare value line.
                Regex splitter = new Regex((string)LookupText(25786), RegexOptions.Compiled);
                // Applied to each stored value, replacing every match with the text looked up at
                // id 25856.
                Regex unescaper = new Regex((string)LookupText(25818), RegexOptions.Compiled);
                // Holds a key from a two-part line that is still waiting for its value line.
                string pendingKey = null;

                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    string[] parts = (string[])SplitLine(splitter, line, 3);
                    switch (parts.Length)
                    {
                        case 3:
                            // A key still pending when a new key arrives never got a value line,
                            // so it is stored with the default text at id 4336.
                            if (pendingKey != null && !ContainsKey(values, pendingKey))
                            {
                                AddEntry(values, pendingKey, LookupText(4336));
                            }
                            pendingKey = parts[1];
                            // The ContainsKey guard keeps Hashtable.Add from throwing on a
                            // repeated key, and the earlier value is kept.
                            if (!ContainsKey(values, pendingKey))
                            {
                                parts[2] = (string)ReplaceText(unescaper, parts[2], LookupText(25856));
                                AddEntry(values, pendingKey, parts[2]);
                            }
                            // The three-part key already has its value, so nothing is left pending
                            // for the next line.
                            pendingKey = null;
                            break;
                        case 2:
                            if (pendingKey != null && !ContainsKey(values, pendingKey))
                            {
                                AddEntry(values, pendingKey, LookupText(4336));
                            }
                            // This key's value is expected on the following one-part line.
                            pendingKey = parts[1];
                            break;
                        case 1:
                            // Example: a two-part line naming key K, then a one-part line V,
                            // stores K with the unescaped V; another one-part line after that is
                            // dropped because pendingKey is null again.
                            if (pendingKey != null)
                            {
                                if (!ContainsKey(values, pendingKey))
                                {
                                    parts[0] = (string)ReplaceText(unescaper, parts[0], LookupText(25856));
                                    AddEntry(values, pendingKey, parts[0]);
                                }
                                pendingKey = null;
                            }
                            break;
                    }
                }

                // A key on the last two-part line, with no value line after it, still gets the
                // default text.
                if (pendingKey != null && !ContainsKey(values, pendingKey))
                {
                    AddEntry(values, pendingKey, LookupText(4336));
                }
            }

            public string this[string key]
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Returns null for a key that was never read, since the Hashtable indexer
                    // yields null for a missing key instead of throwing.
                    return (string)GetEntry(values, key);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static SettingsTable()
            {
                // Runs the host static initializer once, before the type is first used.
                InitializeHostStatics();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeRuntime()
            {
                Startup.ComponentInitializer.ocx0f6Bz2SpB3();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object LookupText(int id)
            {
                return ResourceStrings.StringTable.Sg2rAh8hw6(id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object SplitLine(object regex, object line, int count)
            {
                // The split stops after count pieces and the rest of the line stays in the last
                // piece, so a value may itself contain separator text.
                return ((Regex)regex).Split((string)line, count);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ContainsKey(object table, object key)
            {
                return ((Hashtable)table).Contains(key);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ReplaceText(object regex, object input, object replacement)
            {
                return ((Regex)regex).Replace((string)input, (string)replacement);
            }

            /// <summary>
            /// Hashtable.Add throws on a duplicate key, so every caller checks ContainsKey first.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void AddEntry(object table, object key, object value)
            {
                ((Hashtable)table).Add(key, value);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetEntry(object table, object key)
            {
                return ((Hashtable)table)[key];
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeHostStatics()
            {
                StaticInitializer.StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
            }
        }

        internal sealed partial class CipherStream
        {
            /// <summary>
            /// SectionList of ConfigWriter sections in the order they were read or added; WriteTo
            /// emits them in this order.
            /// </summary>
            private object sections;

            /// <summary>
            /// ArrayList of text read before the first section header; WriteTo writes it before any
            /// section.
            /// </summary>
            private object lines;

            /// <summary>
            /// Chains to the options overload, which runs the initializer, creates both collections
            /// and parses the reader; the initializer then runs once more here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherStream(TextReader reader) : this(reader, ReadOptions.None)
            {
                sypUsX81rm2Q5XVgrSA();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherStream(TextReader reader, ReadOptions options)
            {
                sypUsX81rm2Q5XVgrSA();
                sections = new SectionList();
                lines = new ArrayList();
                // Both collections are created first because parsing adds sections and loose lines
                // to them, and the whole input is parsed before the constructor returns.
                XlTKYe7Ygb(H5FKZ3esQV(reader, options));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherStream(ConfigSource source)
            {
                sypUsX81rm2Q5XVgrSA();
                sections = new SectionList();
                lines = new ArrayList();
                XlTKYe7Ygb(source);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherStream()
            {
                sypUsX81rm2Q5XVgrSA();
                sections = new SectionList();
                lines = new ArrayList();
            }

            /// <summary>
            /// The stream is wrapped in a StreamReader, which reads UTF-8 by default and detects a
            /// byte-order mark.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherStream(Stream stream) : this(new StreamReader(stream))
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherStream(string path) : this(new ConfigSource(path))
            {
            }

            /// <summary>
            /// Returns the live list, so sections added or changed through it are what WriteTo
            /// writes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SectionList GetSections()
            {
                return (SectionList)sections;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteTo(TextWriter output)
            {
                IniWriter writer = new IniWriter(output);

                // Loose lines come first, each written as one raw field.
                IEnumerator enumerator = (IEnumerator)mhuE5u8f3c0ixRcFKvT(lines);
                try
                {
                    while (Uvego68TBjxiII0BAbV(enumerator))
                    {
                        string line = (string)AHZRkd8q0kwnvluTx0h(enumerator);
                        HfaemH8mMNQDkRmgVIZ(writer, line);
                    }
                }
                finally
                {
                    // The enumerator is disposed only if it implements IDisposable, as a foreach
                    // loop would do.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        TAC0O38Y7adhwWNhpLf(disposable);
                    }
                }

                for (int sectionIndex = 0; sectionIndex < md7C3r8JwdmFAeOs2iR(sections); sectionIndex++)
                {
                    ConfigWriter section = (ConfigWriter)MHCw4K8SrIlw6XIoja3(sections, sectionIndex);
                    // Each section header is written from the section's name and comment, then its
                    // entries in stored order.
                    w8oh6v8bmkVJZFi3vYL(writer, GrsDEQ8N5qXJX7HKoic(section), Q49qsg8PPEVTa5WGHTW(section));

                    for (int entryIndex = 0; entryIndex < q0DmEu8GV1HIcycwxm6(section); entryIndex++)
                    {
                        SectionEntry entry = (SectionEntry)DKvh488iZ0S0xTnRFCj(section, entryIndex);
                        // Value entries write name, text and suffix; comment entries write only
                        // their suffix; any other kind is skipped.
                        switch (wtq00W8WWHHU4qZqXYn(entry))
                        {
                            case EntryKind.Value:
                                ednHJN8Q84lqWb3gTew(writer, r8uhGP8avFfuqQMNmoV(entry), g1UCDT8RHQlsWPnUNvl(entry), Oxuyfl87XA3arG7awF3(entry));
                                break;
                            case EntryKind.Comment:
                                HfaemH8mMNQDkRmgVIZ(writer, Oxuyfl87XA3arG7awF3(entry));
                                break;
                        }
                    }
                }

                // Closes the IniWriter only after all loose lines and sections are written.
                Bc2hr886IV793DuAAi7(writer);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SaveToFile(string path)
            {
                // StreamWriter creates the file or overwrites it and writes UTF-8; the finally
                // block closes it even when WriteTo throws.
                StreamWriter writer = new StreamWriter(path);
                try
                {
                    WriteTo(writer);
                }
                finally
                {
                    NPKTc58txyYQTHeeHUD(writer);
                }
            }

            /// <summary>
            /// Sections added later are written after those already present.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(ConfigWriter section)
            {
                ((SectionList)sections).AddSection(section);
            }

            /// <summary>
            /// Reads the source to its end: comment and blank lines before the first section go to
            /// the loose lines, later ones to the current section, and each header starts a new
            /// section.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void XlTKYe7Ygb(ConfigSource source)
            {
                // Stays null until the first header token, and the default case uses that to send
                // earlier text to the loose lines.
                ConfigWriter section = null;
                while (source.ReadField())
                {
                    switch (source.GetTokenKind())
                    {
                        case EntryKind.EndOfRecord:
                            // An EndOfRecord token is a header: it starts a new section named
                            // after the token, with the token's quoted text as its comment.
                            section = new ConfigWriter(source.Name);
                            section.Comment = source.GetQuotedText();
                            Add(section);
                            break;
                        case EntryKind.EndOfLine:
                            // An EndOfLine token adds a setting to the current section from the
                            // token's name, line text and quoted text.
                            section.SetSettingValue(source.Name, source.GetLineText(), source.GetQuotedText());
                            break;
                        default:
                            if (section == null)
                            {
                                ((ArrayList)lines).Add(source.GetQuotedText());
                            }
                            else
                            {
                                section.AddComment(source.GetQuotedText());
                            }
                            break;
                    }
                }
                // The source is closed after ReadField reports no more fields.
                source.Close2();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static ConfigSource H5FKZ3esQV(TextReader reader, ReadOptions options)
            {
                // None is the only option, so the reader keeps its default separators.
                return new ConfigSource(reader);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void sypUsX81rm2Q5XVgrSA()
            {
                Startup.ComponentInitializer.ocx0f6Bz2SpB3();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object mhuE5u8f3c0ixRcFKvT(object list)
            {
                return ((ArrayList)list).GetEnumerator();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool Uvego68TBjxiII0BAbV(object enumerator)
            {
                return ((IEnumerator)enumerator).MoveNext();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object AHZRkd8q0kwnvluTx0h(object enumerator)
            {
                return ((IEnumerator)enumerator).Current;
            }

            /// <summary>
            /// Writes one raw line; used both for loose lines and for comment entries.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void HfaemH8mMNQDkRmgVIZ(object writer, object text)
            {
                ((IniWriter)writer).WriteField((string)text);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void TAC0O38Y7adhwWNhpLf(object disposable)
            {
                ((IDisposable)disposable).Dispose();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int md7C3r8JwdmFAeOs2iR(object sections)
            {
                return ((SectionList)sections).Count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object MHCw4K8SrIlw6XIoja3(object sections, int index)
            {
                return ((SectionList)sections)[index];
            }

            /// <summary>
            /// Writes a section header from its name and comment.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void w8oh6v8bmkVJZFi3vYL(object writer, object name, object comment)
            {
                ((IniWriter)writer).WriteNamedValue((string)name, (string)comment);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GrsDEQ8N5qXJX7HKoic(object section)
            {
                return ((ConfigWriter)section).Name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Q49qsg8PPEVTa5WGHTW(object section)
            {
                return ((ConfigWriter)section).Comment;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int q0DmEu8GV1HIcycwxm6(object section)
            {
                return ((ConfigWriter)section).ItemCount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object DKvh488iZ0S0xTnRFCj(object section, int index)
            {
                return ((ConfigWriter)section).GetSetting(index);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static EntryKind wtq00W8WWHHU4qZqXYn(object entry)
            {
                return ((SectionEntry)entry).GetKind();
            }

            /// <summary>
            /// Writes one setting line from the entry's name, text and suffix.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ednHJN8Q84lqWb3gTew(object writer, object name, object text, object suffix)
            {
                ((IniWriter)writer).WriteTypedKeyValue((string)name, (string)text, (string)suffix);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object r8uhGP8avFfuqQMNmoV(object entry)
            {
                return ((SectionEntry)entry).Name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object g1UCDT8RHQlsWPnUNvl(object entry)
            {
                return ((SectionEntry)entry).GetText();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Oxuyfl87XA3arG7awF3(object entry)
            {
                return ((SectionEntry)entry).GetSuffix();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void Bc2hr886IV793DuAAi7(object writer)
            {
                ((IniWriter)writer).Close3();
            }

            /// <summary>
            /// Closing the StreamWriter flushes buffered text to the file.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void NPKTc58txyYQTHeeHUD(object writer)
            {
                ((TextWriter)writer).Close();
            }
        }

        /// <summary>
        /// None is the only member, and H5FKZ3esQV does not read the value passed in.
        /// </summary>
        internal enum ReadOptions
        {
            None
        }
    }
}
