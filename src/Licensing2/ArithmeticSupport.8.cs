/*
 * KeyMaterial holds a 32-byte key and an XML key text. It loads them from one of several text
 * layouts, falls back to a random key when the input is empty or unreadable, and writes them back
 * as Base64 key, a string-table separator and the XML text. ParseLicense sets the shared fields
 * KeyBytes, Record, ContentText and IsBinaryFormat together. SaveToFile, ToString and GetKeyText
 * then serialize that state, and GetVerifier lazily supplies the LicenseRecord that XML import,
 * XML export and signature checks act on. ByteEncoding keeps a static 256-entry CRC table that
 * BuildTable must fill before ComputeCrc32Bytes is called, or that method throws. Most remaining
 * static members are one-call casting wrappers around framework methods.
 */
using System;
using System.Linq;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        internal sealed partial class KeyMaterial
        {
            /// <summary>解析密钥数据.
            /// </summary>
            /// <param name="text">密钥文本</param>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void ParseLicense(string text)
            {
                // The outer catch swallows every exception, including the one TrimString raises
                // for a null text, so a failed parse gives the caller no signal and keeps whatever
                // the fields held when it failed.
                try
                {
                    // 去除首尾空白.
                    text = (String)TrimString(text);

                    // Any exception in the branches below goes to the inner catch, which installs
                    // a random key. Examples are a non-numeric digit group, bad Base64 or a text
                    // without a second part.
                    try
                    {
                        // 空数据: 生成随机密钥.
                        if ((bool)StringEquals(text, string.Empty))
                        {
                            // Empty input (after trimming) yields a fresh random 32-byte key and a
                            // new LicenseRecord rather than an error. ContentText is left as it
                            // was.
                            System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider();
                            KeyBytes = new byte[32];
                            FillRandomBytes(generator, KeyBytes);
                            Record = new ArithmeticSupport.LicenseRecord();
                            IsBinaryFormat = false;
                        }
                        else if ((int)GetStringLength(text) == 32)
                        {
                            // 按字符还原密钥.
                            KeyBytes = new byte[32];
                            // Each character's UTF-16 code is cut to its low byte, so "A" gives 65
                            // and so does U+0141 (321, low byte 65). This branch leaves
                            // IsBinaryFormat and Record unchanged.
                            for (Int32 index = 0; index < 32; index++)
                            {
                                ((byte[])KeyBytes)[index] = (byte)((Char[])GetCharArray(text))[index];
                            }
                        }
                        else if ((int)GetStringLength(text) == 96)
                        {
                            // 按三位数字还原密钥.
                            KeyBytes = new byte[32];
                            // Key byte i comes from the three decimal digits at positions 3i to
                            // 3i+2. For example, "007255" gives bytes 7 and 255, and the last
                            // group (i = 31) starts at 93 and ends exactly at 96. A group such as
                            // "300" makes Convert.ToByte throw, which routes to the inner catch.
                            for (Int32 index = 0; index < 32; index++)
                            {
                                ((byte[])KeyBytes)[index] = ParseByte(GetSubstring((String)text, index * 3, 3));
                            }

                            // Only this 96-character branch sets IsBinaryFormat to true. The
                            // empty, split and fallback paths set it to false, and the
                            // 32-character path keeps the previous value.
                            IsBinaryFormat = true;
                        }
                        else
                        {
                            // 密钥与公钥以 '|' 分隔.
                            IsBinaryFormat = false;
                            // Any other length is read as Base64 key, then '|', then XML key text.
                            // Parts after the second are ignored. With no '|' there is only one
                            // part, so parts[1] throws and the inner catch takes over.
                            String[] parts = (String[])SplitString((string)text, new char[] { '|' });
                            KeyBytes = DecodeBase64(parts[0]);
                            ContentText = (String)parts[1];

                            // A new LicenseRecord replaces any record given to the constructor
                            // before the XML is imported into it through GetVerifier.
                            Record = new ArithmeticSupport.LicenseRecord();
                            ImportXmlKey(GetVerifier(), ContentText);

                            // 长度不一致时以导出的公私钥替换.
                            if ((int)GetStringLength(ContentText) != (int)GetStringLength(ExportXmlKey(GetVerifier(), false)))
                            {
                                // The stored text is compared by length with a public-only export
                                // of the imported key. When the lengths differ, ContentText
                                // becomes the export that includes private parameters.
                                ContentText = ExportXmlKey(GetVerifier(), true);
                            }
                        }
                    }
                    catch
                    {
                        // Fallback: a random key and a new record, then a re-import of whatever
                        // ContentText holds at this point. That is the text from a split that got
                        // that far, or the earlier value. If this import throws, the outer catch
                        // swallows it and IsBinaryFormat is not reset.
                        System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider();
                        KeyBytes = new byte[32];
                        FillRandomBytes(generator, KeyBytes);

                        Record = new ArithmeticSupport.LicenseRecord();
                        ImportXmlKey(GetVerifier(), ContentText);
                        IsBinaryFormat = false;
                    }
                }
                catch
                {
                }
            }

            /// <summary>数据存储操作.
            /// </summary>
            /// <param name="path">文件路径.</param>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal void SaveToFile(string path)
            {
                // Failures such as a missing directory or denied access are swallowed, so callers
                // cannot tell whether the file was written.
                try
                {
                    // StreamWriter creates or overwrites the file, and disposing it flushes and
                    // closes it. The content is the Base64 key, separator string 25600, then
                    // ContentText, with no trailing newline.
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter((string)path))
                    {
                        (writer).Write((string)((String)EncodeBase64(KeyBytes) +
                            (String)ResourceStrings.StringTable.GetString(25600) +
                            (String)ContentText));
                    }
                }
                catch
                {
                }
            }
            
            /// <summary>获取完整字符串.
            /// </summary>
            /// <returns>完整字符串</returns>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                // Same layout that SaveToFile writes, built from the stored ContentText. This
                // method has no catch, so an exception from encoding KeyBytes reaches the caller.
                return String.Concat(EncodeBase64(KeyBytes), ResourceStrings.StringTable.GetString(25600), ContentText);
            }

            /// <summary>获取密钥文本 (密钥与公钥).
            /// </summary>
            /// <returns>密钥文本.</returns>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetKeyText()
            {
                try
                {
                    // Unlike ToString, the second part is a fresh public-only export of the
                    // current record, not ContentText, so private parameters are left out here.
                    return (String)EncodeBase64(KeyBytes) + 
                        (String)ResourceStrings.StringTable.GetString(25600) +
                        (string)ExportXmlKey(GetVerifier(), false);
                }
                catch
                {
                    // If the export throws (for example, the record holds no key yet), only the
                    // Base64 key is returned, without separator.
                    return (String)EncodeBase64(KeyBytes);
                }
            }

            /// <summary>生成新的随机密钥.
            /// </summary>
            /// <returns>密钥字节.</returns>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public byte[] Generate()
            {
                // A fresh random 32-byte key replaces the current one and is returned.
                System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider();
                KeyBytes = new byte[32];
                // The returned array is the same instance now stored in KeyBytes, so a caller that
                // changes it also changes the stored key.
                FillRandomBytes(generator, KeyBytes);
                return (Byte[])KeyBytes;
            }

            #region 属性
            /// <summary>获取和设置密钥字节.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public byte[] GetKeyBytes()
            {
                // Returns the stored array itself, not a copy.
                return (Byte[])KeyBytes;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public void SetKeyBytes(byte[] value)
            {
                // No length or null check: the array is stored as given, so it need not be 32
                // bytes, and the writers encode whatever it holds.
                KeyBytes = value;
            }

            /// <summary>获取安全性校验结果 标识.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public bool GetIsValid()
            {
                // Reports IsBinaryFormat, which ParseLicense sets to true only for the
                // 96-character decimal layout.
                return IsBinaryFormat;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public void SetIsValid(bool value)
            {
                // Writes the same flag that GetIsValid reads, so it also changes what ParseLicense
                // left behind.
                IsBinaryFormat = value;
            }

            /// <summary>获取公钥文本.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public string tmapPgbym2()
            {
                // Returns ContentText as last parsed or replaced by ParseLicense, not a new export
                // from the record.
                return (String)ContentText;
            }
            #endregion

            /// <summary>读取文件全部字节.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static byte[] ReadFileBytes(object path)
            {
                // Opens the file read-only with read sharing and sizes the buffer from the stream
                // length. Any failure, such as a missing file, returns an empty array, so an empty
                // result can mean either an empty file or an error.
                try
                {
                    byte[] buffer = default(Byte[]);
                    using (System.IO.FileStream stream = (System.IO.FileStream)OpenFile(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        buffer = new Byte[(long)GetStreamLength(stream)];
                        ReadStream(stream, buffer, 0, buffer.Length);
                    }

                    return buffer;
                }
                catch
                {
                    return (new byte[0]);
                }
            }

            // 构造函数.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public KeyMaterial(ArithmeticSupport.LicenseRecord record)
            {
                // 初始化标识数据.
                InitializeDependencies();
                // Start with an empty key and empty text so the Base64 writers have values before
                // any parse.
                KeyBytes = new Byte[0];
                ContentText = "";


                try
                {
                    if (record == null)
                    {
                        // The ArgumentNullException for a null record is caught just below, so
                        // construction still succeeds with Record null until GetVerifier creates
                        // one lazily.
                        throw new ArgumentNullException((string)GetResourceString(25606));
                    }

                    // The given record is kept until ParseLicense replaces it with a new one in
                    // its empty, split or fallback paths.
                    SetVerifier(record);
                    IsBinaryFormat = false;
                }
                catch
                {
                }
            }
            /// <summary>
            /// Creates a LicenseRecord on first use when Record is null. ParseLicense and
            /// GetKeyText therefore get an instance even after a null was passed to the
            /// constructor, unless creation itself throws.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public ArithmeticSupport.LicenseRecord GetVerifier()
            {
                try
                {
                    if (Record == null)
                    {
                        Record = new ArithmeticSupport.LicenseRecord();
                    }
                }
                catch
                {
                }

                return (ArithmeticSupport.LicenseRecord)Record;
            }
            /// <summary>
            /// Stores the value as given; a null is replaced by a new record on the next
            /// GetVerifier call.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public void SetVerifier(ArithmeticSupport.LicenseRecord value)
            {
                Record = value;
            }

            /// <summary>校验签名.
            /// </summary>
            /// <param name="verifier">校验器</param>
            /// <param name="data">原始数据.</param>
            /// <param name="signature">签名数据</param>
            /// <returns>发回校验结果</returns>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool TryVerify(object verifier, object data, object signature)
            {
                // Casts the arguments and delegates to CheckSignature. Any exception, such as a
                // wrong argument type or a null verifier, becomes false, so false means either a
                // mismatched signature or unusable input.
                try
                {
                    return (bool)VerifySignature((ArithmeticSupport.LicenseRecord)verifier, (byte[])data, (byte[])signature);
                }
                catch
                {
                    return false;
                }
            }
            /// <summary>
            /// Runs once, before first use of KeyMaterial, ahead of any instance constructor.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static KeyMaterial()
            {
                InitializeStaticData();
            }
            /// <summary>
            /// Called at the start of the instance constructor, before any field is set.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeDependencies()
            {
                Startup.ComponentInitializer.Initialize();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void FillRandomBytes(object generator, object buffer)
            {
                ((System.Security.Cryptography.RandomNumberGenerator)generator).GetBytes((byte[])buffer);
            }
            /// <summary>
            /// IsTrue and IsFalse return fixed values regardless of any state.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsTrue()
            {
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsFalse()
            {
                return false;
            }
            /// <summary>
            /// The static helpers from here on each cast their object arguments to the framework
            /// type and make one call. A wrong type raises InvalidCastException, and a null
            /// receiver raises NullReferenceException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBaseStream(object reader)
            {
                return ((System.IO.BinaryReader)reader).BaseStream;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static long GetStreamLength(object stream)
            {
                return ((System.IO.Stream)stream).Length;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadBytes2(object reader, int count)
            {
                return ((System.IO.BinaryReader)reader).ReadBytes((int)count);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void CloseReader(object reader)
            {
                ((System.IO.BinaryReader)reader).Close();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void CloseStream(object stream)
            {
                ((System.IO.Stream)stream).Close();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReadLine4(object reader)
            {
                return ((System.IO.TextReader)reader).ReadLine();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object SplitString(object text, object separators)
            {
                return ((String)text).Split((Char[])separators);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object DecodeBase64(object text)
            {
                return Convert.FromBase64String((string)text);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ImportXmlKey(object algorithm, object xml)
            {
                ((System.Security.Cryptography.AsymmetricAlgorithm)algorithm).FromXmlString((string)xml);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetStringLength(object text)
            {
                return ((String)text).Length;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ExportXmlKey(object algorithm, bool includePrivateParameters)
            {
                return ((System.Security.Cryptography.AsymmetricAlgorithm)algorithm).ToXmlString((bool)includePrivateParameters);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void DisposeObject(object value)
            {
                ((System.IDisposable)value).Dispose();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object TrimString(object text)
            {
                return ((String)text).Trim();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool StringEquals(object left, object right)
            {
                // String equality compares by value and ordinally; a null equals only null.
                return (String)left == (string)right;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetCharArray(object text)
            {
                return ((String)text).ToCharArray();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSubstring(object text, int startIndex, int length)
            {
                // Throws ArgumentOutOfRangeException when startIndex + length passes the end.
                // ParseLicense avoids this by calling it only on exactly 96 characters.
                return ((String)text).Substring((int)startIndex, (int)length);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static byte ParseByte(object text)
            {
                // Parses decimal text. It throws FormatException for non-numeric text and
                // OverflowException outside 0–255.
                return Convert.ToByte((string)text);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object EncodeBase64(object bytes)
            {
                return Convert.ToBase64String((byte[])bytes);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int id)
            {
                return ResourceStrings.StringTable.GetString((int)id);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object first, object second, object third)
            {
                return String.Concat((string)first, (string)second, (string)third);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void WriteText(object writer, object text)
            {
                ((System.IO.TextWriter)writer).Write((string)text);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object OpenFile(object path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
            {
                // ReadFileBytes passes Open, Read and FileShare.Read, so the file must exist and
                // other readers may keep it open.
                return System.IO.File.Open((string)path, (System.IO.FileMode)mode, (System.IO.FileAccess)access, (System.IO.FileShare)share);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ReadStream(object stream, object buffer, int offset, int count)
            {
                return ((System.IO.Stream)stream).Read((byte[])buffer, (int)offset, (int)count);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool VerifySignature(object verifier, object data, object signature)
            {
                return (bool)((ArithmeticSupport.LicenseRecord)verifier).CheckSignature((byte[])data, (byte[])signature);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeStaticData()
            {
                StaticInitializer.StaticInitializer.Initialize();
            }
        }

        internal sealed partial class ByteEncoding
        {
            /// <summary>
            /// Holds a uint[256], stored as object and cast on each use. It stays all zeros until
            /// BuildTable runs.
            /// </summary>
            private static object crcTable;
            private static uint polynomial;
            /// <summary>
            /// Gates ComputeCrc32Bytes and makes BuildTable run only once.
            /// </summary>
            private static bool isTableReady;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private ByteEncoding()
            {
                InitializeLibrary();
            }
            /// <summary>
            /// Allocates the table and sets the default polynomial; the table is not filled here,
            /// so BuildTable must still be called.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static ByteEncoding()
            {
                InitializeHost();
                InitializeLibrary();
                crcTable = new uint[256];
                polynomial = 3988292384u;
            }

            /// <summary>
            /// Lets callers check whether ComputeCrc32Bytes will throw before calling it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.Runtime.CompilerServices.SpecialName]
            public static bool GetIsTableReady()
            {
                return isTableReady;
            }

            /// <summary>
            /// Returns the polynomial last accepted by BuildTable, or the static-constructor
            /// default if BuildTable has not run. The uint type is the reason for
            /// CLSCompliant(false).
            /// </summary>
            [System.CLSCompliant(false)]
            public static uint Polynomial
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return polynomial;
                }
            }

            /// <summary>
            /// One-time setup. Once isTableReady is true, later calls return at once and their
            /// argument is ignored, so the table cannot be rebuilt with another polynomial.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [System.CLSCompliant(false)]
            public static void BuildTable(uint value)
            {
                if (isTableReady)
                {
                    return;
                }

                polynomial = (uint)value;
                // Each byte value is shifted right eight times, XOR-ing the polynomial in whenever
                // the bit shifted out was 1. For example, index 0 stays 0, and index 128 shifts
                // down to 1 after seven zero bits, so its eighth step gives exactly the
                // polynomial.
                for (UInt32 index = 0u; index < 256u; index++)
                {
                    UInt32 entry = index;
                    for (UInt32 bit = 8u; bit > 0u; bit--)
                    {
                        if ((entry & 1u) == 0u)
                        {
                            entry >>= 1;
                        }
                        else
                        {
                            // Shift binds tighter than XOR, so this is (entry >> 1) ^ polynomial.
                            entry = entry >> 1 ^ polynomial;
                        }
                    }

                    ((uint[])crcTable)[index] = entry;
                }

                // Set only after all 256 entries are written, so a throw mid-loop would leave the
                // table marked not ready.
                isTableReady = true;
            }

            /// <summary>
            /// Reinterprets the int's bytes as a uint via IntToBytes and ReadUInt32, then hands it
            /// to PushValue; nothing is returned.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void ComputeCrcOfInt(int value)
            {
                byte[] bytes = (byte[])IntToBytes(value);
                uint number = ReadUInt32(bytes, 0);
                PushValue((uint)number);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void ComputeCrcOfLong(long value)
            {
                // Keeps the low 32 bits. For example, 4294967301 becomes 5, and -1 becomes
                // uint.MaxValue.
                uint number = (uint)(value & 4294967295L);
                PushValue((uint)number);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void ApplyDefaultPolynomial()
            {
                // Pushes the same constant the static constructor uses as default polynomial.
                PushValue((uint)3988292384u);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static byte[] ComputeCrc32Bytes(object data)
            {
                // Throws InvalidOperationException, with message string 25616, until BuildTable
                // has filled the table.
                if (!ByteEncoding.isTableReady)
                {
                    throw new InvalidOperationException((string)LookupString(25616));
                }

                UInt32 result = 0u;
                // The length comes from the Array cast, but each element is read through a byte[]
                // cast, so any other array type fails inside the loop.
                UInt32 length = (UInt32)((System.Array)data).Length;
                // The CRC register starts all ones, so leading zero bytes still change the result.
                UInt32 crc = uint.MaxValue;
                for (UInt32 index = 0u; index < length; index++)
                {
                    // Precedence gives (crc >> 8) ^ table[data ^ (crc & 255)]: the data byte XOR
                    // the register's low byte picks the entry.
                    crc = crc >> 8 ^ ((uint[])crcTable)[((byte[])data)[index] ^ crc & 255u];
                }

                // The final XOR with all ones inverts the register. For an empty array the loop is
                // skipped, so uint.MaxValue inverts to 0.
                result = (UInt32)(crc ^ 4294967295u);
                return (byte[])UIntToBytes((uint)result);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static byte[] ComputeCrc32Of(object data)
            {
                // Passes the data and the encoding from GetAsciiEncoding to EncodeWith and returns
                // its result as bytes.
                return (Byte[])EncodeWith(data, GetAsciiEncoding());
            }
        }
    }
}
