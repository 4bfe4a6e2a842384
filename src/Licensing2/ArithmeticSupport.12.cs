/*
 * Writes a sectioned, line-based text format to a TextWriter, one line for each write call:
 * section headers, key/value lines under a section, and free lines that start with the delimiter
 * character. A TextEncodingInfo state controls which calls are allowed. It moves from Start to
 * Header on a blank or field line, to Section once a section header is written, and to Closed in
 * Close3. Key/value writes throw until a section has been written, and every Write method throws
 * after Close3. Each line passes through WriteLine, which appends the footer, and then EmitLine,
 * which puts the buffer contents in front before writing. The static helpers each wrap one
 * framework call (concatenation, StringBuilder, writer and stream operations), and the instance
 * methods go through them.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
namespace Licensing2
{
    sealed partial class ArithmeticSupport
    {
        internal partial class IniWriter : IDisposable
        {
            /// <summary>
            /// Warmup runs before any field is set. If the writer is a StreamWriter, its underlying
            /// stream is kept in baseStream so that Dispose can close it as well. Any other
            /// TextWriter leaves baseStream null.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public IniWriter(TextWriter e)
            {
                Warmup();
                delimiter = ';';
                commentChar = '=';
                footer = GetString(1356);
                buffer = new StringBuilder();
                writer = e;
                StreamWriter o = (Object)e as StreamWriter;
                if (o != null)
                {
                    baseStream = (Stream)GetBaseStream(o);
                }
            }
            /// <summary>
            /// Closes the wrapped writer and moves the state to Closed, after which every Write
            /// method throws through ThrowIfClosed. It neither closes baseStream nor sets the
            /// disposed flag, so a later Dispose still runs its full body.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Close3()
            {
                CloseWriter(writer);
                encoding = TextEncodingInfo.Closed;
            }
            /// <summary>
            /// Flushes only the wrapped writer and makes no state check of its own.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Flush2()
            {
                FlushWriter(writer);
            }
            /// <summary>
            /// Returns the wrapped writer's own ToString. For a StringWriter, that is the text
            /// written so far.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override String ToString()
            {
                return writer.ToString();
            }
            /// <summary>
            /// Writes string 26412, the name and then string 17694 as one line. Apart from
            /// WriteNamedValue, this is the only call that enters the Section state that key/value
            /// writes need. It can be called again to start further sections.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteSection(String e)
            {
                ThrowIfClosed();
                encoding = TextEncodingInfo.Section;
                WriteLine((String)ConcatThree(GetString(26412), e, GetString(17694)));
            }
            /// <summary>
            /// Writes the same header as WriteSection with a type tag from FormatTypeTag at the
            /// end. A null tag gives exactly the WriteSection line.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteNamedValue(String e, String o)
            {
                ThrowIfClosed();
                encoding = TextEncodingInfo.Section;
                WriteLine((String)ConcatFour(GetString(26412), e, GetString(17694), FormatTypeTag(o)));
            }
            /// <summary>
            /// Needs the Section state. With quoting on, key "port" and value "80" give "port",
            /// string 5342, '=', string 5342, then 80 in double quotes, then the footer.
            /// commentChar holds '=', so here it acts as the separator between key and value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteKeyValue(String e, String o)
            {
                EnsureWritable();
                WriteLine((String)ConcatAll(new Object[] { e, GetString(5342), commentChar, GetString(5342), QuoteValue(o) }));
            }
            /// <summary>
            /// Works like WriteKeyValue but appends the FormatTypeTag result after the value, so a
            /// null t writes the same line as WriteKeyValue.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteTypedKeyValue(String e, String o, String t)
            {
                EnsureWritable();
                WriteLine((String)ConcatAll(new Object[] { e, GetString(5342), commentChar, GetString(5342), QuoteValue(o), FormatTypeTag(t) }));
            }
            /// <summary>
            /// Allowed before any section. The first such call moves Start to Header, which still
            /// blocks key/value writes. The line holds only the buffer contents followed by the
            /// footer.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteBlankLine()
            {
                ThrowIfClosed();
                if (encoding == TextEncodingInfo.Start)
                {
                    encoding = TextEncodingInfo.Header;
                }
                WriteLine("");
            }
            /// <summary>
            /// Writes ';', string 5342 and the text as one line, and writes an empty line when the
            /// text is null. Like WriteBlankLine, it is allowed before any section and never moves
            /// the state to Section.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WriteField(String e)
            {
                ThrowIfClosed();
                if (encoding == TextEncodingInfo.Start)
                {
                    encoding = TextEncodingInfo.Header;
                }
                if (e != null)
                {
                    WriteLine((String)ConcatObjects(delimiter, GetString(5342), e));
                }
                else
                {
                    WriteLine("");
                }
            }
            /// <summary>
            /// Goes through InvokeDispose to the virtual Dispose(true), so an override in a
            /// subclass takes effect.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                InvokeDispose(this, true);
            }
            /// <summary>
            /// The disposed flag turns repeated calls into no-ops. The writer is closed before
            /// baseStream, which lets the writer flush into the stream while the stream is still
            /// open.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected virtual void Dispose(Boolean e)
            {
                if (disposed)
                {
                    return;
                }
                CloseWriter(writer);
                if (baseStream != null)
                {
                    CloseStream(baseStream);
                }
                disposed = true;
                // Only the public Dispose passes true, so only that path suppresses finalization.
                if (e)
                {
                    SuppressFinalizer(this);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private String QuoteValue(String e)
            {
                String o;
                // With leaveOpen set, the value is wrapped in double quotes and quotes inside it
                // are left as they are. A null value becomes two quotes when quoting is on, but
                // reaches StripLineBreaks as null when it is off.
                if (leaveOpen)
                {
                    o = StripLineBreaks((String)ConcatObjects('"', e, '"'));
                }
                else
                {
                    o = StripLineBreaks(e);
                }
                return o;
            }
            /// <summary>
            /// Gate for key/value lines. Start and Header throw with one message, and Section
            /// returns. Closed is already caught by the ThrowIfClosed call, which uses the same
            /// message as the Closed case.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void EnsureWritable()
            {
                ThrowIfClosed();
                switch (encoding)
                {
                    case TextEncodingInfo.Start:
                    case TextEncodingInfo.Header:
                        throw new InvalidOperationException((String)GetString(26418));
                    case TextEncodingInfo.Closed:
                        throw new InvalidOperationException((String)GetString(26480));
                    case TextEncodingInfo.Section:
                        return;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ThrowIfClosed()
            {
                if (encoding == TextEncodingInfo.Closed)
                {
                    throw new InvalidOperationException((String)GetString(26480));
                }
            }
            /// <summary>
            /// Builds the tag as string 5342, ';', string 5342 and the tag. A null tag gives an
            /// empty string, so callers can append the result in every case.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private String FormatTypeTag(String e)
            {
                if (e == null)
                {
                    return "";
                }
                Object[] o = new Object[4];
                o[0] = GetString(5342);
                o[1] = delimiter;
                o[2] = GetString(5342);
                o[3] = e;
                return (String)ConcatAll(o);
            }
            /// <summary>
            /// Puts the current buffer contents in front of the line. The constructor creates
            /// buffer empty, so until something is appended to it, lines are written as given.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void EmitLine(String e)
            {
                WriteText(writer, ConcatPair(buffer.ToString(), e));
            }
            /// <summary>
            /// Every public write ends up here, so each line ends with the footer that the
            /// constructor read from the string table.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void WriteLine(String e)
            {
                EmitLine((String)ConcatPair(e, footer));
            }
            /// <summary>
            /// Removes every occurrence of string 26524. e must not be null, because ReplaceText
            /// calls String.Replace on it directly. The quoting path in QuoteValue never passes
            /// null.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private String StripLineBreaks(String e)
            {
                return (String)ReplaceText(e, GetString(26524), "");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            static IniWriter()
            {
                InitializeStatics();
            }
            /// <summary>
            /// Looks up text by numeric id through Sg2rAh8hw6 and returns it as Object, which
            /// callers cast to String.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object GetString(Int32 e)
            {
                return ResourceStrings.StringTable.Sg2rAh8hw6(e);
            }
            /// <summary>
            /// Each of these static helpers wraps one framework call and casts its Object arguments
            /// to the expected type, so an argument of the wrong type throws InvalidCastException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Int32 GetBufferLength(Object e)
            {
                return ((StringBuilder)e).Length;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object RemoveFromBuffer(Object e, Int32 o, Int32 t)
            {
                return ((StringBuilder)e).Remove(o, t);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object AppendChar(Object e, Char o)
            {
                return ((StringBuilder)e).Append(o);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean AlwaysTrue()
            {
                return true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Boolean AlwaysFalse()
            {
                return false;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void Warmup()
            {
                Startup.ComponentInitializer.ocx0f6Bz2SpB3();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object GetBaseStream(Object e)
            {
                return ((StreamWriter)e).BaseStream;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void CloseWriter(Object e)
            {
                ((TextWriter)e).Close();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void FlushWriter(Object e)
            {
                ((TextWriter)e).Flush();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object ConcatThree(Object e, Object o, Object t)
            {
                return String.Concat((String)e, (String)o, (String)t);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object ConcatFour(Object e, Object o, Object t, Object ac)
            {
                return String.Concat((String)e, (String)o, (String)t, (String)ac);
            }
            /// <summary>
            /// String.Concat(object[]) turns null elements into empty text and chars into
            /// one-character strings. That is how the delimiter and commentChar chars get into the
            /// lines.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object ConcatAll(Object e)
            {
                return String.Concat((Object[])e);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object ConcatObjects(Object e, Object o, Object t)
            {
                return String.Concat(e, o, t);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InvokeDispose(Object e, Boolean o)
            {
                ((IniWriter)e).Dispose(o);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void CloseStream(Object e)
            {
                ((Stream)e).Close();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SuppressFinalizer(Object e)
            {
                GC.SuppressFinalize(e);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object ConcatPair(Object e, Object o)
            {
                return String.Concat((String)e, (String)o);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void WriteText(Object e, Object o)
            {
                ((TextWriter)e).Write((String)o);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Object ReplaceText(Object e, Object o, Object t)
            {
                return ((String)e).Replace((String)o, (String)t);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitializeStatics()
            {
                StaticInitializer.StaticInitializer.kLjw4iIsCLsZtxc4lksN0j();
            }
        }
        /// <summary>
        /// Lifecycle of an IniWriter. Start is the enum's zero value, the one an unassigned field
        /// holds. Header is reached through blank or field lines, Section through a section header,
        /// and Closed through Close3. No shown call moves the state back from Section to Header or
        /// out of Closed.
        /// </summary>
        internal enum TextEncodingInfo
        {
            Start,
            Header,
            Section,
            Closed
        }
    }
}
