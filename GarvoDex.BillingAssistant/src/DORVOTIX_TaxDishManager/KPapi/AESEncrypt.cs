using System.Security.Cryptography;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    /// <summary>AES (ECB, PKCS7) with the raw key bytes, as the KYY packets use (no IV is exchanged).</summary>
    public static class AESEncrypt
    {
        public static byte[] AesEncrypt(byte[] data, byte[] key) => Run(data, key, true);

        public static byte[] AesDecrypt(byte[] data, byte[] key) => Run(data, key, false);

        static byte[] Run(byte[] data, byte[] key, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                    return t.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
