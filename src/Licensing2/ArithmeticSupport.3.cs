/*
 * Builds a hardware-derived string from MD5 digests and caches values read from Windows Management
 * Instrumentation (WMI). AssembleConfigString fills its caches through PrepareIdentifiers, then
 * hashes each of four identifiers and appends two hex-formatted digest bytes plus a separator for
 * each. An excluded identifier is replaced by a hash of the string built so far, so each group
 * depends on the earlier ones. The two WMI query methods share one pattern: enumerate class
 * instances, filter them, keep the last path segment of the first surviving value, and cache the
 * result once per process.
 */
using System.Management;
using System.Runtime.CompilerServices;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        /// <summary>
        /// Cache for QueryManagementPathLeaf; the flag is set before the query runs, so the value
        /// is computed at most once.
        /// </summary>
        private static object cachedValue1;
        private static bool cachedReady1;
        /// <summary>
        /// Same cache pair for QueryManagementAltLeaf, kept separate because that method filters
        /// fewer instances.
        /// </summary>
        private static object cachedValue2;
        private static bool cachedReady2;

        /// <summary>
        /// Each of the four groups adds two formatted digest bytes followed by the separator, and a
        /// final pair ends the string with no separator. With all flags false and S as the starting
        /// string, the result is S, then bytes 15 and 7 of MD5(S) plus the separator, then bytes 2
        /// and 14 of the hash of that longer string, and so on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string AssembleConfigString(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth)
        {
            string format = (string)DecodeString(24136);
            string separator = (string)DecodeString(24130);
            string result = "";
            byte[] digest;

            PrepareIdentifiers(true);

            if (includeFirst)
            {
                // Included identifiers always contribute bytes 3 and 11 of their own digest,
                // whatever their position.
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), QueryCachedDeviceId()));
                result = result + digest[3].ToString(format);
                result = string.Concat(result, digest[11].ToString(format), separator);
            }
            else
            {
                // An excluded first identifier starts the string with a fixed decoded value and no
                // separator, unlike every other group.
                result = (string)DecodeString(24144);
            }

            if (includeSecond)
            {
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), LoadCachedNetworkValue()));
                result = result + digest[3].ToString(format);
                result = string.Concat(result, digest[11].ToString(format), separator);
            }
            else
            {
                // The fallback hashes the accumulated string rather than an identifier, so it
                // changes whenever any earlier group changes; each position uses a different byte
                // pair.
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), result));
                result = result + digest[15].ToString(format);
                result = string.Concat(result, digest[7].ToString(format), separator);
            }

            if (includeThird)
            {
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), LoadCachedVolumeSerial()));
                result = result + digest[3].ToString(format);
                result = string.Concat(result, digest[11].ToString(format), separator);
            }
            else
            {
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), result));
                result = result + digest[2].ToString(format);
                result = string.Concat(result, digest[14].ToString(format), separator);
            }

            if (includeFourth)
            {
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), LoadCachedBoardSerial()));
                result = result + digest[3].ToString(format);
                result = string.Concat(result, digest[11].ToString(format), separator);
            }
            else
            {
                digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), result));
                result = result + digest[1].ToString(format);
                result = string.Concat(result, digest[9].ToString(format), separator);
            }

            // The closing pair is a checksum over everything appended so far, with no trailing
            // separator.
            digest = (byte[])ComputeDigest(EncodeText(GetTextEncoding(), result));
            result = result + digest[1].ToString(format);
            result = result + digest[9].ToString(format);
            return result;
        }

        /// <summary>
        /// With load set, reads the four identifiers up front so their caches are filled before
        /// the string is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PrepareIdentifiers(bool load)
        {
            if (load)
            {
                QueryCachedDeviceId();
                LoadCachedNetworkValue();
                LoadCachedVolumeSerial();
                LoadCachedBoardSerial();
            }
        }

        /// <summary>
        /// MD5 of the bytes: 16 bytes, enough for the indexes up to 15 used above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ComputeDigest(object bytes)
        {
            return System.Security.Cryptography.MD5.Create().ComputeHash((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object EncodeText(object encoding, object text)
        {
            return ((System.Text.Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryManagementPathLeaf()
        {
            if (cachedReady1)
            {
                return (string)cachedValue1;
            }
            // Setting the flag first means a failed or empty query is never retried; later calls
            // get the cached value, which is an empty string after an exception.
            cachedReady1 = true;

            try
            {
                string value = string.Empty;
                ManagementClass managementClass = new ManagementClass((string)DecodeString(24158));
                ManagementObjectCollection instances = managementClass.GetInstances();
                // Instances are checked in enumeration order, and the first one that passes every
                // filter ends the loop.
                foreach (ManagementObject item in instances)
                {
                    // An exception on a single instance only skips that instance; the outer catch
                    // handles failures in the query itself.
                    try
                    {
                        if (value == string.Empty)
                        {
                            PropertyDataCollection properties = item.Properties;
                            string pathName = (string)DecodeString(24192);
                            if (properties[pathName] == null || properties[pathName].Value == null)
                            {
                                // Instances without the path property or without its value are
                                // skipped before any filter runs.
                                continue;
                            }
                            value = properties[pathName].Value.ToString();
                            // A path that contains the decoded marker is discarded, though the
                            // remaining filters still read this instance's properties.
                            if (value.Length > 0 && value.IndexOf((string)DecodeString(24218)) >= 0)
                            {
                                value = "";
                            }

                            string descriptionName = (string)DecodeString(24236);
                            // The description is passed through NormalizeValue before the
                            // substring test, so the match runs on the normalized form.
                            if (properties[descriptionName] != null && properties[descriptionName].Value != null
                                && NormalizeValue(properties[descriptionName].Value.ToString()).IndexOf((string)DecodeString(24258)) >= 0)
                            {
                                value = "";
                            }

                            string kindName = (string)DecodeString(24280);
                            // The kind property is optional; when present, either of two decoded
                            // values rejects the instance.
                            if (properties[kindName] != null && properties[kindName].Value != null)
                            {
                                if (properties[kindName].Value.ToString() == (string)DecodeString(24310))
                                {
                                    value = "";
                                }
                                if (properties[kindName].Value.ToString() == (string)DecodeString(24320))
                                {
                                    value = "";
                                }
                            }

                            // A non-empty value here has passed every filter; otherwise the value
                            // is reset and the loop moves to the next instance.
                            if (value.Length != 0)
                            {
                                break;
                            }
                            value = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }

                if (value == string.Empty)
                {
                    value = "";
                }
                // The cached value is written before trimming, so an exception during the split
                // would leave the untrimmed string. The catch then replaces it with an empty
                // string.
                cachedValue1 = value;
                if (((string)cachedValue1).Length > 0)
                {
                    // Only the text after the last backslash is kept: "A\B\C" becomes "C", and a
                    // value with no backslash stays whole.
                    string[] parts = ((string)cachedValue1).Split(new char[] { '\\' });
                    cachedValue1 = parts[parts.Length - 1];
                }
            }
            catch
            {
                // Any failure in creating the class or enumerating its instances caches an empty
                // string.
                cachedValue1 = "";
            }
            return (string)cachedValue1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryManagementAltLeaf()
        {
            if (cachedReady2)
            {
                return (string)cachedValue2;
            }
            // Like the first query, this marks the cache ready before querying, so the first
            // result stands for the life of the process.
            cachedReady2 = true;

            try
            {
                string value = string.Empty;
                ManagementClass managementClass = new ManagementClass((string)DecodeString(24158));
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject item in instances)
                {
                    try
                    {
                        if (value == string.Empty)
                        {
                            PropertyDataCollection properties = item.Properties;
                            string pathName = (string)DecodeString(24192);
                            if (properties[pathName] == null || properties[pathName].Value == null)
                            {
                                continue;
                            }
                            value = properties[pathName].Value.ToString();
                            if (value.Length > 0 && value.IndexOf((string)DecodeString(24218)) >= 0)
                            {
                                value = "";
                            }

                            // This variant skips the description filter and applies only the
                            // path-marker and kind checks. It can therefore accept an instance
                            // that the first query rejects.
                            string kindName = (string)DecodeString(24280);
                            if (properties[kindName] != null && properties[kindName].Value != null)
                            {
                                if (properties[kindName].Value.ToString() == (string)DecodeString(24310))
                                {
                                    value = "";
                                }
                                if (properties[kindName].Value.ToString() == (string)DecodeString(24320))
                                {
                                    value = "";
                                }
                            }

                            if (value.Length != 0)
                            {
                                break;
                            }
                            value = string.Empty;
                        }
                    }
                    catch
                    {
                    }
                }

                if (value == string.Empty)
                {
                    value = "";
                }
                cachedValue2 = value;
                if (((string)cachedValue2).Length > 0)
                {
                    // The same last-segment trimming as the first query, applied to this method's
                    // own cache.
                    string[] parts = ((string)cachedValue2).Split(new char[] { '\\' });
                    cachedValue2 = parts[parts.Length - 1];
                }
            }
            catch
            {
                cachedValue2 = "";
            }
            return (string)cachedValue2;
        }
    }
}
