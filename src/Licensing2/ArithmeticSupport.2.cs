/*
 * Runs CBC-mode encryption and decryption over byte arrays and memory streams. The cipher comes
 * from CreateCipher, and the key and IV are built one byte per character from string fields. Each
 * public method follows the same steps: convert its strings to bytes, set CBC mode and build a
 * transform. It then writes the whole input through a CryptoStream into a new MemoryStream,
 * flushes the final block and reads the result. Any exception is swallowed, after which the
 * byte-array methods return a single zero byte and the stream method returns null.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
namespace Licensing2
{
    internal sealed partial class ArithmeticSupport
    {
        /// <summary>
        /// Decrypts the contents of input with keyBytes as key and the characters of passphrase as
        /// IV, or of fallbackPassphrase when useFallback is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ProcessBytes(System.IO.MemoryStream input, byte[] keyBytes, bool useFallback)
        {
            try
            {
                var secret = (string)passphrase;
                if (useFallback)
                    secret = (string)fallbackPassphrase;
                // Each character maps to one byte, so the IV length equals the string length; for
                // example, a 16-character string gives 16 bytes, the IV size of a 128-bit block
                // cipher. A length the cipher rejects, or a character above 255, throws and lands
                // in the catch.
                var secretBytes = new byte[dECTBw4ZpkXPSlsc5JY(secret)];
                for (int index = 0; index < dECTBw4ZpkXPSlsc5JY(secret); index++) secretBytes[index] = viXsSD4V1A5n5x8pldR(IKx9Hv4KJSMBmruImtN(secret, index));
                var algorithm = (SymmetricAlgorithm)CreateCipher();
                iGCiZn426apF6s6HScC(algorithm, CipherMode.CBC);
                var transform = (ICryptoTransform)ySoAyS4ktv80C6dpul3(algorithm, keyBytes, secretBytes);
                var output = new System.IO.MemoryStream();
                var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                byte[] data = (System.Byte[])z50jRW4vDADOi1FwElJ(input);
                TGMIfm4ewiwMjkytjs9(cryptoStream, data, 0, data.Length);
                // FlushFinalBlock processes the last block; without it the output would lack its
                // final block. When padding is in use, decrypting with a wrong key or IV can throw
                // here.
                g7umK74XLtkvuSFowPN(cryptoStream);
                byte[] result = (System.Byte[])z50jRW4vDADOi1FwElJ(output);
                // The bytes were copied out by ToArray first, so closing the stream here does not
                // affect the result.
                k8vf3G4ALvxqkxFDAh1(output);
                k8vf3G4ALvxqkxFDAh1(cryptoStream);
                return result;
            }
            catch
            {
                // Failure is a one-element zero array, not null, so callers must test for that
                // shape rather than for null.
                return new byte[1];
            }
        }

        /// <summary>
        /// Encrypts data with keyBytes as key and the passphrase characters as IV, producing what
        /// ProcessBytes with useFallback false decrypts under the same key and cipher settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptBytes(byte[] data, byte[] keyBytes)
        {
            try
            {
                var secret = (string)passphrase;
                var secretBytes = new byte[dECTBw4ZpkXPSlsc5JY(secret)];
                for (int index = 0; index < dECTBw4ZpkXPSlsc5JY(secret); index++) secretBytes[index] = viXsSD4V1A5n5x8pldR(IKx9Hv4KJSMBmruImtN(secret, index));
                var algorithm = (SymmetricAlgorithm)CreateCipher();
                iGCiZn426apF6s6HScC(algorithm, CipherMode.CBC);
                var transform = (ICryptoTransform)qxlBCK4gDyRwHOW4as7(algorithm, keyBytes, secretBytes);
                var output = new System.IO.MemoryStream();
                var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                var buffer = data;
                TGMIfm4ewiwMjkytjs9(cryptoStream, buffer, 0, buffer.Length);
                g7umK74XLtkvuSFowPN(cryptoStream);
                byte[] result = (System.Byte[])z50jRW4vDADOi1FwElJ(output);
                k8vf3G4ALvxqkxFDAh1(output);
                k8vf3G4ALvxqkxFDAh1(cryptoStream);
                return result;
            }
            catch
            {
                return new byte[1];
            }
        }

        /// <summary>
        /// Builds a decryptor, so it does the same work as ProcessBytes with useFallback false;
        /// errors fall through the empty catch to the one-byte result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptFromStream(System.IO.MemoryStream input, byte[] keyBytes)
        {
            try
            {
                var secret = (string)passphrase;
                var secretBytes = new byte[dECTBw4ZpkXPSlsc5JY(secret)];
                for (int index = 0; index < dECTBw4ZpkXPSlsc5JY(secret); index++) secretBytes[index] = viXsSD4V1A5n5x8pldR(IKx9Hv4KJSMBmruImtN(secret, index));
                var algorithm = (SymmetricAlgorithm)CreateCipher();
                iGCiZn426apF6s6HScC(algorithm, CipherMode.CBC);
                var transform = (ICryptoTransform)ySoAyS4ktv80C6dpul3(algorithm, keyBytes, secretBytes);
                var output = new System.IO.MemoryStream();
                var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                byte[] data = (System.Byte[])z50jRW4vDADOi1FwElJ(input);
                TGMIfm4ewiwMjkytjs9(cryptoStream, data, 0, data.Length);
                g7umK74XLtkvuSFowPN(cryptoStream);
                byte[] result = (System.Byte[])z50jRW4vDADOi1FwElJ(output);
                k8vf3G4ALvxqkxFDAh1(output);
                k8vf3G4ALvxqkxFDAh1(cryptoStream);
                return result;
            }
            catch { }
            return new byte[1];
        }

        /// <summary>
        /// Decrypts input with both key and IV taken from string fields: primaryInput and
        /// passphrase by default, or secondaryInput and fallbackPassphrase when useSecondary is
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.IO.MemoryStream TransformStream(System.IO.MemoryStream input, bool useSecondary)
        {
            try
            {
                var first = (string)primaryInput;
                var second = (string)passphrase;
                if (useSecondary)
                {
                    first = (string)secondaryInput;
                    second = (string)fallbackPassphrase;
                }
                // Key bytes are built from characters the same way as the IV, so the string length
                // must be a key size the cipher accepts.
                var firstBytes = new byte[dECTBw4ZpkXPSlsc5JY(first)];
                for (int index = 0; index < dECTBw4ZpkXPSlsc5JY(first); index++) firstBytes[index] = viXsSD4V1A5n5x8pldR(IKx9Hv4KJSMBmruImtN(first, index));
                var secondBytes = new byte[dECTBw4ZpkXPSlsc5JY(second)];
                for (int index = 0; index < dECTBw4ZpkXPSlsc5JY(second); index++) secondBytes[index] = viXsSD4V1A5n5x8pldR(IKx9Hv4KJSMBmruImtN(second, index));
                var algorithm = (SymmetricAlgorithm)CreateCipher();
                iGCiZn426apF6s6HScC(algorithm, CipherMode.CBC);
                var transform = (ICryptoTransform)ySoAyS4ktv80C6dpul3(algorithm, firstBytes, secondBytes);
                var output = new System.IO.MemoryStream();
                var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                byte[] data = (System.Byte[])z50jRW4vDADOi1FwElJ(input);
                TGMIfm4ewiwMjkytjs9(cryptoStream, data, 0, data.Length);
                g7umK74XLtkvuSFowPN(cryptoStream);
                // The returned stream is already closed: ToArray still returns its contents, but
                // reading, seeking or writing throws ObjectDisposedException.
                k8vf3G4ALvxqkxFDAh1(output);
                k8vf3G4ALvxqkxFDAh1(cryptoStream);
                return output;
            }
            catch { }
            // Unlike the byte-array methods, failure here is reported as null.
            return null;
        }

        /// <summary>
        /// Casts to string, so a non-string argument throws InvalidCastException, which the
        /// callers' catch blocks absorb.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int dECTBw4ZpkXPSlsc5JY(object a) { return ((string)a).Length; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char IKx9Hv4KJSMBmruImtN(object a, int i) { return ((string)a)[i]; }

        /// <summary>
        /// Convert.ToByte throws OverflowException for characters above 255, so only single-byte
        /// characters can form keys and IVs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte viXsSD4V1A5n5x8pldR(char c) { return System.Convert.ToByte(c); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void iGCiZn426apF6s6HScC(object a, CipherMode m) { ((SymmetricAlgorithm)a).Mode = m; }

        /// <summary>
        /// The algorithm checks the key and IV lengths here and throws on a size it does not
        /// support.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ySoAyS4ktv80C6dpul3(object a, byte[] key, byte[] iv) { return ((SymmetricAlgorithm)a).CreateDecryptor(key, iv); }

        /// <summary>
        /// Same as the decryptor helper but for the encrypting direction, used only by
        /// EncryptBytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object qxlBCK4gDyRwHOW4as7(object a, byte[] key, byte[] iv) { return ((SymmetricAlgorithm)a).CreateEncryptor(key, iv); }

        /// <summary>
        /// ToArray copies everything written to the stream, whatever its current Position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object z50jRW4vDADOi1FwElJ(object a) { return ((System.IO.MemoryStream)a).ToArray(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TGMIfm4ewiwMjkytjs9(object a, byte[] b, int offset, int count) { ((System.IO.Stream)a).Write(b, offset, count); }

        /// <summary>
        /// Must run after the last Write and before the output is read, or the final block is
        /// missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void g7umK74XLtkvuSFowPN(object a) { ((CryptoStream)a).FlushFinalBlock(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void k8vf3G4ALvxqkxFDAh1(object a) { ((System.IO.Stream)a).Close(); }
    }
}
