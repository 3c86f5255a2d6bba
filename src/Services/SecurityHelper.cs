using System;
using System.Management;
using System.Security.Cryptography;

namespace VelnoVo.Services
{
    public static class SecurityHelper
    {
        // Lisans sunucusuyla paylaşılan gizli anahtar bu kodda yok; EXPECTED_CERT_THUMBPRINT gibi
        // yer tutucu kalır, bu yüzden hiçbir sunucu yanıtının imzası doğrulanamaz.
        private const string SECRET_KEY_PLACEHOLDER = "PLACEHOLDER_PUT_YOUR_SECRET_KEY_HERE";

        public static string GetSecretKey()
        {
            return SECRET_KEY_PLACEHOLDER;
        }

        // Sanal makine kontrolü - WMI'dan üretici ve model okunur
        public static bool IsVirtualMachine()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string info = $"{obj["Manufacturer"]} {obj["Model"]}".ToLowerInvariant();
                        if (info.Contains("vmware") || info.Contains("virtualbox") || info.Contains("virtual machine") ||
                            info.Contains("qemu") || info.Contains("kvm") || info.Contains("xen"))
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }

            // Sorgu başarısızsa sanal makine sayılmaz; sonuç zaten sadece log'lanır
            return false;
        }

        /// <summary>
        /// RAM'de tutulan lisans verisi için AES şifreleme; anahtar her süreçte bir kez rastgele
        /// üretilir, IV şifreli verinin başına yazılır.
        /// </summary>
        public static class SecureMemory
        {
            private static readonly byte[] _key = RandomNumberGenerator.GetBytes(32);

            public static byte[] EncryptData(byte[] data)
            {
                using var aes = Aes.Create();
                aes.Key = _key;
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                return [.. iv, .. aes.EncryptCbc(data, iv)];
            }

            public static byte[] DecryptData(byte[] encryptedData)
            {
                using var aes = Aes.Create();
                aes.Key = _key;
                return aes.DecryptCbc(encryptedData[16..], encryptedData[..16]);
            }
        }
    }
}
