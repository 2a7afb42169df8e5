// Part of the stand-in for the Windows Phone 7.1 SDK (System.Security.Cryptography.ProtectedData); not the real thing.
// The phone encrypts with a key that only this app on this phone holds; here the key is made once
// for the user and kept in the user's profile.
using System.IO;

namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        /// <summary>
        /// Encrypts the data with AES-GCM; the entropy is authenticated with it, so only the same
        /// entropy unprotects it.
        /// </summary>
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            byte[] result = new byte[NonceSize + TagSize + userData.Length];
            Span<byte> nonce = result.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (AesGcm aes = new AesGcm(GetKey(), TagSize))
            {
                aes.Encrypt(nonce, userData, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize), optionalEntropy);
            }

            return result;
        }

        /// <summary>
        /// Decrypts what Protect gave; throws CryptographicException when the data was changed or
        /// the entropy differs.
        /// </summary>
        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            if (encryptedData.Length < NonceSize + TagSize)
            {
                throw new CryptographicException("The data is not protected data.");
            }

            byte[] result = new byte[encryptedData.Length - NonceSize - TagSize];
            using (AesGcm aes = new AesGcm(GetKey(), TagSize))
            {
                aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize), encryptedData.AsSpan(NonceSize, TagSize), result, optionalEntropy);
            }

            return result;
        }

        /// <summary>
        /// Reads the user's key, making it on first use; only the user may read the file.
        /// </summary>
        private static byte[] GetKey()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WindowsPhoneStandIn");
            string keyFile = Path.Combine(folder, "protect.key");
            if (!File.Exists(keyFile))
            {
                Directory.CreateDirectory(folder);
                using (FileStream stream = new FileStream(keyFile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, FileOptions.None))
                {
                    if (!OperatingSystem.IsWindows())
                    {
                        File.SetUnixFileMode(stream.SafeFileHandle, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                    }

                    stream.Write(RandomNumberGenerator.GetBytes(32));
                }
            }

            return File.ReadAllBytes(keyFile);
        }
    }
}
