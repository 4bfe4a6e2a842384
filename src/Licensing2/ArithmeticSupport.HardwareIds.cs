/*
 * Reads identifying strings for this machine through WMI (System.Management) and caches each one
 * in a flag-and-field pair on the partial class, so that once a flag is set, later calls return
 * the stored field without querying again. Both adapter readers work in two passes. The first
 * query picks adapters and records a key from each, and the second query's results are searched
 * for the entry whose key matches, whose value becomes the result. The other readers take the
 * first non-empty property value from the instances of a single WMI class. Failures are swallowed
 * and give an empty string, except in ReadUuid, which caches a decoded fallback string.
 */
using System.Collections;
using System.Management;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string ReadAdapterAddress()
            {
                // The flag is set before the query runs, so a query that throws or finds nothing
                // is not retried on later calls.
                if (cachedReady3) return (string)cachedValue3;
                cachedReady3 = true;
                try
                {
                    var array = new ArrayList();
                    // First pass: each instance must have both of the two decoded properties, and
                    // adapters whose type-like property equals either of two decoded values are
                    // skipped.
                    var managementObjectSearcher = new ManagementObjectSearcher((string)DecodeString(24332));
                    foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                    {
                        if (managementObject[(string)DecodeString(24394)] == null || managementObject[(string)DecodeString(24280)] == null)
                        {
                            continue;
                        }
                        if (managementObject[(string)DecodeString(24280)].ToString() == (string)DecodeString(24310) || managementObject[(string)DecodeString(24280)].ToString() == (string)DecodeString(24320))
                        {
                            continue;
                        }
                        // Only this reader applies this third filter; an adapter rejected here is
                        // not recorded for the second pass either, unlike in ReadMacAddress.
                        if (managementObject[(string)DecodeString(24236)] != null && managementObject[(string)DecodeString(24236)].ToString() == (string)DecodeString(24414))
                        {
                            continue;
                        }
                        var text = managementObject[(string)DecodeString(24448)];
                        // A usable value on the first-pass object returns at once. It must be
                        // non-null, must not normalize to empty, and must not start with the
                        // character whose code is 31. For example, a value beginning with (char)31
                        // falls through, and its key is recorded for the second pass.
                        if (text != null && (string)NormalizeValue(text.ToString()) != string.Empty && text.ToString()[0] != GetMarkerChar(31))
                        {
                            cachedValue3 = NormalizeValue(text.ToString());
                            return (string)cachedValue3;
                        }
                        array.Add(managementObject[(string)DecodeString(24394)].ToString());
                    }
                    managementObjectSearcher = new ManagementObjectSearcher((string)DecodeString(24476));
                    var configurations = managementObjectSearcher.Get();
                    // Keys form the outer loop, so the first recorded adapter with a usable
                    // configuration wins, whatever order the configurations come in.
                    foreach (string text3 in array)
                    {
                        foreach (ManagementObject managementObject2 in configurations)
                        {
                            if (managementObject2[(string)DecodeString(24546)] == null || managementObject2[(string)DecodeString(24546)].ToString() != text3 || managementObject2[(string)DecodeString(24448)] == null)
                            {
                                continue;
                            }
                            object obj = managementObject2[(string)DecodeString(24448)];
                            if (obj == null || obj.ToString() == string.Empty || obj.ToString()[0] == GetMarkerChar(31))
                            {
                                // A matching configuration with an empty or (char)31-prefixed
                                // value ends the search for this key only; the next recorded key
                                // is then tried.
                                break;
                            }
                            // Unlike the first-pass return and ReadMacAddress, this result also
                            // has every occurrence of a decoded substring removed after
                            // normalizing.
                            cachedValue3 = ((string)NormalizeValue(obj.ToString())).Replace((string)DecodeString(5342), string.Empty);
                            return (string)cachedValue3;
                        }
                    }
                }
                catch
                {
                    // Any WMI or cast failure caches an empty string, which later calls return
                    // through the early exit.
                    cachedValue3 = string.Empty;
                }

                // Reaching here means no adapter qualified; the empty result is returned but not
                // written to the cache field.
                return string.Empty;
            }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string ReadUuid()
            {
                if (cachedReady4) return (string)cachedValue4;
                cachedReady4 = true;
                try
                {
                    // Whatever QueryUuid returns is cached, including an empty string when no
                    // instance exists.
                    cachedValue4 = QueryUuid();
                }
                catch
                {
                    // On failure, a decoded fallback string is cached instead of an empty one, so
                    // callers never see the exception.
                    cachedValue4 = DecodeString(24556);
                }

                return (string)cachedValue4;
            }

        /// <summary>
        /// The UUID of the first computer system product. Nothing is caught here: ReadUuid
        /// handles every failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string QueryUuid()
            {
                foreach (ManagementObject managementObject in new ManagementClass("Win32_ComputerSystemProduct").GetInstances())
                {
                    // Only the first instance is read. A null UUID property throws on ToString,
                    // and ReadUuid handles that.
                    return managementObject["UUID"].ToString();
                }

                // Empty when the class has no instances.
                return string.Empty;
            }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string ReadMacAddress()
            {
                if (cachedReady5) return (string)cachedValue5;
                cachedReady5 = true;
                try
                {
                    var array = new ArrayList();
                    // Same first-pass filters as ReadAdapterAddress minus its third check, and no
                    // value is taken from this pass; every surviving adapter's key is recorded.
                    foreach (ManagementObject managementObject in new ManagementObjectSearcher((string)DecodeString(24332)).Get())
                    {
                        if (managementObject[(string)DecodeString(24394)] == null || managementObject[(string)DecodeString(24280)] == null)
                        {
                            continue;
                        }
                        if (managementObject[(string)DecodeString(24280)].ToString() != (string)DecodeString(24310) && managementObject[(string)DecodeString(24280)].ToString() != (string)DecodeString(24320))
                        {
                            array.Add(managementObject[(string)DecodeString(24394)].ToString());
                        }
                    }

                    // The configuration collection is fetched once and scanned again for each
                    // recorded key.
                    var configurations = new ManagementObjectSearcher((string)DecodeString(24476)).Get();
                    foreach (string text in array)
                    {
                        foreach (ManagementObject managementObject2 in configurations)
                        {
                            if (managementObject2[(string)DecodeString(24546)] == null || managementObject2[(string)DecodeString(24546)].ToString() != text || managementObject2[(string)DecodeString(24448)] == null)
                            {
                                continue;
                            }
                            var text3 = managementObject2[(string)DecodeString(24448)];
                            if (text3 == null || text3.ToString() == string.Empty || text3.ToString()[0] == GetMarkerChar(31))
                            {
                                // An unusable value for a matched key moves the search on to the
                                // next recorded key.
                                break;
                            }
                            // Normalized only; no substring is removed here.
                            cachedValue5 = NormalizeValue(text3.ToString());
                            return (string)cachedValue5;
                        }
                    }
                }
                catch
                {
                    cachedValue5 = string.Empty;
                }

                return string.Empty;
            }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string ReadDiskSerial()
            {
                if (!cachedReady6)
                {
                    try
                    {
                        var empty = string.Empty;
                        // The instances are scanned in order until one yields a non-empty value
                        // for the decoded property.
                        var managementClass = new ManagementClass((string)DecodeString(24036));
                        foreach (ManagementObject managementObject in managementClass.GetInstances())
                        {
                            if (empty == string.Empty)
                            {
                                try
                                {
                                    // A missing property or null Value throws here; the inner
                                    // catch swallows it and the loop moves on to the next
                                    // instance.
                                    empty = managementObject.Properties[(string)DecodeString(24104)].Value.ToString();
                                    if (empty.Length != 0)
                                    {
                                        break;
                                    }

                                    // An empty value leaves the accumulator empty, so the next
                                    // instance is tried.
                                    empty = string.Empty;
                                }
                                catch
                                {
                                }
                            }
                        }

                        // Assigned only when enumeration finishes without an outer exception; if
                        // it throws, the field keeps its prior content.
                        cachedValue6 = empty;
                    }
                    catch
                    {
                    }

                    // Set whether or not the query succeeded, so a failed lookup is not repeated.
                    cachedReady6 = true;
                }

                // A non-empty cached value is returned as is; otherwise an empty string is stored
                // and returned.
                if ((string)cachedValue6 != string.Empty)
                {
                    return (string)cachedValue6;
                }

                cachedValue6 = string.Empty;
                return (string)cachedValue6;
            }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string ReadBoardSerial()
            {
                if (!boardCached)
                {
                    // Declared outside the try so that boardCache is always assigned, and holds an
                    // empty string when the query fails.
                    var text = string.Empty;
                    try
                    {
                        var managementClass = new ManagementClass((string)DecodeString(24590));
                        foreach (ManagementObject managementObject in managementClass.GetInstances())
                        {
                            if (text == string.Empty)
                            {
                                try
                                {
                                    // The first instance with a non-empty value ends the scan; a
                                    // throwing read only skips that instance.
                                    var text2 = managementObject.Properties[(string)DecodeString(24448)].Value.ToString();
                                    text = text2;
                                    if (text.Length != 0)
                                    {
                                        break;
                                    }

                                    text = string.Empty;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    boardCache = text;
                    boardCached = true;
                }

                if ((string)boardCache != string.Empty)
                {
                    return (string)boardCache;
                }

                boardCache = string.Empty;
                return (string)boardCache;
            }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static string ReadBiosSerial()
            {
                if (!biosCached)
                {
                    try
                    {
                        var text = string.Empty;
                        var managementClass = new ManagementClass((string)DecodeString(24632));
                        foreach (ManagementObject managementObject in managementClass.GetInstances())
                        {
                            // The scan stops at the first instance that produced a non-empty
                            // value.
                            if (text != string.Empty)
                            {
                                break;
                            }

                            try
                            {
                                // An instance counts only when its decoded flag property is
                                // present and true, and the value property is present. A flag that
                                // is not a boolean makes the cast throw, and the inner catch skips
                                // that instance.
                                if (managementObject[(string)DecodeString(24702)] != null && (bool)managementObject[(string)DecodeString(24702)] && managementObject[(string)DecodeString(24724)] != null)
                                {
                                    text = managementObject[(string)DecodeString(24724)].ToString();
                                    // Every occurrence of a decoded substring is removed. If
                                    // nothing is left, the result is empty and the scan carries on
                                    // to later instances.
                                    text = text.Replace((string)DecodeString(24748), string.Empty);
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Like ReadDiskSerial, the cache is written only if the outer query
                        // completes, while the flag below is set regardless.
                        biosCache = text;
                    }
                    catch
                    {
                    }

                    biosCached = true;
                }

                if ((string)biosCache != string.Empty)
                {
                    return (string)biosCache;
                }

                biosCache = string.Empty;
                return (string)biosCache;
            }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             private static char GetMarkerChar(int code)
            {
                // Returns the character whose code is the argument; the adapter readers pass 31 to
                // compare with the first character of a value.
                return (char)code;
            }
    }
}
