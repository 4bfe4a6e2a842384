/*
 * Reads two hardware values through Win32 calls. One is the address of each network adapter, from
 * the linked list that GetAdaptersInfo fills. The other is the first non-empty disk serial number
 * found by probing numbered devices with IOCTL_STORAGE_QUERY_PROPERTY. It also loads a licence key
 * from a file, either as raw 32 bytes or as a text line, and keeps an RSA wrapper that checks
 * SHA-1 PKCS#1 v1.5 signatures. Native memory is taken with AllocHGlobal and freed by hand.
 * Failures are swallowed, so callers get an empty array or a fallback string rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Licensing2
{
    
    internal sealed partial class ArithmeticSupport
    {
        #region NetworkInformation
		
        internal partial class AdapterInfoReader
        {
		    /// <summary>
		    /// Win32 error code that GetAdaptersInfo returns when the buffer is too small; it also
		    /// writes the needed size back into nSize.
		    /// </summary>
		    private const int ERROR_BUFFER_OVERFLOW = 111;

		    /// <summary>
		    /// Returns one string per adapter, in list order, built from that adapter's address
		    /// bytes; on any failure it returns whatever was collected so far, possibly an empty
		    /// array.
		    /// </summary>
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    internal static string[] ReadMacAddresses() {
			    var result = new List<string>();
			    var value = string.Empty;
			    try {
				    // The first try uses room for a single adapter record, which covers the
				    // one-adapter case without a second call.
				    long nSize = Marshal.SizeOf(typeof(AdapterInfo));
				    var buffer = Marshal.AllocHGlobal(new IntPtr(nSize));
				    var status = GetAdaptersInfo(buffer, ref nSize);
				    // Only one retry is made; if the second call also fails, status stays non-zero
				    // and nothing is read.
				    if (status == ERROR_BUFFER_OVERFLOW) {  // too small
					    buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(nSize));
					    status = GetAdaptersInfo(buffer, ref nSize);
				    }
				    if (status == 0) {
					    var moreToGet = buffer;
					    do {
						    value = string.Empty;
						    // Each record is copied out of native memory, and its Next pointer
						    // leads to the following record inside the same buffer.
						    var adptAdapter = (AdapterInfo)Marshal.PtrToStructure(moreToGet, typeof(AdapterInfo));
						    // Only the first AddressLength bytes count: with AddressLength 6, six
						    // formatted bytes are joined and the rest of the array is ignored.
						    for (var ctr = 0; ctr < adptAdapter.AddressLength; ctr++) {
							    value = value + adptAdapter.Address[ctr].ToString((string)GetResourceString(24136));
						    }
						    result.Add(value);
						    moreToGet = adptAdapter.Next;
					    } while (moreToGet != IntPtr.Zero);
				    }
				    // Freed only after the walk, because every Next pointer points into this
				    // buffer.
				    Marshal.FreeHGlobal(buffer);
			    } catch {
			    }
			    return result.ToArray();
		    }

		    /// <summary>
		    /// Each instance runs the shared component initializer; the static constructor below
		    /// runs the static initializer once, before the type is first used.
		    /// </summary>
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    public AdapterInfoReader()
		    {
			    InitializeRuntime();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    static AdapterInfoReader()
		    {
			    InitializeStatics();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    internal static object GetResourceString(int id)
		    {
			    return ResourceStrings.StringTable.GetString(id);
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    internal static void InitializeRuntime()
		    {
			    Startup.ComponentInitializer.Initialize();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    internal static void InitializeStatics()
		    {
			    StaticInitializer.StaticInitializer.Initialize();
		    }
        }
		
		#endregion
		
		#region DiskSerial
		internal partial class DiskSerialReader
        {
		    #region Constants
		
		    /// <summary>
		    /// CreateFile returns -1 as a handle when it fails to open the device.
		    /// </summary>
		    const int INVALID_HANDLE_VALUE = -1;
		    /// <summary>
		    /// Control code of IOCTL_STORAGE_QUERY_PROPERTY, which fills a
		    /// STORAGE_DEVICE_DESCRIPTOR into the output buffer.
		    /// </summary>
		    const uint IOCTL_STORAGE_QUERY_PROPERTY = 0x002D1400;
		    const int OutBufferSize                 = 1024;
		    const int MaxAttempt                    = 16;
		
		    #endregion

		
		    [DllImport("kernel32.dll")]   
		    private static extern IntPtr CreateFile(string filename, uint desiredAccess, int shareMode, IntPtr securityAttributes, int creationDisposition, int flagsAndAttributes, IntPtr templateFile);
		   
		    [DllImport("kernel32.dll")]   
		    private static extern bool CloseHandle(IntPtr hHandle);

		    [DllImport("kernel32.dll", SetLastError=true)]         
		    internal static extern bool DeviceIoControl(IntPtr hDevice, uint choCode, IntPtr inBuffer, uint inBufSize,[Out]IntPtr outBuffer, uint outBufSize, ref uint byteRet, IntPtr overlap);
		    
		    /// <summary>
		    /// Probes device indices in order and returns the first non-empty serial number; if
		    /// none is found, or an exception is thrown, it returns a fixed resource string
		    /// instead.
		    /// </summary>
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    internal static string ReadSerialNumber()
		    {
			    try {
				    // Up to 16 devices are tried, numbered 0 to 15 and appended to a resource path
				    // prefix.
				    for (var drive = 0; drive < MaxAttempt; drive++) {
					    var devicePath = (string)GetResourceString(25516) + drive.ToString();
					    IntPtr hFile;
					    // On NT, access 0 lets the device be queried without read or write rights,
					    // share mode 3 allows shared read and write, and disposition 3 is
					    // OPEN_EXISTING; the other branch passes disposition 1, CREATE_NEW, and a
					    // different path.
					    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
						    hFile = CreateFile((string)GetResourceString(25554), 0u, 0, IntPtr.Zero, 1, 0, IntPtr.Zero);
					    else
						    hFile = CreateFile(devicePath, 0u, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);

					    if ((int)hFile != INVALID_HANDLE_VALUE) {
						    var query = default(StorageQuery);
						    query.QueryType = StorageQueryType.PropertyStandardQuery;
						    query.PropertyId = StoragePropertyId.StorageDeviceProperty;
						    // The query struct is marshalled into native memory because
						    // DeviceIoControl takes raw pointers.
						    var querySize = (uint)Marshal.SizeOf(typeof(StorageQuery));
						    IntPtr oidPtr = Marshal.AllocHGlobal((int)querySize);
						    Marshal.StructureToPtr(query, oidPtr, true);
						    IntPtr outBuffer = Marshal.AllocHGlobal(OutBufferSize);
						    uint cbRet = 0u;
						    // A 1024-byte output buffer holds the fixed descriptor followed by the
						    // strings its offsets point to.
						    if (DeviceIoControl(hFile, IOCTL_STORAGE_QUERY_PROPERTY, oidPtr, querySize, outBuffer, OutBufferSize, ref cbRet, IntPtr.Zero)) {
							    var descriptor = (StorageDescriptor)Marshal.PtrToStructure(outBuffer, typeof(StorageDescriptor));
							    var basePtr = outBuffer.ToInt64();
							    string serialNumber = string.Empty;
							    // The offset counts from the start of outBuffer, and 0 means the
							    // device reports no serial; an offset of 0x60 reads the ANSI
							    // string at outBuffer + 0x60.
							    if (descriptor.SerialNumberOffset != 0u)
								    serialNumber = Marshal.PtrToStringAnsi((IntPtr)(basePtr + descriptor.SerialNumberOffset));
							    // An empty serial does not end the search; the buffers are freed
							    // and the next device index is tried.
							    if (serialNumber != null && serialNumber.Length > 0) {
								    Marshal.FreeHGlobal(outBuffer);
								    Marshal.FreeHGlobal(oidPtr);
								    CloseHandle(hFile);
								    return serialNumber;
							    }
						    }
						    Marshal.FreeHGlobal(outBuffer);
						    Marshal.FreeHGlobal(oidPtr);
					    }
					    // Reached for every index whose serial was not returned, including indices
					    // whose open failed.
					    CloseHandle(hFile);
				    }
			    } catch {
			    }
			    // Fallback value when no device gave a serial.
			    return (string)GetResourceString(25582);
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    public DiskSerialReader()
		    {
			    InitializeRuntime();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    static DiskSerialReader()
		    {
			    InitializeStatics();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    static void InitializeRuntime()
		    {
			    Startup.ComponentInitializer.Initialize();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    static void InitializeStatics()
		    {
			    StaticInitializer.StaticInitializer.Initialize();
		    }

		    [MethodImpl(MethodImplOptions.NoInlining)]
		    static object GetResourceString(System.Int32 id)
		    {
			    return ResourceStrings.StringTable.GetString(id);
		    }
        }

		/// <summary>
		/// STORAGE_QUERY_TYPE: only the standard query is used.
		/// </summary>
		internal enum StorageQueryType
		{
			PropertyStandardQuery = 0
		}

		/// <summary>
		/// STORAGE_PROPERTY_ID: only the device property is used.
		/// </summary>
		internal enum StoragePropertyId
		{
			StorageDeviceProperty = 0
		}

		/// <summary>
		/// STORAGE_PROPERTY_QUERY, the input of IOCTL_STORAGE_QUERY_PROPERTY.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct StorageQuery
		{
			/// <summary>
			/// Field order must match the native STORAGE_PROPERTY_QUERY, because sequential layout
			/// fixes each field's offset.
			/// </summary>
			public StoragePropertyId PropertyId;
			public StorageQueryType QueryType;
			public byte AdditionalParameters;
		}

		/// <summary>
		/// STORAGE_DEVICE_DESCRIPTOR; the offsets count from the start of the output buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct StorageDescriptor
		{
			/// <summary>
			/// Sequential layout lets the offset fields land where the native descriptor puts them.
			/// </summary>
			public uint Version;
			public uint Size;
			public byte DeviceType;
			public byte DeviceTypeModifier;
			public byte RemovableMedia;
			public byte CommandQueueing;
			public uint VendorIdOffset;
			public uint ProductIdOffset;
			public uint ProductRevisionOffset;
			public uint SerialNumberOffset;
			public int BusType;
			public uint RawPropertiesLength;
			public byte RawDeviceProperties;
		}
		
		#endregion
		
		#region KeyMaterial
		
        internal sealed partial class KeyMaterial
        {
		
            /// <summary>
            /// Holds a LicenseRecord once the constructor or LoadFile creates one.
            /// </summary>
            private Object Record;
            private Object KeyBytes;
            private Object ContentText;
            /// <summary>
            /// True only after LoadFile has read a file of exactly 32 bytes.
            /// </summary>
            private Boolean IsBinaryFormat;

            /**
             * Constructor
             */
            [MethodImpl(MethodImplOptions.NoInlining)]
            public KeyMaterial()
            {
                InitializeDependencies();
                // Empty defaults stay in place if random generation throws, and Record then stays
                // null.
                KeyBytes = new byte[0];
                ContentText = "";

                try
                {
                    var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();

                    // A fresh 32-byte random key is the default until LoadFile replaces it.
                    KeyBytes = new byte[32];

                    rng.GetBytes((byte[])KeyBytes);

                    Record = new LicenseRecord();
                    IsBinaryFormat = false;
                }
                catch
                {
                }
            }

            /// <summary>
            /// Fills the key and content from a file, trying the raw 32-byte layout first and the
            /// text layout second; any exception is swallowed, so fields set before the failure
            /// keep their new values.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadFile(string reportPath)
            {
                string[] lines = null;
                try
                {
                    //Attempting to load as legacy format where the key
                    //was the body of the file and always 32 bytes in length.
                    bool done = false;
                    using (Stream stream = new FileStream(reportPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        using (BinaryReader sr = new BinaryReader(stream))
                        {
                            // File length alone picks the format, so a 32-byte file is always read
                            // as raw key bytes.
                            if (sr.BaseStream.Length == 32)
                            {
                                SetKeyBytes(new byte[sr.BaseStream.Length]);
                                SetKeyBytes(sr.ReadBytes((int)sr.BaseStream.Length));

                                done = true;
                                IsBinaryFormat = true;
                            }

                            //Close resources.
                            sr.Close();
                            stream.Close();
                        }
                    }

                    //Else attempting to load as regular text format
                    //where the key and the content were the first line of the file.
                    if (!done)
                    {
                        IsBinaryFormat = false;
                        using (StreamReader sr = new StreamReader(reportPath))
                        {
                            // Only the first line is read, and it must hold the Base64 key, a '|',
                            // then the content.
                            var firstLine = (string)sr.ReadLine();

                            lines = (string[])SplitString(firstLine, new char[] { '|' });

                            // If the line has no '|', reading lines[1] throws after KeyBytes has
                            // already been replaced.
                            KeyBytes = DecodeBase64(lines[0]);
                            ContentText = lines[1];
                            Record = new LicenseRecord();

                            ImportXmlKey(GetVerifier(), ContentText);

                            // When the loaded content differs in length from the verifier's
                            // exported form with false, it is replaced by the export with true.
                            if (GetStringLength(ContentText) != GetStringLength(ExportXmlKey(GetVerifier(), false)))
                            {
                                ContentText = ExportXmlKey(GetVerifier(), true);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
			
		}

		/// <summary>
		/// The RSA key that verifies licence signatures. The key work is done by the platform's
		/// RSA; FromXmlString, ToXmlString and Clear come from the RSA base class.
		/// </summary>
		internal sealed class LicenseRecord : RSA
		{
			/// <summary>
			/// Every RSA operation is delegated to this platform instance, which this class
			/// disposes.
			/// </summary>
			private RSA provider;

			public LicenseRecord()
			{
				provider = RSA.Create();
			}

			public override RSAParameters ExportParameters(bool includePrivateParameters)
			{
				return provider.ExportParameters(includePrivateParameters);
			}

			public override void ImportParameters(RSAParameters parameters)
			{
				provider.ImportParameters(parameters);
			}

			/// <summary>
			/// True when signature is the PKCS#1 v1.5 signature of the SHA-1 hash of data.
			/// </summary>
			public bool CheckSignature(byte[] data, byte[] signature)
			{
				// The SHA-1 hash is computed over data here, so callers pass the raw bytes, not a
				// hash.
				return provider.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
			}

			protected override void Dispose(bool disposing)
			{
				// The inner provider is released only on explicit disposal, not during
				// finalization.
				if (disposing)
				{
					provider.Dispose();
				}
				base.Dispose(disposing);
			}
		}
       
        #endregion
		
    }
}
