/*
 * Parses an INI-style text stream one line at a time. Each ReadField call peeks at the next
 * character and hands off to one of four paths: a section-header reader, a name/value reader, a
 * comment reader, or a blank-line skip. The result goes into shared StringBuilders that Name,
 * GetLineText and GetQuotedText read until the next call flushes them. GetTokenKind tells which
 * kind of line was read, and ReadRecord and ReadLine3 loop over ReadField to skip ahead to the
 * next header or the next key line. Every character consumed passes through OvmKsgZoMK, so the
 * line and column counts stay in step with the input.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        /// <summary>
        /// Holds one entry as a name, a text, an EntryKind and a suffix; the only constructor sets
        /// all four, so the field initializers below never survive construction, and null arguments
        /// are stored as given.
        /// </summary>
        internal class SectionEntry
        {
            private EntryKind kind = EntryKind.Value;
            private string label = "";
            private string text = "";
            private string suffix;

            public string Name
            {
                [MethodImpl(MethodImplOptions.NoInlining)] get { return label; }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected internal SectionEntry(string name, string value, EntryKind entryKind, string entrySuffix)
            {
                label = name;
                text = value;
                kind = entryKind;
                suffix = entrySuffix;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public EntryKind GetKind() { return kind; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public void SetKind(EntryKind value) { kind = value; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public String GetText() { return text; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public void SetText(String value) { text = value; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public string GetSuffix() { return suffix; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public void SetSuffix(string value) { suffix = value; }
        }
        internal partial class ConfigSource : IDisposable
        {
            /// <summary>
            /// Position of the next unread character, both counted from 1; only OvmKsgZoMK changes
            /// them.
            /// </summary>
            private int lineNumber = 1;
            private int columnNumber = 1;
            /// <summary>
            /// Kind of the last line read: EndOfRecord for a section header, EndOfLine for a key
            /// line, and Value (set by FlushBuffers) for comment and blank lines.
            /// </summary>
            private EntryKind tokenKind = EntryKind.Value;
            private TextReader reader;
            private bool trimFields;
            /// <summary>
            /// fieldBuffer holds the section name or key, lineBuffer the value, and quotedBuffer
            /// the comment text without its leading ';'; all three are emptied at the start of each
            /// ReadField.
            /// </summary>
            private StringBuilder fieldBuffer = new StringBuilder();
            private StringBuilder lineBuffer = new StringBuilder();
            private StringBuilder quotedBuffer = new StringBuilder();
            private ParseState parseState = ParseState.Initial;
            /// <summary>
            /// True only when the current line carried a comment, so GetQuotedText can tell no
            /// comment (null) from an empty one ("").
            /// </summary>
            private bool isQuoted;
            private bool isDisposed;
            private bool endOfRecord;
            private bool isNewRecord = true;
            /// <summary>
            /// A ';' starts a comment, whether on its own line or after a header or value, and it
            /// also ends a value, so values cannot contain ';'.
            /// </summary>
            private char[] fieldSeparator = new Char[] { ';' };
            private char[] keyValueSeparators = new Char[] { '=' };

            public String Name
            {
                [MethodImpl(MethodImplOptions.NoInlining)] get { return fieldBuffer.ToString(); }
            }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public string GetLineText() { return lineBuffer.ToString(); }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public EntryKind GetTokenKind() { return tokenKind; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public string GetQuotedText() { return isQuoted ? quotedBuffer.ToString() : null; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public int GetLineNumber() { return lineNumber; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public int GetColumnNumber() { return columnNumber; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public bool GetTrimFields() { return trimFields; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public void SetTrimFields(bool value) { trimFields = value; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public ParseState GetParseState() { return parseState; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public bool GetEndOfRecord() { return endOfRecord; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public void SetEndOfRecord(bool value) { endOfRecord = value; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public bool GetIsNewRecord() { return isNewRecord; }
            [MethodImpl(MethodImplOptions.NoInlining)] [SpecialName]
            public void SetIsNewRecord(bool value) { isNewRecord = value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ConfigSource(String path)
            {
                // The StreamReader opened here belongs to this object and is closed by Close2 or
                // Dispose.
                reader = new StreamReader(path);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ConfigSource(TextReader textReader)
            {
                // The given reader is closed by Close2 or Dispose as well, so the caller should
                // not go on using it afterwards.
                reader = textReader;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool ReadField()
            {
                parseState = ParseState.Reading;
                return ReadQuotedField();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool ReadRecord()
            {
                // Reads and discards lines until a section header has been consumed; on true, Name
                // holds that header's name, and false means the input ended first.
                bool result;
                do
                {
                    result = ReadField();
                }
                while (result && tokenKind != EntryKind.EndOfRecord);
                return result;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool ReadLine3()
            {
                // Skips comment and blank lines, returns true after a key line with Name and
                // GetLineText set, and returns false at end of input or when a section header was
                // read instead; that header is already consumed, so callers inspect Name and
                // GetTokenKind rather than reading again.
                while (true)
                {
                    bool result = ReadField();
                    if (tokenKind == EntryKind.EndOfRecord)
                    {
                        return false;
                    }
                    if (tokenKind == EntryKind.EndOfLine || !result)
                    {
                        return result;
                    }
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Close2()
            {
                // Emptying the buffers first means Name, GetLineText and GetQuotedText return
                // empty or null after closing.
                FlushBuffers();
                parseState = ParseState.Closed;
                if (reader != null)
                {
                    reader.Close();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                Dispose(true);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Char[] GetEmptyChars() { return new Char[0]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetChars(Char[] chars) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Char[] GetKeyValueSeparators()
            {
                // Returns a copy so that changes by the caller do not reach the parser.
                Char[] copy = new Char[keyValueSeparators.Length];
                Array.Copy(keyValueSeparators, 0, copy, 0, keyValueSeparators.Length);
                return copy;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetKeyValueSeparators(Char[] separators)
            {
                // A null array throws NullReferenceException here; a non-empty array is stored
                // itself, not copied, so later edits by the caller change which characters split
                // name from value.
                if (separators.Length < 1)
                {
                    throw new ArgumentException((string)BFohENFawupDhlJ7DLc(26028));
                }
                keyValueSeparators = separators;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual void Dispose(Boolean disposing)
            {
                // Makes repeated Dispose calls close the reader only once.
                if (isDisposed)
                {
                    return;
                }
                reader.Close();
                isDisposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void FlushBuffers()
            {
                fieldBuffer.Remove(0, fieldBuffer.Length);
                lineBuffer.Remove(0, lineBuffer.Length);
                quotedBuffer.Remove(0, quotedBuffer.Length);
                tokenKind = EntryKind.Value;
                isQuoted = false;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool ReadQuotedField()
            {
                // Peeks rather than reads, so the branch chosen below still sees the line's first
                // character, such as '[' or the key's first letter.
                int ch = UIYKMw8lbD();
                FlushBuffers();
                // A line starting with ';' is a whole-line comment: the ';' is consumed and the
                // rest of the line goes to GetQuotedText.
                if (MviK9Od15v(ch))
                {
                    tokenKind = EntryKind.Value;
                    OvmKsgZoMK();
                    SpRKEBkQgO();
                    return true;
                }
                switch (ch)
                {
                    case -1:
                        parseState = ParseState.EndOfFile;
                        return false;
                    // Leading tab, CR or space is skipped and the line is dispatched again, so "
                    // key=1" parses as a key line; the inner result is not passed on, so this
                    // returns true even if only whitespace was left, and the next call returns
                    // false.
                    case 9:
                    case 13:
                    case 32:
                        PQEK4DPHa4();
                        ReadQuotedField();
                        return true;
                    // A bare line feed is a blank line: tokenKind stays Value and Name is empty.
                    case 10:
                        OvmKsgZoMK();
                        return true;
                    case '[':
                        nReKSgcnMi();
                        return true;
                    default:
                        yurK2ERvPP();
                        return true;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int UIYKMw8lbD()
            {
                return reader.Peek();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool MviK9Od15v(int ch)
            {
                return Array.IndexOf(fieldSeparator, (char)ch) >= 0;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int OvmKsgZoMK()
            {
                int ch = reader.Read();
                if (ch == 10)
                {
                    lineNumber++;
                    columnNumber = 1;
                }
                else
                {
                    columnNumber++;
                }
                return ch;
            }
            /// <summary>
            /// Reads the rest of the line, line feed included, as the comment text.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SpRKEBkQgO()
            {
                isQuoted = true;
                int ch = OvmKsgZoMK();
                while (ch != -1 && ch != 10)
                {
                    // Drops CR so that comments from CRLF files carry no trailing '\r'.
                    if (ch != 13)
                    {
                        quotedBuffer.Append((char)ch);
                    }
                    ch = OvmKsgZoMK();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void PQEK4DPHa4()
            {
                // Skips tab, CR and space but stops at a line feed, so a line end is never passed
                // over here.
                while (UIYKMw8lbD() == 9 || UIYKMw8lbD() == 13 || UIYKMw8lbD() == 32)
                {
                    OvmKsgZoMK();
                }
            }
            /// <summary>
            /// Reads a "[name]" header into Name, then a comment after it, up to the end of the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void nReKSgcnMi()
            {
                tokenKind = EntryKind.EndOfRecord;
                OvmKsgZoMK();
                // The name is stored untrimmed: "[ main ] ; x" gives Name " main " and comment "
                // x". Without a ']' the name runs to the end of the line, so "[main" gives "main".
                while (UIYKMw8lbD() != -1 && UIYKMw8lbD() != 10 && UIYKMw8lbD() != ']')
                {
                    fieldBuffer.Append((char)OvmKsgZoMK());
                }
                if (UIYKMw8lbD() == ']')
                {
                    OvmKsgZoMK();
                }
                ReadLineEnd();
            }
            /// <summary>
            /// Reads "name = value" into Name and GetLineText, both trimmed, then a comment after it,
            /// up to the end of the line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void yurK2ERvPP()
            {
                tokenKind = EntryKind.EndOfLine;
                // Example: "port = 80 ; web" reads "port " up to '=', consumes '=', reads " 80 "
                // up to ';', then trims to Name "port" and value "80", and ReadLineEnd takes "
                // web" as the comment. Only the first separator splits, so "a=b=c" gives value
                // "b=c", and a line with no separator, such as "flag", gives an empty value.
                while (UIYKMw8lbD() != -1 && UIYKMw8lbD() != 10 && !MviK9Od15v(UIYKMw8lbD())
                    && Array.IndexOf(keyValueSeparators, (char)UIYKMw8lbD()) < 0)
                {
                    fieldBuffer.Append((char)OvmKsgZoMK());
                }
                if (Array.IndexOf(keyValueSeparators, (char)UIYKMw8lbD()) >= 0)
                {
                    OvmKsgZoMK();
                    while (UIYKMw8lbD() != -1 && UIYKMw8lbD() != 10 && !MviK9Od15v(UIYKMw8lbD()))
                    {
                        lineBuffer.Append((char)OvmKsgZoMK());
                    }
                }
                // Trim also removes the CR left before the line feed in CRLF files.
                string name = fieldBuffer.ToString().Trim();
                string value = lineBuffer.ToString().Trim();
                fieldBuffer.Remove(0, fieldBuffer.Length).Append(name);
                lineBuffer.Remove(0, lineBuffer.Length).Append(value);
                ReadLineEnd();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ReadLineEnd()
            {
                // After the whitespace, a ';' starts a trailing comment that is read up to and
                // including the line feed.
                PQEK4DPHa4();
                if (MviK9Od15v(UIYKMw8lbD()))
                {
                    OvmKsgZoMK();
                    SpRKEBkQgO();
                    return;
                }
                // Any other text up to the line feed is discarded, so "[a] junk" yields only the
                // header "a".
                int ch = OvmKsgZoMK();
                while (ch != -1 && ch != 10)
                {
                    ch = OvmKsgZoMK();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BFohENFawupDhlJ7DLc(int id)
            {
                // Looks up a string by its number in ResourceStrings.StringTable and returns it as
                // an object.
                return ResourceStrings.StringTable.GetString(id);
            }
        }
        internal enum EntryKind
        {
            Value,
            Comment,
            EndOfRecord,
            EndOfLine,
            // A stored key is the Value line that WriteTo writes, and an Empty entry (a comment or
            // a blank line) is the Comment line it writes.
            Key = Value,
            Empty = Comment
        }
        /// <summary>
        /// Initial before the first read, Reading during each ReadField, EndOfFile once the peeked
        /// character is -1, and Closed after Close2; Dispose does not change it.
        /// </summary>
        internal enum ParseState
        {
            Initial,
            Reading,
            EndOfFile,
            Closed
        }
    }
}
