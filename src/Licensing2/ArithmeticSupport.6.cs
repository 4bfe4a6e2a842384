/*
 * Implements unsigned multiword integers, stored as 32-bit words lowest first, and builds
 * division, remainder, gcd and modular-inverse routines on them. It also turns a network adapter's
 * hardware address into text. The static helpers in BigNumberOps take object arguments, cast them
 * to BigNumber and call its operators, and the remainder operator calls back into
 * DivideWithRemainder and Compare, so remainder and division share one code path. Divide runs the
 * extended Euclidean algorithm over DivideWithRemainder and uses ModularContext.Combine for each
 * coefficient step. TrimNumber and the == and != operators normalize their argument in place, so a
 * caller's BigNumber can end up with a smaller Length.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        private sealed partial class BigNumberOps
        {
            /// <summary>
            /// Multiplies by one word with schoolbook carry propagation into a result one word
            /// longer than the source. Each step fits in a ulong because (2^32-1)^2 plus a carry
            /// below 2^32 stays under 2^64. Example: {0xFFFFFFFF} times 2 gives 0x1FFFFFFFE, so
            /// Data[0] is 0xFFFFFFFE and the final carry word is 1. The do-while reads Data[0]
            /// before it tests Length, so the source needs at least one word.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber MultiplyBySmall(object number, uint factor)
            {
                BigNumber source = (BigNumber)number;
                BigNumber result = new BigNumber(Sign.Positive, source.Length + 1u);
                uint index = 0u;
                ulong carry = 0uL;
                do
                {
                    carry += (ulong)source.Data[index] * (ulong)factor;
                    result.Data[index] = (uint)carry;
                    carry >>= 32;
                }
                while (++index < source.Length);
                // The last carry becomes the extra top word, and TrimNumber drops it again when it
                // is zero.
                result.Data[index] = (uint)carry;
                TrimNumber(result);
                return result;
            }

            /// <summary>
            /// Computes the greatest common divisor of two numbers. While x has more than one word,
            /// Euclid steps replace (x, y) with (y mod x, x) and keep the previous x in g. Once x
            /// fits in one word, the rest runs on uint values with the binary method.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber BinaryGcd(object first, object second)
            {
                BigNumber x = (BigNumber)first;
                BigNumber y = (BigNumber)second;
                BigNumber g = y;
                while (x.Length > 1u)
                {
                    g = x;
                    x = (BigNumber)Remainder(y, x);
                    y = g;
                }

                // A zero remainder means the previous divisor, held in g, divides y, so g is the
                // gcd. When x starts as a single zero word, g is still the second argument and is
                // returned unchanged. IsEqualTo normalizes x in place.
                if (IsEqualTo(x, 0u))
                {
                    return g;
                }

                uint xx = x.Data[0];
                // Reducing y by the single word x leaves two uint operands with the same gcd.
                uint yy = Modulo(y, xx);
                int shift = 0;
                // Factors of two shared by both values are removed together and counted in shift,
                // and the final left shift restores them.
                while (((yy | xx) & 1u) == 0u)
                {
                    yy >>= 1;
                    xx >>= 1;
                    shift++;
                }

                // Each pass makes both values odd, so their difference is even and can be halved
                // at once. Example gcd(12, 18): xx=12 and yy=6; one shared two gives xx=6, yy=3,
                // shift=1; xx then becomes 3, yy=(3-3)>>1=0, and the result is 3<<1=6.
                while (yy != 0u)
                {
                    while ((yy & 1u) == 0u)
                    {
                        yy >>= 1;
                    }

                    while ((xx & 1u) == 0u)
                    {
                        xx >>= 1;
                    }

                    if (yy < xx)
                    {
                        xx = xx - yy >> 1;
                    }
                    else
                    {
                        yy = yy - xx >> 1;
                    }
                }

                return (BigNumber)WrapUInt(xx << shift);
            }

            /// <summary>
            /// Finds the inverse of number modulo a one-word modulus with the extended Euclidean
            /// algorithm. The coefficients p0 and p1 are kept as non-negative values whose signs
            /// alternate implicitly, which is why the m==1 exit returns modulus - p0 while the a==1
            /// exit returns p1. Example, 3 mod 7: p0 becomes 0+2*1=2, m becomes 1, and 7-2=5 is
            /// returned; 3*5=15 is 1 mod 7. A zero remainder before reaching 1 means there is no
            /// inverse, and 0 is returned, as it also is when number reduces to 0.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static uint ModularInverse(object number, uint modulus)
            {
                uint m = modulus;
                uint a = Modulo(number, modulus);
                uint p0 = 0u;
                uint p1 = 1u;
                while (a != 0u)
                {
                    if (a == 1u)
                    {
                        return p1;
                    }

                    p0 += m / a * p1;
                    m %= a;
                    if (m == 0u)
                    {
                        break;
                    }

                    if (m == 1u)
                    {
                        return modulus - p0;
                    }

                    p1 += a / m * p0;
                    a %= m;
                }

                return 0u;
            }

            /// <summary>
            /// Returns the inverse of number modulo modulus. A one-word modulus goes to the uint
            /// routine. Otherwise the extended Euclidean algorithm runs on big numbers, and each
            /// coefficient p[i] = p[i-2] - p[i-1]*q[i-2] is reduced modulo modulus through Combine,
            /// so no negative values are needed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber Divide(object number, object modulus)
            {
                if (((BigNumber)modulus).Length == 1u)
                {
                    return (BigNumber)WrapUInt(ModularInverseValue(number, ((BigNumber)modulus).Data[0]));
                }

                BigNumber[] p = new BigNumber[2];
                p[0] = (BigNumber)WrapInt(0);
                p[1] = (BigNumber)WrapInt(1);
                BigNumber[] q = new BigNumber[2];
                BigNumber[] r = new BigNumber[2];
                r[0] = (BigNumber)WrapInt(0);
                r[1] = (BigNumber)WrapInt(0);
                int step = 0;
                BigNumber a = (BigNumber)modulus;
                BigNumber b = (BigNumber)number;
                ModularContext context = new ModularContext((BigNumber)modulus);
                // p and q are two-slot windows over the coefficient and quotient sequences. The
                // coefficient update starts at step 2 because it needs an older quotient, and one
                // more update after the loop yields the final coefficient.
                while (IsNotEqualTo(b, 0u))
                {
                    if (step > 1)
                    {
                        BigNumber value = (BigNumber)ModularMultiply(context, p[0], Multiply(p[1], q[0]));
                        p[0] = p[1];
                        p[1] = value;
                    }

                    BigNumber[] division = (BigNumber[])DivideToArray(a, b);
                    q[0] = q[1];
                    q[1] = division[0];
                    r[0] = r[1];
                    r[1] = division[1];
                    a = b;
                    b = division[1];
                    step++;
                }

                // After the loop, r[0] holds the last nonzero remainder, which is the gcd, and
                // anything other than 1 means there is no inverse. The exception text comes from
                // the string table. A zero number skips the loop and also throws here, since r[0]
                // stays 0, as does a number that divides the modulus exactly.
                if (IsNotEqualTo(r[0], 1u))
                {
                    throw new ArithmeticException((string)LookupText(25490));
                }

                return (BigNumber)ModularMultiply(context, p[0], Multiply(p[1], q[0]));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static Sign Compare(object first, object second)
            {
                // Magnitudes are compared without leading zero words, so an unnormalized number
                // compares by its value.
                BigNumber x = (BigNumber)first;
                BigNumber y = (BigNumber)second;
                uint xLength = x.Length;
                uint yLength = y.Length;
                while (xLength > 0u && x.Data[xLength - 1u] == 0u)
                {
                    xLength--;
                }

                while (yLength > 0u && y.Data[yLength - 1u] == 0u)
                {
                    yLength--;
                }

                if (xLength != yLength)
                {
                    return xLength > yLength ? Sign.Positive : Sign.Negative;
                }

                // With equal trimmed lengths, the words are compared from the top down and the
                // first difference decides. Example: {5,1} against {7,0,0} trims to lengths 2 and
                // 1, so the first is larger before any word is read.
                uint index = xLength;
                while (index-- > 0u)
                {
                    if (x.Data[index] != y.Data[index])
                    {
                        return x.Data[index] > y.Data[index] ? Sign.Positive : Sign.Negative;
                    }
                }

                return Sign.Zero;
            }

            /// <summary>
            /// When n is less than d, the quotient is 0 and the remainder is n itself, the same
            /// object, not a copy. Otherwise both operands are trimmed in place and one-word
            /// divisors take the word-by-word path. A zero divisor also takes that path and throws
            /// DivideByZeroException from the ulong division.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber[] DivideWithRemainder(object number, object divisor)
            {
                // Returns { quotient, remainder }.
                BigNumber n = (BigNumber)number;
                BigNumber d = (BigNumber)divisor;
                if (ResolveSign(n, d) == Sign.Negative)
                {
                    return new BigNumber[] { (BigNumber)WrapUInt(0u), n };
                }

                TrimNumber(n);
                TrimNumber(d);
                if (d.Length == 1u)
                {
                    return (BigNumber[])ApplyUnsignedOp(n, d.Data[0]);
                }

                // Long division one bit at a time, from the top bit of n down.
                BigNumber quotient = new BigNumber(Sign.Positive, n.Length);
                BigNumber remainder = (BigNumber)WrapUInt(0u);
                // Each pass shifts the next bit of n into the partial remainder, and whenever that
                // remainder reaches d it is reduced by d and the matching quotient bit is set.
                // This keeps the remainder below d and keeps the subtraction's operands in order.
                // For instance, the bits 1101 of 13 against 5 give partial remainders 1, 3, 6→1
                // and 3, which yields quotient 2 and remainder 3.
                for (int bit = (int)n.Length * 32 - 1; bit >= 0; bit--)
                {
                    // ShiftLeft returns a new object with a spare top word, so OR-ing into Data[0]
                    // changes neither an earlier remainder nor n.
                    remainder = (BigNumber)ShiftLeft(remainder, 1);
                    remainder.Data[0] |= n.Data[bit >> 5] >> (bit & 31) & 1u;
                    if (ResolveSign(remainder, d) != Sign.Negative)
                    {
                        remainder = remainder - d;
                        quotient.Data[bit >> 5] |= 1u << (bit & 31);
                    }
                }

                TrimNumber(quotient);
                return new BigNumber[] { quotient, remainder };
            }

            /// <summary>
            /// Divides from the top word down. rest is below divisor before each shift, so
            /// rest&lt;&lt;32 | word fits in a ulong and each quotient word fits in 32 bits.
            /// Example: {0, 1}, which is 2^32, divided by 3 gives quotient 0 and rest 1 at the top
            /// word, then 4294967296 / 3 gives 1431655765 with remainder 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber[] UnsignedOperation(object number, uint divisor)
            {
                // Division by one word: returns { quotient, remainder }.
                BigNumber n = (BigNumber)number;
                BigNumber quotient = new BigNumber(Sign.Positive, n.Length);
                ulong rest = 0uL;
                uint index = n.Length;
                while (index-- > 0u)
                {
                    rest = rest << 32 | n.Data[index];
                    quotient.Data[index] = (uint)(rest / divisor);
                    rest %= divisor;
                }

                TrimNumber(quotient);
                return new BigNumber[] { quotient, (BigNumber)WrapUInt((uint)rest) };
            }

            /// <summary>
            /// Normalizes in place, so every holder of the same BigNumber sees the shorter Length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void TrimNumber(object e)
            {
                ((BigNumber)e).Normalize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object WrapUInt(uint e)
            {
                return (BigNumber)e;
            }

            /// <summary>
            /// Returns Negative when the first value is smaller and Zero when the two are equal.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Sign ResolveSign(object e, object o)
            {
                return Compare(e, o);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object WrapInt(int e)
            {
                return (BigNumber)e;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ApplyUnsignedOp(object e, uint o)
            {
                return UnsignedOperation(e, o);
            }

            //İ Summary:
            //     İ Shift left.
            //İ
            //İ Parameters:
            //   e:
            //     İ A.
            //İ
            //   o:
            //     İ Bits.
            //İ
            //İ Returns:
            //     İ A * (2^o).
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ShiftLeft(object e, int o)
            {
                return (BigNumber)e << o;
            }

            //İ Summary:
            //     İ Shift right.
            //İ
            //İ Parameters:
            //   e:
            //     İ A.
            //İ
            //   o:
            //     İ Bits.
            //İ
            //İ Returns:
            //     İ A / (2^o).
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ShiftRight(object e, int o)
            {
                return (BigNumber)e >> o;
            }

            //İ Summary:
            //     İ Calculates modulo.
            //İ
            //İ Parameters:
            //   e:
            //     İ Modular base.
            //İ
            //   o:
            //     İ Modulo.
            //İ
            //İ Returns:
            //     İ e mod o.
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Remainder(object e, object o)
            {
                return (BigNumber)e % (BigNumber)o;
            }

            /// <summary>
            /// The == operator normalizes its argument, so this check shortens e in place as a side
            /// effect.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsEqualTo(object e, uint o)
            {
                return (BigNumber)e == o;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static uint Modulo(object e, uint o)
            {
                return (BigNumber)e % o;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static uint ModularInverseValue(object e, uint o)
            {
                return ModularInverse(e, o);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Multiply(object e, object o)
            {
                return (BigNumber)e * (BigNumber)o;
            }

            /// <summary>
            /// Combine reduces both numbers by the context's modulus and returns (o - t) mod
            /// modulus.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ModularMultiply(object e, object o, object t)
            {
                return ((ModularContext)e).Combine((BigNumber)o, (BigNumber)t);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object DivideToArray(object e, object o)
            {
                return DivideWithRemainder(e, o);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNotEqualTo(object e, uint o)
            {
                return (BigNumber)e != o;
            }

            /// <summary>
            /// Fetches an entry by number from the shared string table.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object LookupText(int e)
            {
                return ResourceStrings.StringTable.GetString(e);
            }
        }

        /// <summary>
        /// Sign is the result type of Compare, and Zero means the two values are equal.
        /// </summary>
        internal enum Sign
        {
            Negative = -1,
            Zero = 0,
            Positive = 1
        }

        /// <summary>
        /// An unsigned multi-precision number: Data holds 32-bit words, lowest first, and Length
        /// is the number of words in use (a normalized zero has Length 1).
        /// </summary>
        internal sealed class BigNumber
        {
            /// <summary>
            /// Length counts the words in use. After Normalize it can be smaller than Data.Length,
            /// and the operators read only the words below Length.
            /// </summary>
            public uint Length;
            public uint[] Data;

            /// <summary>
            /// Data starts zero-filled. The Sign argument is not stored, so every value is a
            /// magnitude.
            /// </summary>
            public BigNumber(Sign sign, uint length)
            {
                Data = new uint[length];
                Length = length;
            }

            /// <summary>
            /// Example: {5,0,0} becomes Length 1, and {0,0} also ends at Length 1 with Data[0]=0,
            /// so zero always has one word.
            /// </summary>
            public void Normalize()
            {
                while (Length > 0u && Data[Length - 1u] == 0u)
                {
                    Length--;
                }

                if (Length == 0u)
                {
                    Length++;
                }
            }

            public static implicit operator BigNumber(uint value)
            {
                BigNumber result = new BigNumber(Sign.Positive, 1u);
                result.Data[0] = value;
                return result;
            }

            /// <summary>
            /// The int is reinterpreted bit for bit, so -1 becomes the single word 0xFFFFFFFF.
            /// </summary>
            public static implicit operator BigNumber(int value)
            {
                return (uint)value;
            }

            /// <summary>
            /// Each source word is spread over two result words. The low part is OR-ed in because
            /// the previous word already wrote its high part there. Example: {0xF0000001} &lt;&lt;
            /// 4 gives a value of 0xF00000010, so Data[0]=0x10 and Data[1]=0xF.
            /// </summary>
            public static BigNumber operator <<(BigNumber number, int bits)
            {
                uint words = (uint)bits >> 5;
                int shift = bits & 31;
                BigNumber result = new BigNumber(Sign.Positive, number.Length + words + 1u);
                for (uint index = 0u; index < number.Length; index++)
                {
                    ulong value = (ulong)number.Data[index] << shift;
                    result.Data[index + words] |= (uint)value;
                    result.Data[index + words + 1u] = (uint)(value >> 32);
                }

                result.Normalize();
                return result;
            }

            /// <summary>
            /// Each result word takes a 64-bit window of two adjacent source words and shifts it
            /// down. Example: {0, 1} &gt;&gt; 4 gives 0x10000000 in word 0 and 0 in word 1, which
            /// is 2^28.
            /// </summary>
            public static BigNumber operator >>(BigNumber number, int bits)
            {
                uint words = (uint)bits >> 5;
                int shift = bits & 31;
                if (words >= number.Length)
                {
                    return 0u;
                }

                BigNumber result = new BigNumber(Sign.Positive, number.Length - words);
                for (uint index = 0u; index < result.Length; index++)
                {
                    ulong value = number.Data[index + words];
                    if (index + words + 1u < number.Length)
                    {
                        value |= (ulong)number.Data[index + words + 1u] << 32;
                    }

                    result.Data[index] = (uint)(value >> shift);
                }

                result.Normalize();
                return result;
            }

            /// <summary>
            /// Goes through DivideWithRemainder, so the operands can be trimmed in place, and when
            /// number is less than divisor the result is number itself.
            /// </summary>
            public static BigNumber operator %(BigNumber number, BigNumber divisor)
            {
                return BigNumberOps.DivideWithRemainder(number, divisor)[1];
            }

            /// <summary>
            /// Reduces word by word with Horner's rule, so the running value stays below divisor
            /// and fits in a ulong. A zero divisor throws DivideByZeroException.
            /// </summary>
            public static uint operator %(BigNumber number, uint divisor)
            {
                ulong rest = 0uL;
                uint index = number.Length;
                while (index-- > 0u)
                {
                    rest = (rest << 32 | number.Data[index]) % divisor;
                }

                return (uint)rest;
            }

            /// <summary>
            /// Schoolbook multiplication. The inner sum is at most (2^32-1)^2 + 2*(2^32-1) =
            /// 2^64-1, so the carry never overflows the ulong.
            /// </summary>
            public static BigNumber operator *(BigNumber first, BigNumber second)
            {
                BigNumber result = new BigNumber(Sign.Positive, first.Length + second.Length);
                for (uint i = 0u; i < first.Length; i++)
                {
                    ulong carry = 0uL;
                    for (uint j = 0u; j < second.Length; j++)
                    {
                        carry += (ulong)first.Data[i] * second.Data[j] + result.Data[i + j];
                        result.Data[i + j] = (uint)carry;
                        carry >>= 32;
                    }

                    result.Data[i + second.Length] = (uint)carry;
                }

                result.Normalize();
                return result;
            }

            /// <summary>
            /// Difference of magnitudes; first must not be smaller than second.
            /// </summary>
            public static BigNumber operator -(BigNumber first, BigNumber second)
            {
                BigNumber result = new BigNumber(Sign.Positive, first.Length);
                ulong borrow = 0uL;
                for (uint index = 0u; index < first.Length; index++)
                {
                    // An underflow wraps the ulong to a value of at least 2^63, so bit 63 is the
                    // borrow. Example: 0 - 1 gives 0xFFFFFFFFFFFFFFFF, the word becomes
                    // 0xFFFFFFFF, and borrow becomes 1.
                    ulong difference = (ulong)first.Data[index] - (index < second.Length ? second.Data[index] : 0u) - borrow;
                    result.Data[index] = (uint)difference;
                    borrow = difference >> 63;
                }

                result.Normalize();
                return result;
            }

            /// <summary>
            /// Normalizes number first, so a zero with extra words still equals 0u, but the
            /// comparison changes the number's Length.
            /// </summary>
            public static bool operator ==(BigNumber number, uint value)
            {
                number.Normalize();
                return number.Length == 1u && number.Data[0] == value;
            }

            public static bool operator !=(BigNumber number, uint value)
            {
                return !(number == value);
            }
        }

        /// <summary>
        /// Arithmetic modulo a fixed modulus.
        /// </summary>
        internal sealed class ModularContext
        {
            /// <summary>
            /// The modulus is held by reference, and reductions through % can normalize it in
            /// place.
            /// </summary>
            private BigNumber modulus;

            public ModularContext(BigNumber modulus)
            {
                this.modulus = modulus;
            }

            /// <summary>
            /// (a - b) mod modulus, in the range 0 to modulus - 1.
            /// </summary>
            public BigNumber Combine(BigNumber a, BigNumber b)
            {
                // Example with modulus 7: a=2 and b=5 give x=2 and y=5, and because x is smaller
                // the result is 7-(5-2)=4, which is (2-5) mod 7.
                BigNumber x = a % modulus;
                BigNumber y = b % modulus;
                if (BigNumberOps.Compare(x, y) != Sign.Negative)
                {
                    return x - y;
                }

                return modulus - (y - x);
            }
        }

        internal partial class AdapterInfoReader
        {
            /// <summary>
            /// Ansi marshaling matches the single-byte strings in AdapterInfo.
            /// </summary>
            [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
            public static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long size);

            /// <summary>
            /// Returns the hardware address of the first adapter record as text, or an empty string
            /// when the call fails.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetMacAddress()
            {
                string text = string.Empty;
                try
                {
                    long size = Marshal.SizeOf(typeof(AdapterInfo));
                    IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(size));
                    int result = GetAdaptersInfo(buffer, ref size);
                    // A result of 111 comes with the required size written back into size, so the
                    // buffer is grown to that size and the call is repeated.
                    if (result == 111)
                    {
                        buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(size));
                        result = GetAdaptersInfo(buffer, ref size);
                    }

                    // Any other nonzero result frees the buffer and leaves text empty.
                    if (result != 0)
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                    else
                    {
                        // Only the first record is read, because Next is not followed. Each of the
                        // AddressLength valid bytes is formatted with a format string from the
                        // string table and appended.
                        AdapterInfo info = (AdapterInfo)Marshal.PtrToStructure(buffer, typeof(AdapterInfo));
                        for (int index = 0; index < info.AddressLength; index++)
                        {
                            text = string.Concat(text, info.Address[index].ToString((string)GetResourceString(24136)));
                        }

                        Marshal.FreeHGlobal(buffer);
                    }
                }
                catch
                {
                }

                // Exceptions are swallowed, so the caller gets whatever text was built, possibly
                // empty.
                return text;
            }
        }

        /// <summary>
        /// IP_ADAPTER_INFO, one record of the list GetAdaptersInfo writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct AdapterInfo
        {
            /// <summary>
            /// Field order and fixed sizes must follow the native record so that PtrToStructure
            /// reads each field at the right offset. Changing any of them shifts every later field.
            /// </summary>
            public IntPtr Next;
            public int ComboIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string AdapterDescription;
            /// <summary>
            /// AddressLength is the number of valid bytes in the fixed 8-byte Address array.
            /// </summary>
            public uint AddressLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Address;
            public int Index;
            public uint Type;
            public uint DhcpEnabled;
            public IntPtr CurrentIpAddress;
            public AddressString IpAddressList;
            public AddressString GatewayList;
            public AddressString DhcpServer;
            /// <summary>
            /// A bool field marshals as a 4-byte Win32 BOOL by default, which keeps the later
            /// fields aligned.
            /// </summary>
            public bool HaveWins;
            public AddressString PrimaryWinsServer;
            public AddressString SecondaryWinsServer;
            public long LeaseObtained;
            public long LeaseExpires;
        }

        /// <summary>
        /// IP_ADDR_STRING, an address entry inside AdapterInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct AddressString
        {
            /// <summary>
            /// Next points to the following entry of a native address list, and the strings are
            /// fixed-length ANSI buffers.
            /// </summary>
            public IntPtr Next;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string IpAddress;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string IpMask;
            public uint Context;
        }
    }
}
