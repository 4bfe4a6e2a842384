/*
 * Reads license settings out of a decrypted entry table and applies them to this ConfigContext.
 * DecodePayload copies raw bytes into a stream, passes them through OWeVKIlrmZImWEpA0w9 on a new
 * ArithmeticSupport, wraps the result in a CipherStream and hands it to LoadLicense. LoadLicense
 * picks one ConfigWriter entry and reads each setting by a resolved key, mostly in its own try
 * block. A missing or unparsable setting then falls back to a fixed default instead of stopping
 * the load. Only the entry lookup, the LogMessage call and the non-selectable Data branch sit
 * outside a try, so only their exceptions leave the method.
 */
using System;
using System.IO;
using Licensing;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        internal sealed partial class ConfigContext
        {
            /// <summary>
            /// Fills this context's properties from the entry selected in the table built by
            /// GetEntries; properties assigned before an escaping exception keep their new values.
            /// </summary>
            public void LoadLicense(CipherStream e)
            {
                // This lookup is outside any try, so a failure here leaves every property
                // untouched.
                ConfigWriter o = (ConfigWriter)LookupEntry(GetEntries(e), ResolveConstant(35126));

                try
                {
                    // Dirty is only assigned when the value is present and R8SrurlMZC25mgy3Hlv
                    // gives more than zero for it; otherwise Dirty keeps its earlier value, while
                    // a throwing lookup or parse forces it to false.
                    if (ResolveValue(o, ResolveConstant(33124)) != null
                            && R8SrurlMZC25mgy3Hlv(ResolveValue(o, ResolveConstant(33124))) > 0)
                    {
                        Dirty = ParseBool(ResolveValue(o, ResolveConstant(33124)));
                    }
                }
                catch
                {
                    Dirty = false;
                }

                try
                {
                    // The value is cut by character position: four from offset 0, then two from
                    // offset 4, then two from offset 6, so at least eight characters are needed. A
                    // shorter value, a non-numeric part or an out-of-range part makes the
                    // swallowed exception skip the assignment, and CreatedOn keeps its previous
                    // value.
                    if (ResolveValue(o, ResolveConstant(33166)) != null)
                    {
                        string year = (string)SubstringRange(
                                ResolveValue(o, ResolveConstant(33166)), 0, 4);
                        string month = (string)SubstringRange(
                                ResolveValue(o, ResolveConstant(33166)), 4, 2);
                        string day = (string)SubstringRange(
                                ResolveValue(o, ResolveConstant(33166)), 6, 2);
                        CreatedOn = new DateTime(
                                ParseInt(year),
                                ParseInt(month),
                                ParseInt(day));
                    }
                }
                catch
                {
                }

                // This call is not guarded, so an exception here ends the load and the later
                // settings are never read.
                LogMessage(Handle, ResolveValue(o, ResolveConstant(31956)));

                // From here on, each flag follows one pattern: a null value and a thrown exception
                // both give the same default. Trace, CacheEnabled, Hidden, Compressed and Secure
                // default to false; IsRequired, IsMultiline, IsWrapped and IsSelectable default to
                // true.
                try
                {
                    if (ResolveValue(o, ResolveConstant(34178)) != null)
                    {
                        Trace = ParseBool(ResolveValue(o, ResolveConstant(34178)));
                    }
                    else
                    {
                        Trace = false;
                    }
                }
                catch
                {
                    Trace = false;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(32968)) != null)
                    {
                        CacheEnabled = ParseBool(ResolveValue(o, ResolveConstant(32968)));
                    }
                    else
                    {
                        CacheEnabled = false;
                    }
                }
                catch
                {
                    CacheEnabled = false;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(33006)) != null)
                    {
                        IsRequired = ParseBool(ResolveValue(o, ResolveConstant(33006)));
                    }
                    else
                    {
                        IsRequired = true;
                    }
                }
                catch
                {
                    IsRequired = true;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(33044)) != null)
                    {
                        IsMultiline = ParseBool(ResolveValue(o, ResolveConstant(33044)));
                    }
                    else
                    {
                        IsMultiline = true;
                    }
                }
                catch
                {
                    IsMultiline = true;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(33086)) != null)
                    {
                        IsWrapped = ParseBool(ResolveValue(o, ResolveConstant(33086)));
                    }
                    else
                    {
                        IsWrapped = true;
                    }
                }
                catch
                {
                    IsWrapped = true;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(34228)) != null)
                    {
                        Hidden = ParseBool(ResolveValue(o, ResolveConstant(34228)));
                    }
                    else
                    {
                        Hidden = false;
                    }
                }
                catch
                {
                    Hidden = false;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(34282)) != null)
                    {
                        // The stored text is turned into a Licensing.TrialLimit member by
                        // ParseEnum; Trial_Days is used when it is absent or does not parse.
                        Entry = (Licensing.TrialLimit)ParseEnum(
                                typeof(Licensing.TrialLimit),
                                ResolveValue(o, ResolveConstant(34282)));
                    }
                    else
                    {
                        Entry = Licensing.TrialLimit.Trial_Days;
                    }
                }
                catch
                {
                    Entry = Licensing.TrialLimit.Trial_Days;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(34332)) != null)
                    {
                        // Version falls back to 1 when missing or not a number.
                        Version = ParseInt(ResolveValue(o, ResolveConstant(34332)));
                    }
                    else
                    {
                        Version = 1;
                    }
                }
                catch
                {
                    Version = 1;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(33964)) != null)
                    {
                        Compressed = ParseBool(ResolveValue(o, ResolveConstant(33964)));
                    }
                    else
                    {
                        Compressed = false;
                    }
                }
                catch
                {
                    Compressed = false;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(34026)) != null)
                    {
                        IsSelectable = ParseBool(ResolveValue(o, ResolveConstant(34026)));
                    }
                    else
                    {
                        IsSelectable = true;
                    }
                }
                catch
                {
                    IsSelectable = true;
                }

                // IsSelectable must be settled before this branch, because it decides where Data
                // comes from. A generated KeyMaterial value replaces any stored one, and only a
                // false flag reads Data from the stored base64 text.
                if (IsSelectable)
                {
                    Data = new KeyMaterial().Generate();
                }
                else
                {
                    // This branch has no try, so a missing or malformed value here escapes
                    // LoadLicense after the earlier settings are already applied.
                    Data = DecodeBase64(ResolveValue(o, ResolveConstant(35162)));
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(34098)) != null)
                    {
                        Secure = ParseBool(ResolveValue(o, ResolveConstant(34098)));
                    }
                    else
                    {
                        Secure = false;
                    }
                }
                catch
                {
                    Secure = false;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(33654)) != null)
                    {
                        // Margin defaults to 1 and Padding below defaults to 5 when absent or
                        // unparsable.
                        Margin = ParseInt(ResolveValue(o, ResolveConstant(33654)));
                    }
                    else
                    {
                        Margin = 1;
                    }
                }
                catch
                {
                    Margin = 1;
                }

                try
                {
                    if (ResolveValue(o, ResolveConstant(33702)) != null)
                    {
                        Padding = ParseInt(ResolveValue(o, ResolveConstant(33702)));
                    }
                    else
                    {
                        Padding = 5;
                    }
                }
                catch
                {
                    Padding = 5;
                }

                try
                {
                    // A missing value is assigned as it comes back from ResolveValue; only an
                    // exception gives the empty string.
                    Label = ResolveValue(o, ResolveConstant(35082));
                }
                catch
                {
                    Label = "";
                }

                try
                {
                    // Buffer is cleared first so that a failure anywhere in the decoding below
                    // leaves it null rather than holding an older stream.
                    Buffer = null;
                    if (ResolveValue(o, ResolveConstant(35210)) != null)
                    {
                        string data = (string)ResolveValue(o, ResolveConstant(35210));
                        // The byte count is the result of R8SrurlMZC25mgy3Hlv divided by 3 with
                        // integer division. Each byte comes from a three-character chunk: for a
                        // result of 9, chunks are read at offsets 0, 3 and 6, and a result of 10
                        // still gives three bytes.
                        byte[] bytes = new byte[R8SrurlMZC25mgy3Hlv(data) / 3];
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            string chunk = (string)SubstringRange(data, i * 3, 3);
                            bytes[i] = ParseByte(chunk);
                        }
                        MemoryStream stream = new MemoryStream();
                        pyeoTIlCkeaitQMBWUp(stream, bytes, 0, bytes.Length);
                        // The stream is moved back to position 0 after writing so that the
                        // CipherStream reads from the first byte.
                        CVGX4RlxPIgccL7D0r5(stream, 0L);
                        Buffer = new CipherStream((Stream)stream);
                    }
                }
                catch
                {
                }

                try
                {
                    // Properties is emptied before parsing; if the split or a replacement throws,
                    // it may be left empty or only partly filled.
                    ClearTable(Properties);
                    string text = (string)ResolveValue(o, ResolveConstant(32164));
                    string[] parts = (string[])SplitText(text, new char[] { '|' });
                    // Parts are taken as key/value pairs in order. With five parts, integer
                    // division gives two pairs (0,1) and (2,3), and part 4 is ignored. Both key
                    // and value get the same two replacements, applied in this order.
                    for (int i = 0; i < parts.Length / 2; i++)
                    {
                        AddToTable(Properties,
                                ReplaceText(ReplaceText(parts[i * 2],
                                    ResolveConstant(32126), ResolveConstant(32120)),
                                    ResolveConstant(32142), ResolveConstant(25600)),
                                ReplaceText(ReplaceText(parts[i * 2 + 1],
                                    ResolveConstant(32126), ResolveConstant(32120)),
                                    ResolveConstant(32142), ResolveConstant(25600)));
                    }
                }
                catch
                {
                }
            }

            /// <summary>
            /// Accepts the encoded payload bytes and ends in LoadLicense, so every rule of
            /// LoadLicense applies to the decoded result.
            /// </summary>
            public void DecodePayload(byte[] e)
            {
                MemoryStream o = new MemoryStream();
                pyeoTIlCkeaitQMBWUp(o, e, 0, e.Length);
                ArithmeticSupport t = new ArithmeticSupport();
                // The true argument and the new ArithmeticSupport instance are passed unchanged to
                // OWeVKIlrmZImWEpA0w9, whose result must be a byte array for the cast to succeed.
                byte[] data = (byte[])OWeVKIlrmZImWEpA0w9(t, o, true);
                // The decoded bytes go into a fresh stream with its capacity set to their length,
                // which is rewound before it is wrapped.
                MemoryStream stream = new MemoryStream(data.Length);
                CVGX4RlxPIgccL7D0r5(stream, 0L);
                pyeoTIlCkeaitQMBWUp(stream, data, 0, data.Length);
                CVGX4RlxPIgccL7D0r5(stream, 0L);
                CipherStream cipher = new CipherStream((Stream)stream);
                // mWsNb9l6GPj2dqa3djW is called on the stream after the CipherStream is built over
                // it and before LoadLicense reads through that CipherStream.
                mWsNb9l6GPj2dqa3djW(stream);
                LoadLicense(cipher);
            }
        }
    }
}
