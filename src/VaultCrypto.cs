/*
 * Encrypts the vault with AES-256-CBC and then authenticates the result with HMAC-SHA256
 * (encrypt-then-MAC). The 32-byte key comes from PBKDF2-SHA256 over the password and a random
 * salt; the AES and HMAC keys are two HMAC-SHA256 values of it. The envelope is laid out as
 * magic "AVLT", format byte 1, iteration count (Int32, little-endian), 16-byte salt, 16-byte IV,
 * ciphertext and the 32-byte MAC over everything before it. A MAC that does not match means a
 * wrong password or changed bytes and throws WrongPasswordException; an envelope that can't be
 * parsed throws VaultCorruptedException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Vault
{
    public class WrongPasswordException : Exception
    {
        public WrongPasswordException() : base("主密码不正确或数据已被修改") { }
    }

    public class VaultCorruptedException : Exception
    {
        public VaultCorruptedException(string message) : base(message) { }
    }

    public static class VaultCrypto
    {
        /// <summary>
        /// The count VaultStore.Save uses for a new password and Encrypt for every envelope.
        /// </summary>
        public const int Iterations = 240000;
        const int SaltSize = 16, IvSize = 16, MacSize = 32;
        const int HeaderSize = 4 + 1 + 4 + SaltSize;
        static readonly byte[] Magic = Encoding.ASCII.GetBytes("AVLT");

        public static byte[] NewSalt()
        {
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            return salt;
        }

        public static byte[] DeriveKey(string password, byte[] salt, int iterations)
        {
            using (var kdf = new Rfc2898DeriveBytes(password ?? "", salt, iterations, HashAlgorithmName.SHA256))
                return kdf.GetBytes(32);
        }

        public static byte[] EncryptWithKey(byte[] key, byte[] salt, int iterations, byte[] plain)
        {
            using (var ms = new MemoryStream())
            {
                ms.Write(Magic, 0, Magic.Length);
                ms.WriteByte(1);
                ms.Write(BitConverter.GetBytes(iterations), 0, 4);
                ms.Write(salt, 0, SaltSize);
                using (Aes aes = NewAes(key))
                {
                    aes.GenerateIV();
                    ms.Write(aes.IV, 0, IvSize);
                    using (ICryptoTransform enc = aes.CreateEncryptor())
                    {
                        byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                        ms.Write(cipher, 0, cipher.Length);
                    }
                }
                byte[] mac = Mac(key, ms.GetBuffer(), (int)ms.Length);
                ms.Write(mac, 0, MacSize);
                return ms.ToArray();
            }
        }

        public static byte[] DecryptWithKey(byte[] key, byte[] envelope)
        {
            CheckLayout(envelope);
            int body = envelope.Length - MacSize;
            byte[] mac = Mac(key, envelope, body);
            // Every byte is compared, so the time taken does not tell how many matched.
            int diff = 0;
            for (int i = 0; i < MacSize; i++) diff |= mac[i] ^ envelope[body + i];
            if (diff != 0) throw new WrongPasswordException();
            using (Aes aes = NewAes(key))
            {
                byte[] iv = new byte[IvSize];
                Buffer.BlockCopy(envelope, HeaderSize, iv, 0, IvSize);
                aes.IV = iv;
                try
                {
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                        return dec.TransformFinalBlock(envelope, HeaderSize + IvSize, body - HeaderSize - IvSize);
                }
                catch (CryptographicException ex) { throw new VaultCorruptedException(ex.Message); }
            }
        }

        public static byte[] ReadSalt(byte[] envelope)
        {
            CheckLayout(envelope);
            byte[] salt = new byte[SaltSize];
            Buffer.BlockCopy(envelope, HeaderSize - SaltSize, salt, 0, SaltSize);
            return salt;
        }

        public static int ReadIterations(byte[] envelope)
        {
            CheckLayout(envelope);
            int iterations = BitConverter.ToInt32(envelope, 5);
            if (iterations < 1) throw new VaultCorruptedException("迭代次数无效");
            return iterations;
        }

        public static byte[] Encrypt(string password, byte[] data)
        {
            byte[] salt = NewSalt();
            return EncryptWithKey(DeriveKey(password, salt, Iterations), salt, Iterations, data);
        }

        public static byte[] Decrypt(string password, byte[] envelope)
        {
            byte[] key = DeriveKey(password, ReadSalt(envelope), ReadIterations(envelope));
            return DecryptWithKey(key, envelope);
        }

        /// <summary>
        /// The ciphertext must hold at least one whole AES block; anything shorter, or with another
        /// magic or format byte, is not an envelope of this class.
        /// </summary>
        static void CheckLayout(byte[] envelope)
        {
            if (envelope == null || envelope.Length < HeaderSize + IvSize + 16 + MacSize)
                throw new VaultCorruptedException("数据文件过短");
            for (int i = 0; i < Magic.Length; i++)
                if (envelope[i] != Magic[i]) throw new VaultCorruptedException("不是账号库文件");
            if (envelope[4] != 1) throw new VaultCorruptedException("不支持的文件版本");
            if ((envelope.Length - HeaderSize - IvSize - MacSize) % 16 != 0)
                throw new VaultCorruptedException("数据文件已截断");
        }

        static Aes NewAes(byte[] key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = SubKey(key, "enc");
            return aes;
        }

        static byte[] Mac(byte[] key, byte[] data, int count)
        {
            using (var h = new HMACSHA256(SubKey(key, "mac"))) return h.ComputeHash(data, 0, count);
        }

        static byte[] SubKey(byte[] key, string purpose)
        {
            using (var h = new HMACSHA256(key)) return h.ComputeHash(Encoding.ASCII.GetBytes(purpose));
        }
    }
}
