/*
 * Gathers a machine's processor, baseboard and BIOS identifiers through WMI into a CipherStream of
 * named sections, and converts between text, bytes and hex strings around the class's cipher
 * routines. The static wrappers around DecryptStream, EncryptStreamWithKey and ProcessBytes each
 * build a fresh ArithmeticSupport and pass it the input bytes in a MemoryStream rewound to
 * position 0. Dates travel as four bytes (two for the year, then month and day), which EncodeDate
 * encrypts into three-hex-digit groups and DecodeDate reads back. EncryptToString emits two hex
 * digits per byte, the format ToByteArray and so ReadTextFromBytes take as input.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;

namespace Licensing2
{
	internal sealed partial class ArithmeticSupport
	{
		/// <summary>
		/// Each WMI class is read in its own try block with an empty catch, so a failing query
		/// drops only that section while the others are still collected; the result may hold
		/// anywhere from zero to three sections.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static CipherStream CollectInventory()
		{
			CipherStream inventory;
			inventory = new CipherStream();
			ManagementClass managementClass;
			ManagementObjectCollection managementObjectCollection;
			try
			{
				managementClass = new ManagementClass("Win32_Processor");
				managementObjectCollection = managementClass.GetInstances();
				// The break after the first instance means only the first processor reported is
				// recorded.
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					ConfigWriter cpuSection = new ConfigWriter("CPU");
					// A missing property is stored as an empty value, so each section keeps the
					// same keys whether or not WMI reports them.
					if (managementObject["SerialNumber"] == null)
					{
						cpuSection.Add("SerialNumber", "", "");
					}
					else
					{
						cpuSection.Add("SerialNumber", managementObject["SerialNumber"].ToString(), "");
					}
					if (managementObject["Name"] == null)
					{
						cpuSection.Add("Name", "", "");
					}
					else
					{
						cpuSection.Add("Name", managementObject["Name"].ToString(), "");
					}
					if (managementObject["ProcessorId"] == null)
					{
						cpuSection.Add("ProcessorId", "", "");
					}
					else
					{
						cpuSection.Add("ProcessorId", managementObject["ProcessorId"].ToString(), "");
					}
					inventory.Add(cpuSection);
					break;
				}
			}
			catch
			{
			}
			try
			{
				managementClass = new ManagementClass("Win32_BaseBoard");
				managementObjectCollection = managementClass.GetInstances();
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					ConfigWriter baseboardSection = new ConfigWriter("Baseboard");
					if (managementObject["SerialNumber"] == null)
					{
						baseboardSection.Add("SerialNumber", "", "");
					}
					else
					{
						baseboardSection.Add("SerialNumber", managementObject["SerialNumber"].ToString(), "");
					}
					inventory.Add(baseboardSection);
					break;
				}
			}
			catch
			{
			}
			try
			{
				managementClass = new ManagementClass("Win32_BIOS");
				managementObjectCollection = managementClass.GetInstances();
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					ConfigWriter biosSection = new ConfigWriter("BIOS Maker");
					if (managementObject["SerialNumber"] == null)
					{
						biosSection.Add("SerialNumber", "", "");
					}
					else
					{
						biosSection.Add("SerialNumber", managementObject["SerialNumber"].ToString(), "");
					}
					if (managementObject["Manufacturer"] == null)
					{
						biosSection.Add("Manufacturer", "", "");
					}
					else
					{
						biosSection.Add("Manufacturer", managementObject["Manufacturer"].ToString(), "");
					}
					if (managementObject["Version"] == null)
					{
						biosSection.Add("Version", "", "");
					}
					else
					{
						biosSection.Add("Version", managementObject["Version"].ToString(), "");
					}
					inventory.Add(biosSection);
					break;
				}
			}
			catch
			{
			}
			return inventory;
		}

		/// <summary>
		/// Each byte of primaryInput becomes two uppercase hex digits, so "AB" (0x41, 0x42) gives
		/// "4142"; FormatHexBytes does the same for any array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ToHexString()
		{
			byte[] array;
			string text;
			int num;
			array = GetBytes();
			text = "";
			for (num = 0; num < array.Length; num++)
			{
				text = string.Concat(text, array[num].ToString("X2"));
			}
			return text;
		}

		/// <summary>
		/// The year's decimal digits are read as hex, so 2024 becomes bytes 0x20 and 0x24, which
		/// DecodeDate prints back with X2 as "2024". Substring(0, 2) and Substring(2, 2) need a
		/// year of at least four digits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeDate(DateTime date)
		{
			byte[] array;
			array = new byte[4];
			array[0] = ParseByte(date.Year.ToString().Substring(0, 2));
			array[1] = ParseByte(date.Year.ToString().Substring(2, 2));
			array[2] = ToByte(date.Month);
			array[3] = ToByte(date.Day);
			return EncodeDateBytes(array);
		}

		/// <summary>
		/// The string is read in groups of three hex digits, one byte per group; trailing
		/// characters short of a full group are dropped by the integer division, and a group above
		/// FF makes ParseByte throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime DecodeDate(object encoded)
		{
			byte[] array;
			int num;
			MemoryStream memoryStream;
			ArithmeticSupport support;
			array = new byte[((string)encoded).Length / 3];
			for (num = 0; num < ((string)encoded).Length / 3; num++)
			{
				array[num] = ParseByte(((string)encoded).Substring(num * 3, 3));
			}
			memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			// The write leaves the stream positioned at its end, so it is set back to 0 before
			// being handed on.
			memoryStream.Position = 0L;
			support = new ArithmeticSupport();
			array = support.DecryptStream(memoryStream, true);
			// Bytes 0 and 1, as two hex digits each, rebuild the year text, for example 0x20 and
			// 0x24 give "2024"; bytes 2 and 3 are month and day as plain numbers, and DateTime
			// throws if any is out of range.
			return new DateTime(Convert.ToInt32(array[0].ToString("X2") + array[1].ToString("X2")), (int)array[2], (int)array[3]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string FormatHexBytes(object array)
		{
			string text;
			int num;
			text = "";
			for (num = 0; num < ((byte[])array).Length; num++)
			{
				// An empty array gives an empty string.
				text = string.Concat(text, ((byte[])array)[num].ToString("X2"));
			}
			return text;
		}

		/// <summary>
		/// The decrypted bytes become text through GetTextEncoding rather than one character per
		/// byte.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecompressToString(object array)
		{
			MemoryStream memoryStream;
			ArithmeticSupport support;
			memoryStream = new MemoryStream();
			memoryStream.Write((byte[])array, 0, ((byte[])array).Length);
			memoryStream.Position = 0L;
			support = new ArithmeticSupport();
			return ConvertToString(support.DecryptStream(memoryStream, true));
		}

		/// <summary>
		/// Every character must have a code of at most 255, or Convert.ToByte throws
		/// OverflowException. The cipher output passes through BytesToString and then EncodeText,
		/// so each output byte ends up as two hex digits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncryptToString(object byt, object key)
		{
			byte[] array;
			int num;
			MemoryStream memoryStream;
			ArithmeticSupport support;
			byte[] array2;
			array = new byte[((string)byt).Length];
			for (num = 0; num < ((string)byt).Length; num++)
			{
				array[num] = Convert.ToByte(((string)byt)[num]);
			}
			memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			support = new ArithmeticSupport();
			array2 = support.EncryptStreamWithKey(memoryStream, (byte[])key, true);
			return EncodeText(BytesToString(array2));
		}

		/// <summary>
		/// Unlike EncryptToString, input and output here are raw one-character-per-byte strings
		/// with no hex layer; characters above 255 throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecryptToString(object byt, object key)
		{
			byte[] array;
			int num;
			MemoryStream memoryStream;
			ArithmeticSupport support;
			byte[] array2;
			array = new byte[((string)byt).Length];
			for (num = 0; num < ((string)byt).Length; num++)
			{
				array[num] = Convert.ToByte(((string)byt)[num]);
			}
			memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			support = new ArithmeticSupport();
			array2 = support.ProcessBytes(memoryStream, (byte[])key, true);
			return BytesToString(array2);
		}

		/// <summary>
		/// The input is hex text with two digits per byte, as EncryptToString produces; the
		/// ProcessBytes result is returned one character per byte.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReadTextFromBytes(object mot, object key)
		{
			byte[] array;
			string text;
			int num;
			byte[] array2;
			MemoryStream memoryStream;
			ArithmeticSupport support;
			array = ToByteArray(mot);
			memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			support = new ArithmeticSupport();
			array2 = support.ProcessBytes(memoryStream, (byte[])key, true);
			text = "";
			for (num = 0; num < array2.Length; num++)
			{
				text += (char)array2[num];
			}
			return text;
		}

		/// <summary>
		/// The primary key text as bytes, one byte per character, as the ciphers take it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] GetBytes()
		{
			byte[] array;
			int num;
			// Convert.ToByte throws OverflowException for any character above 255.
			array = new byte[((string)primaryInput).Length];
			for (num = 0; num < array.Length; num++)
			{
				array[num] = Convert.ToByte(((string)primaryInput)[num]);
			}
			return array;
		}

		/// <summary>
		/// Reads hex digits as one byte: "20" gives 0x20.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte ParseByte(string text)
		{
			// Throws OverflowException when the digits exceed FF and FormatException on a non-hex
			// character.
			return Convert.ToByte(text, 16);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte ToByte(int value)
		{
			// Throws OverflowException outside 0 to 255; month and day always fit.
			return Convert.ToByte(value);
		}

		/// <summary>
		/// Encrypts the date bytes with the keys DecodeDate decrypts with and writes each
		/// encrypted byte as three hex digits, the groups DecodeDate reads back with ParseByte.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeDateBytes(byte[] array)
		{
			byte[] encrypted;
			string text;
			int num;
			encrypted = new ArithmeticSupport().EncryptBytesByMode(array, true);
			text = "";
			for (num = 0; num < encrypted.Length; num++)
			{
				// X3 pads to three digits, so 0x0A becomes "00A"; DecodeDate relies on this fixed
				// width to split the groups.
				text = string.Concat(text, encrypted[num].ToString("X3"));
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ConvertToString(byte[] array)
		{
			return GetTextEncoding().GetString(array);
		}

		/// <summary>
		/// One character per byte, with the same code (0 to 255).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string BytesToString(byte[] array)
		{
			string text;
			int num;
			text = "";
			for (num = 0; num < array.Length; num++)
			{
				text += (char)array[num];
			}
			return text;
		}

		/// <summary>
		/// Two hex digits per character code; ToByteArray reads them back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeText(string text)
		{
			string result;
			int num;
			result = "";
			for (num = 0; num < text.Length; num++)
			{
				result = string.Concat(result, ((int)text[num]).ToString("X2"));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] ToByteArray(object text)
		{
			byte[] array;
			int num;
			// An odd trailing character is ignored because the length is halved by integer
			// division.
			array = new byte[((string)text).Length / 2];
			for (num = 0; num < array.Length; num++)
			{
				array[num] = ParseByte(((string)text).Substring(num * 2, 2));
			}
			return array;
		}
	}
}
