/*
 * Encrypts and decrypts save text. EncryptString writes magic, version byte, a fresh IV, AES
 * ciphertext, then an HMAC-SHA256 over all preceding bytes; DecryptString checks header, version,
 * length and MAC in that order before decrypting. Both keys are derived once, when the type loads,
 * from constant strings. HasMagicHeader and FileHasVersionHeader tell encrypted data apart without
 * decrypting.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 存档加密：魔数+版本头，AES 加密的内容，HMAC-SHA256 校验码。
/// 格式：[魔数 4][版本 1][IV 16][密文 n][HMAC 32]，HMAC 覆盖前面的全部字节。
/// </summary>
public static class CryptoVault
{
    private static readonly byte[] Magic = Encoding.ASCII.GetBytes("TDSV");
    private const byte Version = 1;
    private const int IvSize = 16;
    private const int MacSize = 32;
    /// <summary>
    /// Magic plus the version byte: 4 + 1 = 5, which is where the IV starts.
    /// </summary>
    private const int HeaderSize = 5;

    /// <summary>
    /// Distinct purpose strings give distinct hashes, so the AES key and the MAC key differ.
    /// </summary>
    private static readonly byte[] AesKey = DeriveKey("TownDefense.Save.Aes");
    private static readonly byte[] MacKey = DeriveKey("TownDefense.Save.Hmac");

    private static byte[] DeriveKey(string purpose)
    {
        // SHA-256 yields 32 bytes, a valid AES-256 key and a usable HMAC key.
        using (SHA256 sha = SHA256.Create())
        {
            return sha.ComputeHash(Encoding.UTF8.GetBytes("IdleTownDefense|" + purpose));
        }
    }

    public static byte[] EncryptString(string plainText)
    {
        // Null is treated as the empty string rather than throwing.
        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
        using (Aes aes = Aes.Create())
        {
            aes.Key = AesKey;
            // A new IV on each call, so the same text encrypts to different bytes each time.
            aes.GenerateIV();
            byte[] cipher;
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                cipher = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(Magic, 0, Magic.Length);
                stream.WriteByte(Version);
                stream.Write(aes.IV, 0, IvSize);
                stream.Write(cipher, 0, cipher.Length);
                // Snapshot of everything written so far; the MAC covers exactly these bytes and is
                // then appended after them.
                byte[] body = stream.ToArray();
                using (HMACSHA256 hmac = new HMACSHA256(MacKey))
                {
                    byte[] mac = hmac.ComputeHash(body);
                    stream.Write(mac, 0, mac.Length);
                }
                // Total length is 5 + 16 + ciphertext + 32; with the default CBC and PKCS7
                // padding, a 10-byte text gives 16 bytes of ciphertext and 69 bytes in all.
                return stream.ToArray();
            }
        }
    }

    public static string DecryptString(byte[] data)
    {
        if (!HasMagicHeader(data))
        {
            throw new InvalidDataException("存档格式无效：缺少加密文件头");
        }
        if (data[Magic.Length] != Version)
        {
            throw new InvalidDataException("存档版本不支持：" + data[Magic.Length]);
        }
        // Minimum is 5 header + 16 IV + 32 MAC = 53 bytes; shorter input cannot hold a MAC.
        if (data.Length < HeaderSize + IvSize + MacSize)
        {
            throw new CryptographicException("存档校验失败：数据长度不足");
        }

        int bodyLength = data.Length - MacSize;
        byte[] expected;
        using (HMACSHA256 hmac = new HMACSHA256(MacKey))
        {
            // The MAC is verified before any decryption, so altered bytes are rejected before AES
            // sees them.
            expected = hmac.ComputeHash(data, 0, bodyLength);
        }
        // Fixed-time comparison takes the same time wherever the first differing byte lies.
        if (!CryptographicOperations.FixedTimeEquals(expected, new ReadOnlySpan<byte>(data, bodyLength, MacSize)))
        {
            throw new CryptographicException("存档校验失败：数据已损坏或被篡改");
        }

        using (Aes aes = Aes.Create())
        {
            aes.Key = AesKey;
            byte[] iv = new byte[IvSize];
            Array.Copy(data, HeaderSize, iv, 0, IvSize);
            aes.IV = iv;
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                int offset = HeaderSize + IvSize;
                // Ciphertext lies between the IV and the MAC: from offset 21 up to the length
                // minus 32.
                byte[] plain = decryptor.TransformFinalBlock(data, offset, bodyLength - offset);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }

    public static bool HasMagicHeader(byte[] data)
    {
        if (data == null || data.Length < HeaderSize)
        {
            return false;
        }
        for (int i = 0; i < Magic.Length; i++)
        {
            if (data[i] != Magic[i])
            {
                return false;
            }
        }
        return true;
    }

    public static bool FileHasVersionHeader(string path)
    {
        if (!File.Exists(path))
        {
            return false;
        }
        byte[] header = new byte[HeaderSize];
        using (FileStream stream = File.OpenRead(path))
        {
            if (stream.Read(header, 0, HeaderSize) < HeaderSize)
            {
                return false;
            }
        }
        return HasMagicHeader(header) && header[Magic.Length] == Version;
    }
}
