/*
 * Turns encrypted or plain settings data into the fields of a ConfigContext, and builds the
 * settings back into a document for saving. Each load reads the whole input into memory and
 * decodes it with a fresh ArithmeticSupport. The decoded bytes go into a rewound MemoryStream,
 * which is wrapped in a CipherStream and passed to LoadLicense. The signed path first checks a
 * base64 payload against a signature, using the verifier of the context passed in, and then loads
 * the payload as unsigned data; a failed check or any caught exception replaces Handle with new
 * KeyMaterial. Loads from a file then turn each non-empty location field into a full path under
 * the file's folder. BuildReport and SaveToBytes go the other way, and the static helpers below
 * each wrap one library call on object arguments.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Management;
using System.Web.UI;
using System.Web;
using System.ComponentModel.Design;
using Newtonsoft.Json.Linq;
using System.Windows.Forms.Design;
using System.Xml.XPath;
using System.Net.Mail;
using System.Collections;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.IO.Compression;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        internal sealed partial class ConfigContext
        {
            /// <summary>
            /// The file is read whole and closed before decoding starts, so the handle is not held
            /// while LoadLicense parses. The path rewrite afterwards needs the file's path, which
            /// DecryptPayload lacks.
            /// </summary>
            public void ReadEncryptedFile(string path)
            {
                FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
                CVGX4RlxPIgccL7D0r5(file, 0L);
                // The buffer is sized to the file's full length and filled by one Read call, whose
                // return value is not checked.
                byte[] fileBytes = new byte[LayOgPl9NSkQ00Mi9Tn(file)];
                miJOSYlsOryOaPe5RSl(file, fileBytes, 0, fileBytes.Length);
                mWsNb9l6GPj2dqa3djW(file);
                byte[] encrypted = fileBytes;
                MemoryStream input = new MemoryStream();
                pyeoTIlCkeaitQMBWUp(input, encrypted, 0, encrypted.Length);
                ArithmeticSupport decoder = new ArithmeticSupport();
                byte[] decoded = (byte[])OWeVKIlrmZImWEpA0w9(decoder, input, true);
                // The output starts with capacity equal to the decoded length, and is rewound
                // after the write so the CipherStream reads from the first byte.
                MemoryStream output = new MemoryStream(decoded.Length);
                CVGX4RlxPIgccL7D0r5(output, 0L);
                pyeoTIlCkeaitQMBWUp(output, decoded, 0, decoded.Length);
                CVGX4RlxPIgccL7D0r5(output, 0L);
                // The CipherStream is built from the output before the output is closed.
                CipherStream reader = new CipherStream((Stream)output);
                mWsNb9l6GPj2dqa3djW(output);
                LoadLicense(reader);

                // Only non-empty fields are rewritten, because Path.Combine of the folder and ""
                // gives the folder itself, which would turn an unset field into a path. For a file
                // C:\app\cfg\lic.dat with Footer ..\img\f.png, ResolvePath gives C:\app\img\f.png.
                if (R8SrurlMZC25mgy3Hlv(Footer) > 0)
                {
                    Footer = ResolvePath(path, (string)Footer);
                }
                if (R8SrurlMZC25mgy3Hlv(ContentKey) > 0)
                {
                    ContentKey = ResolvePath(path, (string)ContentKey);
                }
                if (R8SrurlMZC25mgy3Hlv(Name2) > 0)
                {
                    Name2 = ResolvePath(path, (string)Name2);
                }
                if (R8SrurlMZC25mgy3Hlv(Description) > 0)
                {
                    Description = ResolvePath(path, (string)Description);
                }
                if (R8SrurlMZC25mgy3Hlv(Caption) > 0)
                {
                    Caption = ResolvePath(path, (string)Caption);
                }
                if (R8SrurlMZC25mgy3Hlv(Prefix) > 0)
                {
                    Prefix = ResolvePath(path, (string)Prefix);
                }
            }

            /// <summary>
            /// Uses the same decode-and-load steps as ReadEncryptedFile for bytes already in
            /// memory, with no path rewrite because no file folder exists to resolve against.
            /// </summary>
            public void DecryptPayload(byte[] data)
            {
                byte[] encrypted = data;
                MemoryStream input = new MemoryStream();
                pyeoTIlCkeaitQMBWUp(input, encrypted, 0, encrypted.Length);
                ArithmeticSupport decoder = new ArithmeticSupport();
                byte[] decoded = (byte[])OWeVKIlrmZImWEpA0w9(decoder, input, true);
                MemoryStream output = new MemoryStream(decoded.Length);
                CVGX4RlxPIgccL7D0r5(output, 0L);
                pyeoTIlCkeaitQMBWUp(output, decoded, 0, decoded.Length);
                CVGX4RlxPIgccL7D0r5(output, 0L);
                CipherStream reader = new CipherStream((Stream)output);
                mWsNb9l6GPj2dqa3djW(output);
                LoadLicense(reader);
            }

            /// <summary>
            /// When signed, the decoded document must hold a section with a base64 payload and a
            /// base64 signature. The check uses context.Handle, not this object's Handle. On
            /// success the payload itself is decoded again by the recursive call and loaded through
            /// VF4yJwGxut. Exceptions from decoding, lookup or base64 propagate to the caller;
            /// TryDecryptIntoContext and LoadFileIntoContext catch them.
            /// </summary>
            public void DecryptIntoContext(byte[] data, bool signed, ConfigContext context)
            {
                if (signed)
                {
                    MemoryStream input = new MemoryStream();
                    pyeoTIlCkeaitQMBWUp(input, data, 0, data.Length);
                    ArithmeticSupport decoder = new ArithmeticSupport();
                    byte[] decoded = (byte[])OWeVKIlrmZImWEpA0w9(decoder, input, true);
                    MemoryStream output = new MemoryStream(decoded.Length);
                    CVGX4RlxPIgccL7D0r5(output, 0L);
                    pyeoTIlCkeaitQMBWUp(output, decoded, 0, decoded.Length);
                    CVGX4RlxPIgccL7D0r5(output, 0L);
                    CipherStream reader = new CipherStream((Stream)output);
                    mWsNb9l6GPj2dqa3djW(output);
                    ConfigWriter section = (ConfigWriter)LookupEntry(GetEntries(reader), ResolveConstant(35250));
                    byte[] payload = (byte[])DecodeBase64(ResolveValue(section, ResolveConstant(35298)));
                    byte[] signature = (byte[])DecodeBase64(ResolveValue(section, ResolveConstant(35328)));
                    if (KeyMaterial.TryVerify(UnwrapSecret(context.Handle), payload, signature))
                    {
                        DecryptIntoContext(payload, false, context);
                    }
                    else
                    {
                        // Handle or its verifier may be null. Clear is skipped in that case, and
                        // fresh KeyMaterial replaces Handle either way. Nothing from a rejected
                        // payload is loaded, and IsLoaded is left as it was.
                        if (Handle != null && UnwrapSecret(Handle) != null)
                        {
                            ClearAlgorithm(UnwrapSecret(Handle));
                        }
                        Handle = new KeyMaterial();
                    }
                    IsEnabled = signed;
                    return;
                }

                // Unsigned data is loaded through VF4yJwGxut rather than LoadLicense directly, so
                // that IsLoaded is set.
                MemoryStream plainInput = new MemoryStream();
                pyeoTIlCkeaitQMBWUp(plainInput, data, 0, data.Length);
                ArithmeticSupport plainDecoder = new ArithmeticSupport();
                byte[] plainDecoded = (byte[])OWeVKIlrmZImWEpA0w9(plainDecoder, plainInput, true);
                MemoryStream plainOutput = new MemoryStream(plainDecoded.Length);
                CVGX4RlxPIgccL7D0r5(plainOutput, 0L);
                pyeoTIlCkeaitQMBWUp(plainOutput, plainDecoded, 0, plainDecoded.Length);
                CVGX4RlxPIgccL7D0r5(plainOutput, 0L);
                CipherStream plainReader = new CipherStream((Stream)plainOutput);
                mWsNb9l6GPj2dqa3djW(plainOutput);
                VF4yJwGxut(plainReader);
                IsEnabled = signed;
            }

            /// <summary>
            /// Decodes without loading. The MemoryStream is returned open and rewound, so the
            /// caller reads it from the start.
            /// </summary>
            public CipherStream OpenCipherStream(byte[] data)
            {
                MemoryStream input = new MemoryStream();
                pyeoTIlCkeaitQMBWUp(input, data, 0, data.Length);
                ArithmeticSupport decoder = new ArithmeticSupport();
                byte[] decoded = (byte[])OWeVKIlrmZImWEpA0w9(decoder, input, true);
                MemoryStream output = new MemoryStream(decoded.Length);
                CVGX4RlxPIgccL7D0r5(output, 0L);
                pyeoTIlCkeaitQMBWUp(output, decoded, 0, decoded.Length);
                CVGX4RlxPIgccL7D0r5(output, 0L);
                return new CipherStream((Stream)output);
            }

            /// <summary>
            /// Any failure, from opening the file through decoding and verifying, ends in the same
            /// Handle reset instead of an exception.
            /// </summary>
            public void LoadFileIntoContext(string path, bool signed, ConfigContext context)
            {
                try
                {
                    FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
                    CVGX4RlxPIgccL7D0r5(file, 0L);
                    byte[] fileBytes = new byte[LayOgPl9NSkQ00Mi9Tn(file)];
                    miJOSYlsOryOaPe5RSl(file, fileBytes, 0, fileBytes.Length);
                    mWsNb9l6GPj2dqa3djW(file);
                    DecryptIntoContext(fileBytes, signed, context);
                }
                catch
                {
                    if (Handle != null && UnwrapSecret(Handle) != null)
                    {
                        ClearAlgorithm(UnwrapSecret(Handle));
                    }
                    Handle = new KeyMaterial();
                }
            }

            /// <summary>
            /// Gives bytes already in memory the same catch-all Handle reset that
            /// LoadFileIntoContext gives files.
            /// </summary>
            public void TryDecryptIntoContext(byte[] data, bool signed, ConfigContext context)
            {
                try
                {
                    DecryptIntoContext(data, signed, context);
                }
                catch
                {
                    if (Handle != null && UnwrapSecret(Handle) != null)
                    {
                        ClearAlgorithm(UnwrapSecret(Handle));
                    }
                    Handle = new KeyMaterial();
                }
            }

            /// <summary>
            /// Reads and decodes a file without loading it and without rewriting any path.
            /// </summary>
            public CipherStream ReadCipherFile(string path)
            {
                FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
                CVGX4RlxPIgccL7D0r5(file, 0L);
                byte[] fileBytes = new byte[LayOgPl9NSkQ00Mi9Tn(file)];
                miJOSYlsOryOaPe5RSl(file, fileBytes, 0, fileBytes.Length);
                mWsNb9l6GPj2dqa3djW(file);
                return OpenCipherStream(fileBytes);
            }

            /// <summary>
            /// CipherStream reads the file from the path directly, with no ArithmeticSupport decode
            /// step. The location fields are then resolved against the file's folder, as in
            /// ReadEncryptedFile.
            /// </summary>
            public void ApplyReplacements(string path)
            {
                LoadLicense(new CipherStream(path));

                if (R8SrurlMZC25mgy3Hlv(Footer) > 0)
                {
                    Footer = ResolvePath(path, (string)Footer);
                }
                if (R8SrurlMZC25mgy3Hlv(ContentKey) > 0)
                {
                    ContentKey = ResolvePath(path, (string)ContentKey);
                }
                if (R8SrurlMZC25mgy3Hlv(Name2) > 0)
                {
                    Name2 = ResolvePath(path, (string)Name2);
                }
                if (R8SrurlMZC25mgy3Hlv(Description) > 0)
                {
                    Description = ResolvePath(path, (string)Description);
                }
                if (R8SrurlMZC25mgy3Hlv(Caption) > 0)
                {
                    Caption = ResolvePath(path, (string)Caption);
                }
                if (R8SrurlMZC25mgy3Hlv(Prefix) > 0)
                {
                    Prefix = ResolvePath(path, (string)Prefix);
                }
            }

            /// <summary>
            /// The six location fields start empty, so the path rewrites skip them; the key
            /// material is there for LoadLicense to parse into.
            /// </summary>
            public ConfigContext()
            {
                // Properties holds the free-form key/value pairs that BuildReport joins into one
                // text entry. CreatedOn takes the local time from GetCurrentTime.
                Properties = new Hashtable();
                Footer = "";
                ContentKey = "";
                Name2 = "";
                Description = "";
                Caption = "";
                Prefix = "";
                Handle = new KeyMaterial();
                CreatedOn = GetCurrentTime();
            }

            /// <summary>
            /// Loads data that came unsigned or passed its signature check, and marks the context as
            /// loaded; a failed check never gets here.
            /// </summary>
            public void VF4yJwGxut(CipherStream e)
            {
                LoadLicense(e);
                IsLoaded = true;
            }

            /// <summary>
            /// The settings as LoadLicense reads them back: one section, each value under the key it
            /// is read from and in the text form it is parsed from. The one caller passes false for
            /// both flags, and nothing written here depends on them.
            /// </summary>
            public CipherStream BuildReport(bool first, bool second)
            {
                CipherStream report = new CipherStream();
                ConfigWriter o = new ConfigWriter((string)ResolveConstant(35126));
                SetEntry(o, ResolveConstant(33124), Dirty.ToString(), null);
                // Eight digits: the year padded to four, then the month and day each padded to
                // two, so month 3 becomes 03.
                SetEntry(o, ResolveConstant(33166), JoinStrings(new string[] { CreatedOn.Year.ToString().PadLeft(4, '0'),
                        CreatedOn.Month.ToString().PadLeft(2, '0'), CreatedOn.Day.ToString().PadLeft(2, '0') }), null);
                SetEntry(o, ResolveConstant(31956), ReadSecretValue(Handle), null);
                SetEntry(o, ResolveConstant(34178), Trace.ToString(), null);
                SetEntry(o, ResolveConstant(32968), CacheEnabled.ToString(), null);
                SetEntry(o, ResolveConstant(33006), IsRequired.ToString(), null);
                SetEntry(o, ResolveConstant(33044), IsMultiline.ToString(), null);
                SetEntry(o, ResolveConstant(33086), IsWrapped.ToString(), null);
                SetEntry(o, ResolveConstant(34228), Hidden.ToString(), null);
                SetEntry(o, ResolveConstant(34282), Entry.ToString(), null);
                SetEntry(o, ResolveConstant(34332), Version.ToString(), null);
                SetEntry(o, ResolveConstant(33964), Compressed.ToString(), null);
                SetEntry(o, ResolveConstant(34026), IsSelectable.ToString(), null);
                // Written whenever there is key data; the load reads it back only when
                // IsSelectable is false.
                if (Data != null)
                {
                    SetEntry(o, ResolveConstant(35162), KeyMaterial.EncodeBase64(Data), null);
                }
                SetEntry(o, ResolveConstant(34098), Secure.ToString(), null);
                SetEntry(o, ResolveConstant(33654), Margin.ToString(), null);
                SetEntry(o, ResolveConstant(33702), Padding.ToString(), null);
                SetEntry(o, ResolveConstant(35082), Label, null);
                if (Buffer != null)
                {
                    // Three decimal digits per byte of the embedded document.
                    MemoryStream stream = new MemoryStream();
                    ((CipherStream)Buffer).WriteTo(new StreamWriter(stream));
                    string data = "";
                    foreach (byte b in stream.ToArray())
                    {
                        data = (string)ConcatStrings(data, b.ToString().PadLeft(3, '0'));
                    }
                    SetEntry(o, ResolveConstant(35210), data, null);
                }
                // Key, value, key, value, each escaped the reverse way of the load.
                string text = "";
                // Hashtable enumeration order is not defined, so the order of pairs in this text
                // can differ from one save to the next.
                IDictionaryEnumerator entries = (IDictionaryEnumerator)GetTableEnumerator(Properties);
                while (entries.MoveNext())
                {
                    // A "|" goes before every pair after the first. Two pairs a=b and c=d give
                    // a|b|c|d, with each key and value passed through the two replacements in this
                    // order first. ReplaceText casts to string, so keys and values must be
                    // strings.
                    text = (string)JoinStrings(new string[] { text, text.Length > 0 ? "|" : "",
                            (string)ReplaceText(ReplaceText(GetEntryKey(entries), ResolveConstant(25600), ResolveConstant(32142)),
                                ResolveConstant(32120), ResolveConstant(32126)),
                            "|",
                            (string)ReplaceText(ReplaceText(GetEntryValue(entries), ResolveConstant(25600), ResolveConstant(32142)),
                                ResolveConstant(32120), ResolveConstant(32126)) });
                }
                SetEntry(o, ResolveConstant(32164), text, null);
                report.Add(o);
                return report;
            }

            /// <summary>
            /// Builds the document with both flags false, serializes it into memory, and encrypts
            /// it with the same true flag that the decode side passes.
            /// </summary>
            public byte[] SaveToBytes()
            {
                MemoryStream stream = new MemoryStream();
                BuildReport(false, false).WriteTo(new StreamWriter(stream));
                // WriteTo closes the stream; ToArray still reads a closed MemoryStream.
                return new ArithmeticSupport().EncryptStream(stream, true);
            }

            /// <summary>
            /// Writes the document as given, without the encryption that SaveToBytes applies.
            /// </summary>
            public void SaveReport(CipherStream report, string path)
            {
                report.SaveToFile(path);
            }

            /// <summary>
            /// The path as seen from the folder of filePath.
            /// </summary>
            internal static string GetRelativePath(string filePath, string path)
            {
                // The relative URI is made from the file's own URI, so the file's folder is the
                // base. For C:\app\cfg\lic.dat and C:\app\img\f.png the result is ../img/f.png,
                // which becomes ..\img\f.png on Windows. The unescape step restores characters
                // such as spaces that the Uri class escapes.
                Uri relative = new Uri(Path.GetFullPath(filePath)).MakeRelativeUri(new Uri(Path.GetFullPath(path)));
                return Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
            }

            /// <summary>
            /// The full path of a location stored relative to the folder of filePath.
            /// </summary>
            internal static string ResolvePath(string filePath, string path)
            {
                return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(filePath)), path));
            }

            internal static object ResolveConstant(int id)
            {
                // Maps a numeric id to a string in the resource table. All section and key names
                // in this file come through here.
                return ResourceStrings.StringTable.Sg2rAh8hw6(id);
            }

            internal static DateTime GetCurrentTime()
            {
                return DateTime.Now;
            }

            internal static Color GetDefaultColor()
            {
                return Color.White;
            }

            internal static Color MakeColor(int red, int green, int blue)
            {
                return Color.FromArgb(red, green, blue);
            }

            /// <summary>
            /// ClearAlgorithm casts the result of this method to AsymmetricAlgorithm, so the
            /// verifier must be one for that cast to hold.
            /// </summary>
            internal static object UnwrapSecret(object keyMaterial)
            {
                return ((KeyMaterial)keyMaterial).GetVerifier();
            }

            internal static void ClearAlgorithm(object algorithm)
            {
                ((AsymmetricAlgorithm)algorithm).Clear();
            }

            internal static void SetEntry(object writer, object section, object key, object value)
            {
                ((ConfigWriter)writer).SetSettingValue((string)section, (string)key, (string)value);
            }

            internal static object ExtractSecret(object keyMaterial)
            {
                return ((KeyMaterial)keyMaterial).tmapPgbym2();
            }

            internal static object ConcatStrings(object first, object second)
            {
                return string.Concat((string)first, (string)second);
            }

            internal static object ReadSecretValue(object keyMaterial)
            {
                return ((KeyMaterial)keyMaterial).GetKeyText();
            }

            internal static object GetTableEnumerator(object table)
            {
                return ((Hashtable)table).GetEnumerator();
            }

            internal static object GetEntryKey(object enumerator)
            {
                return ((IDictionaryEnumerator)enumerator).Key;
            }

            internal static object ReplaceText(object text, object oldValue, object newValue)
            {
                return ((string)text).Replace((string)oldValue, (string)newValue);
            }

            internal static object GetEntryValue(object enumerator)
            {
                return ((IDictionaryEnumerator)enumerator).Value;
            }

            internal static object JoinStrings(object parts)
            {
                return string.Concat((string[])parts);
            }

            /// <summary>
            /// Passes the text to KeyMaterial.ParseLicense and writes nothing to a log.
            /// </summary>
            internal static void LogMessage(object keyMaterial, object text)
            {
                ((KeyMaterial)keyMaterial).ParseLicense((string)text);
            }

            internal static object GetEntries(object cipher)
            {
                return ((CipherStream)cipher).GetSections();
            }

            internal static object LookupEntry(object sections, object name)
            {
                // Finds a section by name through the SectionList indexer.
                return ((SectionList)sections)[(string)name];
            }

            internal static object ResolveValue(object section, object key)
            {
                return ((ConfigWriter)section).GetValue((string)key);
            }

            internal static object DecodeBase64(object text)
            {
                // Throws FormatException when the text is not valid base64.
                return Convert.FromBase64String((string)text);
            }

            internal static bool ParseBool(object text)
            {
                // Accepts True and False in any letter case, which matches what bool.ToString
                // writes in BuildReport. Any other text throws FormatException.
                return bool.Parse((string)text);
            }

            internal static int ParseInt(object text)
            {
                // Throws FormatException on non-numeric text and OverflowException outside the int
                // range.
                return int.Parse((string)text);
            }

            internal static object ParseEnum(Type type, object text)
            {
                // Throws ArgumentException when the text names no member of the type.
                return Enum.Parse(type, (string)text);
            }

            internal static object SubstringRange(object text, int start, int length)
            {
                // Throws ArgumentOutOfRangeException when start plus length goes past the end of
                // the text.
                return ((string)text).Substring(start, length);
            }

            internal static byte ParseByte(object text)
            {
                // Convert.ToByte returns 0 for a null string and throws OverflowException above
                // 255, so a three-digit group such as 300 cannot be turned back into a byte.
                return Convert.ToByte((string)text);
            }

            internal static void ClearTable(object table)
            {
                ((Hashtable)table).Clear();
            }

            internal static object SplitText(object text, object separators)
            {
                return ((string)text).Split((char[])separators);
            }

            /// <summary>
            /// Unlike setting through the indexer, Hashtable.Add throws ArgumentException on a
            /// duplicate key.
            /// </summary>
            internal static void AddToTable(object table, object key, object value)
            {
                ((Hashtable)table).Add(key, value);
            }

            /// <summary>
            /// A null field throws here, so the location fields must be non-null before any path
            /// rewrite. The constructor sets them to "" for that reason.
            /// </summary>
            internal static int R8SrurlMZC25mgy3Hlv(object text)
            {
                return ((string)text).Length;
            }

            internal static void CVGX4RlxPIgccL7D0r5(object stream, long position)
            {
                ((Stream)stream).Position = position;
            }

            internal static void pyeoTIlCkeaitQMBWUp(object stream, object buffer, int offset, int count)
            {
                ((Stream)stream).Write((byte[])buffer, offset, count);
            }

            internal static long LayOgPl9NSkQ00Mi9Tn(object stream)
            {
                return ((Stream)stream).Length;
            }

            /// <summary>
            /// Stream.Read may return fewer bytes than count; its return value is the number
            /// actually read.
            /// </summary>
            internal static int miJOSYlsOryOaPe5RSl(object stream, object buffer, int offset, int count)
            {
                return ((Stream)stream).Read((byte[])buffer, offset, count);
            }

            internal static void mWsNb9l6GPj2dqa3djW(object stream)
            {
                ((Stream)stream).Close();
            }

            /// <summary>
            /// Decrypts the buffered input with the secondary key pair.
            /// </summary>
            internal static object OWeVKIlrmZImWEpA0w9(object support, object stream, bool useSecondary)
            {
                return ((ArithmeticSupport)support).DecryptStream((MemoryStream)stream, useSecondary);
            }
        }
    }
}
