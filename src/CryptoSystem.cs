/*
 * Encrypts and decrypts strings with AES in CBC mode, keyed by the singleton's m_keyLocal field.
 * Encryption turns the text into UTF-16 bytes and encrypts them under the IV held by the Aes
 * object. It then puts that IV in front of the ciphertext and base64-encodes the whole buffer.
 * Decryption reverses this by taking the first block-sized chunk as the IV. EncryptionWithKey
 * builds the same layout under a key supplied by the caller.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class CryptoSystem : Singleton<CryptoSystem>
{
    public string m_keyLocal;

    public static string KeyLocal
    {
        get { return Instance.m_keyLocal; }
    }

    private static Aes CreateAes()
    {
        Aes cipher = new AesCryptoServiceProvider();
        // Setting Key afterwards resets the key size to match the byte length, so the UTF-8 bytes
        // of the key must form a valid AES key length of 16, 24 or 32.
        cipher.KeySize = 256;
        cipher.Mode = CipherMode.CBC;
        cipher.Key = System.Text.Encoding.UTF8.GetBytes(KeyLocal);

        return cipher;
    }

    private static Aes CreateAesWithKey(string p_key)
    {
        Aes cipher = new AesCryptoServiceProvider();
        cipher.KeySize = 256;
        cipher.Mode = CipherMode.CBC;
        cipher.Key = System.Text.Encoding.UTF8.GetBytes(p_key);

        return cipher;
    }

    public static string Encryption(string p_text)
    {
        byte[] buffer = System.Text.Encoding.Unicode.GetBytes(p_text);
        return System.Convert.ToBase64String(EncryptionBytes(buffer));
    }

    public static byte[] EncryptionBytes(byte[] p_input)
    {
        Aes cipher = CreateAes();
        ICryptoTransform cryptTransform = cipher.CreateEncryptor();
        byte[] encrypted = cryptTransform.TransformFinalBlock(p_input, 0, p_input.Length);
        // No IV was set, so this is the one the Aes object generated; it is stored in clear ahead
        // of the ciphertext so decryption can recover it.
        byte[] iv = cipher.IV;
        byte[] output = new byte[iv.Length + encrypted.Length];
        System.Buffer.BlockCopy(iv, 0, output, 0, iv.Length);
        System.Buffer.BlockCopy(encrypted, 0, output, iv.Length, encrypted.Length);
        return output;
    }

    public static string EncryptionWithKey(string p_text, string p_key)
    {
        byte[] buffer = System.Text.Encoding.Unicode.GetBytes(p_text);

        Aes cipher = CreateAesWithKey(p_key);

        ICryptoTransform cryptTransform = cipher.CreateEncryptor();
        byte[] encrypted = cryptTransform.TransformFinalBlock(buffer, 0, buffer.Length);
        byte[] output = new byte[cipher.IV.Length + encrypted.Length];
        System.Buffer.BlockCopy(cipher.IV, 0, output, 0, cipher.IV.Length);
        System.Buffer.BlockCopy(encrypted, 0, output, cipher.IV.Length, encrypted.Length);
        return System.Convert.ToBase64String(output);
    }

    public static string Decryption(string cypherText)
    {
        byte[] buffer = System.Convert.FromBase64String(cypherText);
        return System.Text.Encoding.Unicode.GetString(DecryptionBytes(buffer));
    }

    public static byte[] DecryptionBytes(byte[] p_input)
    {
        Aes cipher = CreateAes();
        // AES has a 128-bit block, so the first 16 bytes are taken as the IV and the rest is
        // decrypted as ciphertext.
        int ivLength = cipher.BlockSize / 8;
        byte[] iv = new byte[ivLength];
        System.Buffer.BlockCopy(p_input, 0, iv, 0, ivLength);
        cipher.IV = iv;
        ICryptoTransform cryptTransform = cipher.CreateDecryptor();
        return cryptTransform.TransformFinalBlock(p_input, ivLength, p_input.Length - ivLength);
    }
}
