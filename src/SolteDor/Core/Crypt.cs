/*
 * Provides AES-CBC encryption with PKCS7 padding that returns Base64, plus an IV maker and an MD5
 * hex helper. The IV text travels alongside the ciphertext, so both sides must agree only on the
 * key.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
namespace SolteDor.Core {

public class Crypt
{
    public static byte[] IV(out string iv)
    {
        // A GUID in "N" form is 32 hex characters; its last 16 give 16 ASCII bytes, exactly one
        // AES block, and the same text is returned through iv.
        var str = Guid.NewGuid().ToString("N").Substring(16);

        return Encoding.UTF8.GetBytes(iv = str);
    }
    public static string EncryptAESBase64(string value, byte[] IV, byte[] Key = null)
    {
        var aes = new AesCryptoServiceProvider();
        aes.Mode = CipherMode.CBC;
        //パディング 指定してもしなくても変わらなかった
        aes.Padding = PaddingMode.PKCS7;

        // With no key given, a fixed built-in key is used; any supplied key must be 16, 24 or 32
        // bytes for AES.
        if(Key == null) {
            aes.Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHAR_AES_KEY____");
        } else {
            aes.Key = Key;
        }

        ICryptoTransform encrypter = aes.CreateEncryptor(aes.Key, IV);

        byte[] encrypted;
        byte[] origin = Encoding.UTF8.GetBytes(value);

        using (var enc = new MemoryStream())
        using (var stream = new CryptoStream(enc, encrypter, CryptoStreamMode.Write))
        {
            stream.Write(origin, 0, origin.Length);
            // Writes the padded final block; without it the last block would be missing from the
            // buffer.
            stream.FlushFinalBlock();

            encrypted = enc.ToArray();
        }

        return Convert.ToBase64String(encrypted);
    }

    public static string DecryptBase64AES(string enc, byte[] IV, byte[] Key = null)
    {
        var aes = new AesCryptoServiceProvider();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        if(Key == null) {
            aes.Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHAR_AES_KEY____");
        } else {
            aes.Key = Key;
        }

        ICryptoTransform decrypter = aes.CreateDecryptor(aes.Key, IV);

        byte[] temp;
        using (var dec = new MemoryStream(Convert.FromBase64String(enc)))
        using (var stream = new CryptoStream(dec, decrypter, CryptoStreamMode.Read))
        using (var memory = new MemoryStream())
        {
            // Reading through the CryptoStream decrypts and strips padding; a wrong key or IV
            // usually throws here on bad padding.
            stream.CopyTo(memory);
            temp = memory.ToArray();
        }

        return Encoding.UTF8.GetString(temp);
    }

    // MD5 ハッシュ (小文字の 16 進文字列)
    public static string CalcMD5(byte[] data)
    {
        using (var md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }
    }
}
}
