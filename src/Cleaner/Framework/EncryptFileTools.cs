/*
 * Encrypted files have a 16-byte salt, then a 16-byte check value, then the AES ciphertext.
 * Encrypt always writes to tempFile, and on request moves that result over the input. Decrypt
 * reads the header, derives the key again and compares check values before it creates tempFile.
 * DeriveKey draws the key, the IV and the check from one PBKDF2 output in a fixed order, and both
 * directions rely on that order.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Cleaner.Framework
{
    /// <summary>
    /// AES over a key derived from the key string with PBKDF2. An encrypted file starts with the
    /// salt and a check value derived with the key, so a wrong key is refused before anything is
    /// written.
    /// </summary>
    public class EncryptFileTools
    {
        /// <summary>
        /// The header is 16 + 16 = 32 bytes, so the ciphertext starts at offset 32. Both directions
        /// must use the same sizes and iteration count, or old files no longer open.
        /// </summary>
        private const int SaltSize = 16;
        private const int CheckSize = 16;
        private const int Iterations = 10000;

        public static void Encrypt(string key, string inputFile, string tempFile, bool replaceInputFile)
        {
            // A fresh salt for each call means encrypting the same file twice with the same key
            // gives different bytes.
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            using (Aes aes = Aes.Create())
            {
                // DeriveKey sets aes.Key and aes.IV, so it must run before CreateEncryptor.
                byte[] check = DeriveKey(key, salt, aes);
                using (FileStream output = File.Create(tempFile))
                {
                    output.Write(salt, 0, SaltSize);
                    output.Write(check, 0, CheckSize);
                    // Disposing the CryptoStream writes the final padded block before the output
                    // closes. Aes defaults to CBC with PKCS7, so 2500 plain bytes become 2512
                    // cipher bytes and a 2544-byte file.
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (FileStream input = File.OpenRead(inputFile))
                    {
                        input.CopyTo(crypto);
                    }
                }
            }
            if (replaceInputFile)
            {
                // Deleting then moving puts the encrypted data under the input's own name.
                ReplaceFile(inputFile, tempFile);
            }
        }

        public static void Decrypt(string key, string inputFile, string tempFile, bool replaceInputFile)
        {
            using (FileStream input = File.OpenRead(inputFile))
            using (Aes aes = Aes.Create())
            {
                byte[] salt = new byte[SaltSize];
                byte[] storedCheck = new byte[CheckSize];
                // The header is read in the same order Encrypt wrote it.
                input.Read(salt, 0, SaltSize);
                input.Read(storedCheck, 0, CheckSize);
                byte[] check = DeriveKey(key, salt, aes);
                // Any differing byte throws before tempFile is created, so the input file stays as
                // it was.
                for (int i = 0; i < CheckSize; i++)
                {
                    if (check[i] != storedCheck[i])
                    {
                        throw new CryptographicException("The key does not open this file.");
                    }
                }
                using (FileStream output = File.Create(tempFile))
                using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    crypto.CopyTo(output);
                }
            }
            if (replaceInputFile)
            {
                ReplaceFile(inputFile, tempFile);
            }
        }

        //sets the AES key and IV for this key string and salt, and returns the check value
        private static byte[] DeriveKey(string key, byte[] salt, Aes aes)
        {
            // Successive GetBytes calls continue one output stream, giving the key from bytes
            // 0–31, the IV from 32–47 and the check from 48–63. Reordering the calls changes all
            // three and makes existing files unreadable.
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, salt, Iterations))
            {
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
                return derived.GetBytes(CheckSize);
            }
        }

        private static void ReplaceFile(string inputFile, string tempFile)
        {
            File.Delete(inputFile);
            File.Move(tempFile, inputFile);
        }
    }
}
