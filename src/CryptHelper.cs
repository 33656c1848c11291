using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encryption of the save file: AES with a key of the game's own and a fresh IV written ahead of the
/// data, all as one line of Base64.
/// </summary>
public static class CryptHelper
{
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("TQ save file key"));

    public static string EncryptToBase64(string plain)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.GenerateIV();
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
            byte[] all = new byte[aes.IV.Length + data.Length];
            aes.IV.CopyTo(all, 0);
            data.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }
    }

    public static string DecryptFromBase64(string base64)
    {
        byte[] all = Convert.FromBase64String(base64);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            byte[] iv = new byte[16];
            Array.Copy(all, iv, iv.Length);
            byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(all, iv.Length, all.Length - iv.Length), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
