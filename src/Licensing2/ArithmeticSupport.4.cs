/*
 * Reads machine identifiers from helper readers and WMI class instances, caches them in static
 * fields, and joins them into composite strings with a decoded separator. Each cached getter
 * checks its ready flag, computes the value, sets the flag, and returns the stored value on every
 * later call. The two composite getters call the cached device and network getters, so their first
 * call triggers those reads. The three query methods follow one pattern: take the first instance
 * whose named property yields a non-empty string, skip instances that throw, and return "" on any
 * outer failure.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryCachedDeviceId()
        {
            // The ready flag is set after the try block, so a failed read is not retried.
            // cachedValue9 keeps whatever it held before, for the rest of the run.
            if (!cachedReady9)
            {
                try
                {
                    // A null return here throws on Length and lands in the outer catch, which
                    // leaves cachedValue9 unassigned. The WMI scan below runs only when the reader
                    // returns an empty string.
                    string text = (string)DiskSerialReader.ReadSerialNumber();
                    if (text.Length == 0)
                    {
                        text = string.Empty;
                        ManagementClass managementClass = new ManagementClass((string)DecodeString(24632));
                        ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                        foreach (ManagementObject managementObject in managementObjectCollection)
                        {
                            // Enumeration continues only until an instance has produced a value,
                            // so the first qualifying instance wins.
                            if (text != string.Empty)
                            {
                                break;
                            }
                            try
                            {
                                // An instance qualifies only when the first property is present
                                // and true and the second is present and non-empty. A failed bool
                                // cast or property lookup is swallowed by the inner catch, and the
                                // loop moves on to the next instance.
                                if (managementObject[(string)DecodeString(24702)] != null
                                    && (bool)managementObject[(string)DecodeString(24702)]
                                    && managementObject[(string)DecodeString(24724)] != null
                                    && managementObject[(string)DecodeString(24724)].ToString().Length > 0)
                                {
                                    text = (string)NormalizeValue(managementObject[(string)DecodeString(24724)].ToString());
                                    // The value is trimmed first, then every occurrence of the
                                    // decoded substring is removed. For example, a value "x-y"
                                    // with "-" removed would become "xy".
                                    text = text.Replace((string)DecodeString(24748), "");
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // If no instance qualified, the cached value is the empty string.
                    cachedValue9 = text;
                }
                catch
                {
                }
                cachedReady9 = true;
            }
            // A null cachedValue9 does not equal string.Empty, so it is returned as null.
            if ((string)cachedValue9 == string.Empty)
            {
                cachedValue9 = "";
            }
            return (string)cachedValue9;
        }

        /// <summary>
        /// Trims white space from both ends of the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NormalizeValue(object text)
        {
            // The argument must be a string. A non-string throws InvalidCastException, and null
            // throws NullReferenceException.
            return ((string)text).Trim();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadCachedMachineKey()
        {
            if (!cachedReady10)
            {
                try
                {
                    // The result is the device id, the separator, then the network value, so "A",
                    // separator S and "B" give "AS B" without the space. If either getter throws,
                    // the catch keeps the previous value, and the flag below still stops any
                    // retry.
                    cachedValue10 = string.Concat(QueryCachedDeviceId(), DecodeString(24130), LoadCachedNetworkValue());
                }
                catch
                {
                }
                cachedReady10 = true;
            }
            if ((string)cachedValue10 == string.Empty)
            {
                cachedValue10 = "";
            }
            return (string)cachedValue10;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string BuildCompositeFingerprint()
        {
            if (!cachedReady11)
            {
                try
                {
                    // There are five slots: device id, separator, network value, the same
                    // separator again, and volume serial. This makes the string an extension of
                    // the machine key with a third field appended.
                    string[] e = new string[5];
                    e[0] = (string)QueryCachedDeviceId();
                    e[1] = (string)DecodeString(24130);
                    e[2] = (string)LoadCachedNetworkValue();
                    e[3] = (string)DecodeString(24130);
                    e[4] = (string)LoadCachedVolumeSerial();
                    // If any of the three getters throws, nothing is assigned, and the flag below
                    // is still set.
                    cachedValue11 = string.Concat(e);
                }
                catch
                {
                }
                cachedReady11 = true;
            }
            if ((string)cachedValue11 == string.Empty)
            {
                cachedValue11 = "";
            }
            return (string)cachedValue11;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LoadCachedNetworkValue()
        {
            if (!cachedReady12)
            {
                // There is no try block here. If ReadMacAddress throws, the ready flag stays
                // false and the next call reads again.
                cachedValue12 = ReadMacAddress();
                cachedReady12 = true;
            }
            return (string)cachedValue12;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryFirstWmiProperty()
        {
            // The result is not cached, so every call enumerates the WMI instances again.
            string result;
            try
            {
                string text = string.Empty;
                // The same decoded class name is used by all three query methods in this part.
                // Each method reads a different property from it.
                ManagementClass managementClass = new ManagementClass((string)DecodeString(23988));
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    try
                    {
                        if (managementObject.Properties[(string)DecodeString(24754)] != null
                            && managementObject.Properties[(string)DecodeString(24754)].Value != null
                            && text == string.Empty)
                        {
                            text = managementObject.Properties[(string)DecodeString(24754)].Value.ToString();
                            // A property whose value renders as an empty string does not stop the
                            // loop. Text is reset and the next instance is tried.
                            if (text.Length != 0)
                            {
                                break;
                            }
                            text = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }
                if (text == string.Empty)
                {
                    text = "";
                }
                result = text;
            }
            catch
            {
                // Failure to create the class or enumerate its instances yields the empty string
                // rather than an exception.
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LoadCachedVolumeSerial()
        {
            if (!cachedReady13)
            {
                // If ReadDiskSerial throws, the flag is not set, so the read is retried on the
                // next call.
                cachedValue13 = ReadDiskSerial();
                cachedReady13 = true;
            }
            return (string)cachedValue13;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryWmiPropertyAlternate()
        {
            string result;
            try
            {
                string text = string.Empty;
                ManagementClass managementClass = new ManagementClass((string)DecodeString(23988));
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    try
                    {
                        if (text == string.Empty
                            && managementObject.Properties[(string)DecodeString(23904)] != null
                            && managementObject.Properties[(string)DecodeString(23904)].Value != null)
                        {
                            // ToString on the property value is taken as is, without trimming. A
                            // value of only spaces therefore counts as non-empty and ends the
                            // loop.
                            text = managementObject.Properties[(string)DecodeString(23904)].Value.ToString();
                            if (text.Length != 0)
                            {
                                break;
                            }
                            text = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }
                if (text == string.Empty)
                {
                    text = "";
                }
                result = text;
            }
            catch
            {
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LoadCachedBoardSerial()
        {
            // There is no try block here. If ReadBoardSerial throws, the flag stays false and the
            // read is repeated on the next call.
            if (!cachedReady14)
            {
                cachedValue14 = ReadBoardSerial();
                cachedReady14 = true;
            }
            return (string)cachedValue14;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryBiosWmiValue()
        {
            string result;
            try
            {
                string text = string.Empty;
                ManagementClass managementClass = new ManagementClass((string)DecodeString(23988));
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    try
                    {
                        if (text == string.Empty
                            && managementObject.Properties[(string)DecodeString(24448)] != null
                            && managementObject.Properties[(string)DecodeString(24448)].Value != null)
                        {
                            text = managementObject.Properties[(string)DecodeString(24448)].Value.ToString();
                            if (text.Length != 0)
                            {
                                break;
                            }
                            text = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }
                if (text == string.Empty)
                {
                    text = "";
                }
                result = text;
            }
            catch
            {
                // Any exception outside the per-instance try, such as when creating
                // ManagementClass, returns the empty string.
                result = "";
            }
            return result;
        }
    }
}
