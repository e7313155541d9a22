/*
 * Moves secret text between char sequences, SecureString, plain strings and base64 text protected
 * with DPAPI (ProtectedData) in CurrentUser scope. Encrypt and Decrypt are inverses: Encrypt
 * copies the secure string into unmanaged memory, encodes it as UTF-16, protects it and
 * base64-encodes the result, and Decrypt reverses those steps into a read-only SecureString.
 * DecryptToUnsecureString chains Decrypt with SecureStringToString. Every unmanaged copy is zeroed
 * and freed in a finally block, and only the same Windows user account can decrypt what Encrypt
 * produced.
 */
namespace Workstation.Utils.Secure
{
    using System;
    using System.Collections.Generic;
    using System.Security;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    public static class SecureStringExtensions
    {
        public static SecureString ToSecureString(this IEnumerable<char> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var secureString = new SecureString();
            var characters = value.ToArray();

            for (int i = 0; i < characters.Length; i++)
            {
                secureString.AppendChar(characters[i]);
            }

            // After MakeReadOnly, any later AppendChar or other change on the returned instance
            // throws InvalidOperationException.
            secureString.MakeReadOnly();
            return secureString;
        }

        public static string SecureStringToString(this SecureString value)
        {
            IntPtr pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // Runs even when the marshalling call failed and pointer is still zero.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        public static string Encrypt(this SecureString value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value), "The secure string cannot be null to be encrypted");
            }

            var stringPointer = Marshal.SecureStringToCoTaskMemUnicode(value);
            try
            {
                // value.Length counts UTF-16 code units, which matches the two bytes per character
                // written by SecureStringToCoTaskMemUnicode.
                char[] characters = new char[value.Length];
                Marshal.Copy(stringPointer, characters, 0, value.Length);

                // No extra entropy is passed, so Decrypt must also pass null for the data to
                // unprotect.
                return Convert.ToBase64String(
                    ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(characters),
                        null,
                        DataProtectionScope.CurrentUser));
            }
            finally
            {
                Marshal.ZeroFreeCoTaskMemUnicode(stringPointer);
            }
        }

        public static SecureString Decrypt(this string EncodedData)
        {
            if (EncodedData == null)
            {
                throw new ArgumentNullException(nameof(EncodedData), "The string cannot be null to be decoded");
            }

            var decryptedBytes = ProtectedData.Unprotect(
                Convert.FromBase64String(EncodedData),
                    null,
                    DataProtectionScope.CurrentUser);
            var secureString = new SecureString();
            // An empty payload gives an empty, read-only SecureString.
            if (decryptedBytes.Length > 0)
            {
                var chars = Encoding.Unicode.GetCharCount(decryptedBytes);
                // Derives the bytes per character. For example, 6 bytes decoding to 3 chars gives
                // a size of 2, and the pass with i = 1 decodes bytes 2 and 3.
                var size = decryptedBytes.Length / chars;
                for (var i = 0; i < chars; i++)
                {
                    secureString.AppendChar(Encoding.Unicode.GetChars(decryptedBytes, i * size, size)[0]);
                }
            }
            secureString.MakeReadOnly();
            return secureString;
        }

        public static bool IsEqualTo(this SecureString ss1, SecureString ss2)
        {
            // Returns false when either argument is null, including when both are null.
            if (ss1 == null || ss2 == null)
            {
                return false;
            }

            if (ss1.Length != ss2.Length)
            {
                return false;
            }

            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;

            try
            {
                bstr1 = Marshal.SecureStringToBSTR(ss1);
                bstr2 = Marshal.SecureStringToBSTR(ss2);
                // The four bytes before a BSTR hold its length in bytes, so the loop compares raw
                // bytes. A 3-character string gives 6.
                int length1 = Marshal.ReadInt32(bstr1, -4);
                int length2 = Marshal.ReadInt32(bstr2, -4);

                if (length1 == length2)
                {
                    for (int x = 0; x < length1; ++x)
                    {
                        byte b1 = Marshal.ReadByte(bstr1, x);
                        byte b2 = Marshal.ReadByte(bstr2, x);

                        if (b1 != b2)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            finally
            {
                // Each BSTR is zeroed before it is freed, so neither plaintext copy stays in
                // unmanaged memory.
                if (bstr2 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr2);
                }

                if (bstr1 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr1);
                }
            }
        }

        public static string DecryptToUnsecureString(this string encryptedPassword)
        {
            string password = string.Empty;
            // Null or empty input returns string.Empty without calling DPAPI.
            if (!string.IsNullOrEmpty(encryptedPassword))
            {
                password = encryptedPassword.Decrypt().SecureStringToString();
            }
            return password;
        }
    }
}
