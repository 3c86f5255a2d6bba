/*
 * Keeps a rolling history of license actions in a single file next to the application, stored as
 * indented JSON that is XORed with a fixed key and then Base64-encoded. A write reads the whole
 * file, appends one entry, keeps the newest 1000 and rewrites the file; clearing deletes it.
 * Reads, writes and clearing all share one lock inside Task.Run. Errors go to debug output and
 * never reach callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Text;

namespace VelnoVo
{
    public static class LicenseLogger
    {
        /// <summary>
        /// Resolved once from the application base directory, so the file sits beside the
        /// executable.
        /// </summary>
        private static readonly string LogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseLogs.dat");
        /// <summary>
        /// Held around every file access in this class; it only serializes callers within this
        /// process.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// Stamps the entry with local time, and status defaults to SUCCESS; saving errors are
        /// caught here and in SaveLogEntryAsync.
        /// </summary>
        public static async Task LogAsync(string action, string details, string status = "SUCCESS")
        {
            try
            {
                var logEntry = new LicenseLogModel
                {
                    DateTime = DateTime.Now,
                    Action = action,
                    Details = details,
                    Status = status
                };

                await SaveLogEntryAsync(logEntry);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Log kaydedilirken hata: {ex.Message}");
            }
        }

        private static async Task SaveLogEntryAsync(LicenseLogModel logEntry)
        {
            // The locked, synchronous file work runs on a thread-pool thread, so the caller's
            // thread is not blocked.
            await Task.Run(() =>
            {
                lock (lockObject)
                {
                    try
                    {
                        // Loading inside the lock makes the new Id and the rewrite use the same
                        // list; a missing, empty or unreadable file gives an empty list, so Ids
                        // restart at 1.
                        var logs = LoadLogsFromFile();
                        
                        // ID ata
                        logEntry.Id = logs.Count > 0 ? logs[logs.Count - 1].Id + 1 : 1;
                        
                        // Yeni log ekle
                        logs.Add(logEntry);
                        
                        // Son 1000 logu tut (performans için)
                        if (logs.Count > 1000)
                        {
                            // Example: with 1000 stored entries holding Ids 1 to 1000, the new
                            // entry gets 1001, the count becomes 1001, and Skip(1) drops Id 1,
                            // leaving Ids 2 to 1001.
                            logs = logs.Skip(logs.Count - 1000).ToList();
                        }

                        // Dosyaya kaydet
                        var jsonString = JsonSerializer.Serialize(logs, new JsonSerializerOptions 
                        { 
                            WriteIndented = true,
                            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                        });
                        
                        var encryptedData = EncryptString(jsonString);
                        File.WriteAllText(LogFilePath, encryptedData);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine($"Log dosyası kaydedilirken hata: {ex.Message}");
                    }
                }
            });
        }

        public static async Task<List<LicenseLogModel>> GetLogsAsync()
        {
            return await Task.Run(() =>
            {
                lock (lockObject)
                {
                    return LoadLogsFromFile();
                }
            });
        }

        private static List<LicenseLogModel> LoadLogsFromFile()
        {
            try
            {
                if (!File.Exists(LogFilePath))
                    return new List<LicenseLogModel>();

                var encryptedData = File.ReadAllText(LogFilePath);
                if (string.IsNullOrEmpty(encryptedData))
                    return new List<LicenseLogModel>();

                var jsonString = DecryptString(encryptedData);
                var logs = JsonSerializer.Deserialize<List<LicenseLogModel>>(jsonString);
                
                return logs ?? new List<LicenseLogModel>();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Log dosyası okunurken hata: {ex.Message}");
                return new List<LicenseLogModel>();
            }
        }

        private static string EncryptString(string plainText)
        {
            // Basit XOR şifreleme
            char[] keyArray = "LicenseLogKey2024!@#".ToCharArray();
            char[] plainArray = plainText.ToCharArray();
            
            for (int i = 0; i < plainArray.Length; i++)
            {
                // Each char is XORed with the key char at the same index modulo the key length;
                // XOR undoes itself, so DecryptString reverses it with the same loop.
                plainArray[i] = (char)(plainArray[i] ^ keyArray[i % keyArray.Length]);
            }
            
            // UTF-8 then Base64 turns the XORed chars into ASCII file text; DecryptString undoes
            // these two steps in reverse order.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainArray));
        }

        private static string DecryptString(string encryptedText)
        {
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
            char[] encryptedArray = Encoding.UTF8.GetChars(encryptedBytes);
            char[] keyArray = "LicenseLogKey2024!@#".ToCharArray();
            
            for (int i = 0; i < encryptedArray.Length; i++)
            {
                encryptedArray[i] = (char)(encryptedArray[i] ^ keyArray[i % keyArray.Length]);
            }
            
            return new string(encryptedArray);
        }

        public static async Task<bool> ClearLogsAsync()
        {
            return await Task.Run(() =>
            {
                lock (lockObject)
                {
                    try
                    {
                        if (File.Exists(LogFilePath))
                        {
                            // Deleting the file is enough to clear the history, because
                            // LoadLogsFromFile treats a missing file as empty. The method also
                            // returns true when no file existed.
                            File.Delete(LogFilePath);
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine($"Log dosyası silinirken hata: {ex.Message}");
                        return false;
                    }
                }
            });
        }
    }
}
