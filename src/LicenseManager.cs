/*
 * Asks a remote license server whether this machine holds a license, keyed by a hashed hardware
 * ID, and keeps the answer encrypted in static memory. ValidateLicenseAsync drives the check:
 * CheckOnlineLicenseAsync fetches a "signature|json" reply and verifies its HMAC, nonce, clock
 * drift and backward-moving server time before building a LicenseModel, which SaveToMemory
 * encrypts into a static field. LoadLicenseAsync and GetLicenseStatus only read that field back
 * and never touch the network. All state is static and lives for the whole process; only the nonce
 * set is guarded by a lock. LicenseModel is a change-notifying data object whose Days and
 * StartDate setters recompute ExpireDate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Management;
using VelnoVo.Services;

namespace VelnoVo
{
    /// <summary>
    /// Every member is static, so all callers in the process share one cache, one nonce set and one
    /// last-server-time value; apart from the debug log nothing is written to disk.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// The debug log sits in the application's base directory and keeps growing, because
        /// LogToFile only ever appends to it.
        /// </summary>
        private static readonly string _debugLogPath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory,
            "license_debug.log");

        /// <summary>
        /// Any I/O error is swallowed so that a logging failure can never abort a license check;
        /// the message is also written to the debugger output.
        /// </summary>
        private static void LogToFile(string message)
        {
            try
            {
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                // AppendAllText creates the file when it does not exist yet, so no setup step is
                // needed.
                File.AppendAllText(_debugLogPath, $"[{timestamp}] {message}\r\n");
                System.Diagnostics.Debug.WriteLine(message);
            }
            catch { }
        }

        // Encrypted memory cache (lisans encrypted olarak RAM'de)
        private static byte[]? _encryptedLicenseData = null;
        private static DateTime _lastCheck = DateTime.MinValue;

        // Anti-Time-Travel: Son başarılı server time'ı memory'de tut
        private static DateTime _lastSuccessfulCheck = DateTime.MinValue;

        // Anti-Replay: Kullanılmış nonce'ları memory'de tut (RAM-only)
        private static readonly HashSet<string> _usedNonces = new HashSet<string>();
        /// <summary>
        /// HashSet is not thread-safe, so every read or write of _usedNonces, including the clear
        /// in ClearMemoryCache, takes this lock.
        /// </summary>
        private static readonly object _nonceLock = new object();

        // Sunucu ve istemci saati arasında izin verilen maksimum fark
        private const int MAX_TIME_DRIFT_SECONDS = 300; // 5 dakika

        // Lisans sunucusunun adresi: LICENSE_SERVER_URL ortam değişkeni, yoksa varsayılan sunucu
        private static readonly string LicenseServerUrl =
            (Environment.GetEnvironmentVariable("LICENSE_SERVER_URL") ?? "https://license-server.example").TrimEnd('/');

        // Online Lisans Ayarları
        private static readonly string OnlineLicenseUrl = $"{LicenseServerUrl}/lisans.php";

        // Yeni kurulum kaydı URL'si
        private static readonly string NewSetupUrl = $"{LicenseServerUrl}/newsetup.php";

        private const string EXPECTED_CERT_THUMBPRINT = "PLACEHOLDER_PUT_YOUR_CERT_THUMBPRINT_HERE";

        /// <summary>
        /// One client is created when the type initializes and is reused by every request in this
        /// class, so the handler, timeout and header below apply to all of them.
        /// </summary>
        private static readonly HttpClient _httpClient = CreateSecureHttpClient();

        private static HttpClient CreateSecureHttpClient()
        {
            var handler = new HttpClientHandler();
            
            // A certificate is accepted only when the platform's own chain and name validation
            // reported no errors; the subject and thumbprint are just written to debug output, and
            // any exception inside the callback rejects the connection.
            handler.ServerCertificateCustomValidationCallback =
                (sender, cert, chain, sslPolicyErrors) =>
                {
                    try
                    {
                        System.Diagnostics.Debug.WriteLine($"   SSL Errors: {sslPolicyErrors}");
                        System.Diagnostics.Debug.WriteLine($"   Cert Subject: {cert?.Subject}");
                        System.Diagnostics.Debug.WriteLine($"   Cert Thumbprint: {cert?.GetCertHashString()}");
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine($"❌ Certificate validation error: {ex.Message}");
                        return false;
                    }
                };
            
            // When this timeout is hit, GetStringAsync throws TaskCanceledException rather than
            // HttpRequestException, so CheckOnlineLicenseAsync's general catch turns it into a
            // null result.
            var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromSeconds(5) // Optimized timeout for faster detection
            };
            client.DefaultRequestHeaders.Add("User-Agent", "VelnoVo/2.0 (Windows NT 10.0; Win64; x64)");

            return client;
        }

        // Encrypted memory cache kaydet (DISK YOK - Sadece encrypted RAM)
        private static void SaveToMemory(LicenseModel license)
        {
            // Serializes the model to JSON, encodes it as UTF-8 and encrypts it through
            // SecurityHelper.SecureMemory. Errors are only logged: the caller cannot tell, and
            // _encryptedLicenseData keeps whatever it held before the failed call.
            try
            {
                string jsonData = JsonSerializer.Serialize(license);
                byte[] rawBytes = Encoding.UTF8.GetBytes(jsonData);

                // Character and byte counts differ when the JSON holds non-ASCII text, such as
                // Turkish letters in an admin notice.
                LogToFile($"   JSON length: {jsonData.Length}, Bytes length: {rawBytes.Length}");

                // Encrypt and store in RAM only
                _encryptedLicenseData = SecurityHelper.SecureMemory.EncryptData(rawBytes);

                LogToFile($"   Encrypted data length: {_encryptedLicenseData?.Length ?? 0}");

                _lastCheck = DateTime.Now;

                LogToFile($"💾 Lisans encrypted memory'ye kaydedildi: {license.ExpireDate:dd.MM.yyyy}");
            }
            catch (Exception ex)
            {
                LogToFile("⚠️ SaveToMemory error: " + ex.Message);
                LogToFile("   Stack: " + ex.StackTrace);
            }
        }

        // Encrypted memory cache'den yükle
        public static LicenseModel? LoadLicenseAsync()
        {
            // Runs synchronously despite its name. It returns null both when nothing has been
            // cached yet and when decryption or deserialization fails, so callers cannot
            // distinguish "no license" from "unreadable cache".
            try
            {
                LogToFile("📖 LoadLicenseAsync called");

                if (_encryptedLicenseData == null)
                {
                    LogToFile("📭 Memory cache boş - lisans yok");
                    return null; // No cache available
                }

                LogToFile($"   Encrypted data length: {_encryptedLicenseData.Length}");

                // Decrypt from RAM
                byte[] decryptedBytes = SecurityHelper.SecureMemory.DecryptData(_encryptedLicenseData);
                LogToFile($"   Decrypted data length: {decryptedBytes.Length}");

                string jsonData = Encoding.UTF8.GetString(decryptedBytes);
                // Math.Min keeps Substring within range for JSON shorter than 100 characters.
                LogToFile($"   JSON: {jsonData.Substring(0, Math.Min(100, jsonData.Length))}...");

                // System.Text.Json applies properties through their setters, so Days and StartDate
                // recompute ExpireDate as they are read; the stored ExpireDate still wins as long
                // as its own setter runs after them. Read-only members such as RemainingDays are
                // computed again and not restored.
                var license = JsonSerializer.Deserialize<LicenseModel>(jsonData);

                if (license != null)
                {
                    LogToFile($"📦 Memory'den lisans okundu (decrypted): {license.ExpireDate:dd.MM.yyyy}, Kalan: {license.RemainingDays} gün");
                }
                else
                {
                    LogToFile($"⚠️ Deserialization returned null");
                }

                return license;
            }
            catch (Exception ex)
            {
                LogToFile("⚠️ LoadLicenseAsync error: " + ex.Message);
                LogToFile("   Stack: " + ex.StackTrace);
                return null;
            }
        }

        // Ana lisans kontrol fonksiyonu - SADECE ONLINE
        public static async Task<bool> ValidateLicenseAsync()
        {
            // Returns true only when the server produced a model. A null result (network error,
            // timeout, past or unparsable expire date) returns false but leaves any earlier cached
            // license in place, while an exception from the check clears the cache.
            try
            {
                System.Diagnostics.Debug.WriteLine("⚠️ DEBUG MODE: Anti-debug check SKIPPED in license validation");

                // SADECE ONLINE LİSANS KONTROLÜ - SUNUCU ZORUNLU
                if (SecurityHelper.IsVirtualMachine())
                {
                    // Sadece log'la
                    System.Diagnostics.Debug.WriteLine("⚠️ SECURITY: Virtual machine detected - Logging event");
                }

                // Virtual-machine detection above only writes a debug message and never changes
                // the outcome.
                var onlineLicense = await CheckOnlineLicenseAsync();
                if (onlineLicense != null)
                {
                    // DIREKT MEMORY CACHE KULLAN - Encrypted olarak kaydet
                    LogToFile("💾 Online lisans encrypted memory'ye kaydediliyor...");
                    LogToFile($"   ExpireDate: {onlineLicense.ExpireDate:dd.MM.yyyy HH:mm:ss}");
                    LogToFile($"   RemainingDays: {onlineLicense.RemainingDays}");
                    SaveToMemory(onlineLicense);
                    LogToFile("✅ SaveToMemory completed");
                    return true;
                }

                return false; // Sunucu yanıtı yoksa lisans geçersiz
            }
            catch (InvalidOperationException ex)
            {
                // GÜVENLİK İHLALİ DETECTED
                string errorMsg = ex.Message;

                // These strings match the exact messages thrown by CheckOnlineLicenseAsync. Other
                // messages, such as REPLAY_ATTACK_DETECTED or MISSING_REQUIRED_FIELDS, skip the
                // extra output but still clear the cache below.
                if (errorMsg == "SIGNATURE_MISMATCH" || errorMsg == "INVALID_SIGNATURE_FORMAT" || errorMsg == "INVALID_RESPONSE_FORMAT")
                {
                    System.Diagnostics.Debug.WriteLine("🚫 GÜVENLİK UYARISI: Hosts dosyası manipülasyonu tespit edildi!");
                    System.Diagnostics.Debug.WriteLine("⚠️ Kullanıcı license-server.example'ı sahte sunucuya yönlendirmiş olabilir");
                }
                else if (errorMsg == "TIME_DRIFT_TOO_LARGE" || errorMsg == "TIME_TRAVEL_DETECTED")
                {
                    System.Diagnostics.Debug.WriteLine("🚫 GÜVENLİK UYARISI: Sistem saati manipülasyonu tespit edildi!");
                    System.Diagnostics.Debug.WriteLine("⚠️ Kullanıcı tarih/saat ayarlarını değiştirmiş olabilir");
                }
                else if (errorMsg == "SERVER_EXPIRED")
                {
                    System.Diagnostics.Debug.WriteLine("🚫 Sunucu yanıtı: EXPIRED");
                }

                System.Diagnostics.Debug.WriteLine("🗑️ Memory cache temizleniyor...");
                ClearMemoryCache(); // Güvenlik ihlali - memory'den de sil
                return false;
            }
            catch (Exception ex)
            {
                // CheckOnlineLicenseAsync turns every non-InvalidOperationException into null, so
                // this branch mainly catches failures from outside that call, such as the
                // virtual-machine check.
                System.Diagnostics.Debug.WriteLine("❌ Online kontrol hatası: " + ex.Message);
                System.Diagnostics.Debug.WriteLine("🗑️ Memory cache temizleniyor...");
                ClearMemoryCache(); // Sunucu bağlantı hatası - memory'den de sil
                return false;
            }
        }

        public static async Task<LicenseModel?> CheckOnlineLicenseAsync()
        {
            // Pipeline: build the URL from the machine ID, fetch the reply, reject empty or
            // EXPIRED, split off and verify the signature, read the required fields, check the
            // nonce, clock drift and backward time, then parse the expire date. Security failures
            // are thrown as InvalidOperationException, while other failures return null.
            try
            {
                string machineId = GetMachineId();
                // GetMachineId normally yields only letters and digits, but escaping also covers
                // the "DEFAULT..." fallback and any future change to the ID format.
                string url = $"{OnlineLicenseUrl}?id={Uri.EscapeDataString(machineId)}";

                LogToFile($"🌐 Online lisans kontrolü başlatılıyor...");
                LogToFile($"📡 URL: {url}");
                LogToFile($"🆔 Machine ID: {machineId}");

                string response = await _httpClient.GetStringAsync(url);
                // Trimming removes trailing newlines before the EXPIRED comparison and before the
                // split, so the HMAC below is computed over the JSON without surrounding
                // whitespace; the server has to sign exactly that text.
                response = response.Trim();

                LogToFile($"✅ Sunucu yanıtı alındı (uzunluk: {response.Length})");
                LogToFile($"📄 RAW RESPONSE:");
                LogToFile($"========================================");
                LogToFile(response.Length > 500 ? response.Substring(0, 500) + "..." : response);
                LogToFile($"========================================");

                // An empty reply or "EXPIRED" in any letter case becomes SERVER_EXPIRED, which is
                // rethrown below and makes ValidateLicenseAsync clear the cache.
                if (string.IsNullOrWhiteSpace(response) || response.Equals("EXPIRED", StringComparison.OrdinalIgnoreCase))
                {
                    System.Diagnostics.Debug.WriteLine("❌ Sunucu yanıtı: EXPIRED - Lisans bulunamadı veya süresi dolmuş");
                    throw new InvalidOperationException("SERVER_EXPIRED");
                }

                // ANTI-MITM: Check if response has signature (format: signature|json)
                if (!response.Contains('|'))
                {
                    System.Diagnostics.Debug.WriteLine("⚠️ GÜVENLIK UYARISI: Response imzasız (eski format veya sahte sunucu)");
                    throw new InvalidOperationException("INVALID_SIGNATURE_FORMAT");
                }

                // The count of 2 splits only at the first '|', so the JSON may contain '|' itself:
                // "ab12|{\"n\":\"a|b\"}" gives "ab12" and "{\"n\":\"a|b\"}".
                var parts = response.Split('|', 2);
                if (parts.Length != 2)
                {
                    System.Diagnostics.Debug.WriteLine("⚠️ GÜVENLIK UYARISI: Geçersiz response formatı");
                    throw new InvalidOperationException("INVALID_RESPONSE_FORMAT");
                }

                string receivedSignature = parts[0];
                string jsonData = parts[1];

                LogToFile($"🔐 Signature verification:");
                LogToFile($"   Received signature: {receivedSignature}");
                LogToFile($"   JSON data length: {jsonData.Length}");

                // Verify signature
                string secretKey = SecurityHelper.GetSecretKey();
                LogToFile($"🔑 Secret key loaded (length: {secretKey?.Length})");

                // Expected value is the lowercase hex HMAC-SHA256 of the JSON text exactly as
                // received. Because the comparison ignores case, a server that sends uppercase hex
                // still matches.
                string expectedSignature = ComputeHmacSha256(jsonData, secretKey);
                LogToFile($"   Expected signature: {expectedSignature}");
                LogToFile($"   Match: {receivedSignature.Equals(expectedSignature, StringComparison.OrdinalIgnoreCase)}");

                if (!receivedSignature.Equals(expectedSignature, StringComparison.OrdinalIgnoreCase))
                {
                    LogToFile($"🚫 GÜVENLIK UYARISI: İmza doğrulanamadı!");
                    LogToFile($"   Beklenen: {expectedSignature}");
                    LogToFile($"   Alınan: {receivedSignature}");
                    LogToFile($"⚠️ Bu bir hosts bypass denemesi olabilir!");
                    throw new InvalidOperationException("SIGNATURE_MISMATCH");
                }

                LogToFile($"✅ İmza doğrulandı - Response güvenilir");

                // Parse verified JSON data
                var responseObj = JsonSerializer.Deserialize<JsonElement>(jsonData);

                // Check for expire_date and server_time fields
                if (!responseObj.TryGetProperty("expire_date", out var expireDateElement) ||
                    !responseObj.TryGetProperty("server_time", out var serverTimeElement))
                {
                    LogToFile($"⚠️ Response'da gerekli alanlar bulunamadı");
                    throw new InvalidOperationException("MISSING_REQUIRED_FIELDS");
                }

                // GetString throws InvalidOperationException for non-string values, and GetInt64
                // throws it for non-numbers (FormatException for values that do not fit a long),
                // so a wrongly typed field either propagates or ends as null.
                string expireDateStr = expireDateElement.GetString();
                long serverTimestamp = serverTimeElement.GetInt64();

                // ANTI-REPLAY ATTACK: Validate nonce if present
                if (responseObj.TryGetProperty("nonce", out var nonceElement))
                {
                    // Nonce is optional: when it is absent, null or empty the replay check is
                    // skipped.
                    string nonce = nonceElement.GetString();
                    if (!string.IsNullOrEmpty(nonce))
                    {
                        lock (_nonceLock)
                        {
                            // A nonce already seen in this process is rejected. It is recorded
                            // before the time checks, so even a reply that later fails still uses
                            // up its nonce.
                            if (_usedNonces.Contains(nonce))
                            {
                                System.Diagnostics.Debug.WriteLine($"🚫 REPLAY ATTACK: Nonce already used! {nonce}");
                                throw new InvalidOperationException("REPLAY_ATTACK_DETECTED");
                            }

                            _usedNonces.Add(nonce);

                            // Memory cleanup: 200'ü aşınca 100 nonce'u sil
                            if (_usedNonces.Count > 200)
                            {
                                var toRemove = _usedNonces.Take(100).ToList();
                                foreach (var old in toRemove)
                                    _usedNonces.Remove(old);
                            }
                        }

                        System.Diagnostics.Debug.WriteLine($"✅ Nonce validated: {nonce}");
                    }
                }

                // ANTI-HOSTS: Server timestamp check
                DateTime serverTime = DateTimeOffset.FromUnixTimeSeconds(serverTimestamp).LocalDateTime;
                DateTime clientTime = DateTime.Now;

                // Check time drift (max 5 minutes)
                double timeDrift = Math.Abs((serverTime - clientTime).TotalSeconds);

                LogToFile($"🕐 Zaman kontrolü:");
                LogToFile($"   Server: {serverTime:dd.MM.yyyy HH:mm:ss}");
                LogToFile($"   Client: {clientTime:dd.MM.yyyy HH:mm:ss}");
                LogToFile($"   Fark: {timeDrift:F0} saniye");

                // Example: server 12:00:00 and client 12:06:00 gives a drift of 360 seconds, over
                // the 300 allowed, so the check throws; a client at 12:04:59 gives 299 and passes.
                // The absolute value makes the client being ahead or behind count the same.
                if (timeDrift > MAX_TIME_DRIFT_SECONDS)
                {
                    System.Diagnostics.Debug.WriteLine($"⚠️ GÜVENLIK UYARISI: Zaman farkı çok büyük! ({timeDrift:F0} saniye)");
                    System.Diagnostics.Debug.WriteLine($"   Max izin verilen: {MAX_TIME_DRIFT_SECONDS} saniye ({MAX_TIME_DRIFT_SECONDS / 60} dakika)");
                    System.Diagnostics.Debug.WriteLine($"⚠️ Sistem saati manipüle edilmiş olabilir!");
                    throw new InvalidOperationException("TIME_DRIFT_TOO_LARGE");
                }

                // ANTI-TIME-TRAVEL: Server time'ın geriye gitmesini engelle (soft check)
                // Sadece ileri gidişi kabul et + 1 dakikalık tolerans (network jitter)
                if (_lastSuccessfulCheck != DateTime.MinValue)
                {
                    var timeSinceLastCheck = (serverTime - _lastSuccessfulCheck).TotalSeconds;

                    // Example: last success 12:00:00 and new server time 11:58:30 gives -90
                    // seconds, so it throws; 11:59:30 gives -30 and passes.
                    if (timeSinceLastCheck < -60) // Max 1 dakika geriye toleransı
                    {
                        System.Diagnostics.Debug.WriteLine($"🚫 GÜVENLIK UYARISI: Zaman geriye alınmış!");
                        System.Diagnostics.Debug.WriteLine($"   Son başarılı kontrol: {_lastSuccessfulCheck:dd.MM.yyyy HH:mm:ss}");
                        System.Diagnostics.Debug.WriteLine($"   Şimdiki server time: {serverTime:dd.MM.yyyy HH:mm:ss}");
                        System.Diagnostics.Debug.WriteLine($"   Fark: {timeSinceLastCheck:F0} saniye (negatif = geriye gidiş!)");
                        throw new InvalidOperationException("TIME_TRAVEL_DETECTED");
                    }
                }

                // Başarılı kontrol - server time'ı kaydet
                _lastSuccessfulCheck = serverTime;
                LogToFile($"✅ Zaman kontrolleri geçti - Son kontrol güncellendi: {_lastSuccessfulCheck:dd.MM.yyyy HH:mm:ss}");

                // Parse and validate expire date
                if (DateTime.TryParse(expireDateStr, out DateTime expireDate))
                {
                    // Compares against the server's clock, not the local one; an expire date equal
                    // to server time counts as expired.
                    if (expireDate > serverTime) // Server time check
                    {
                        // The cast truncates: 2 days 23 hours left gives 2.
                        int remainingDays = (int)(expireDate - serverTime).TotalDays;
                        LogToFile($"✅ Online lisans geçerli: {expireDate:dd.MM.yyyy}, Kalan: {remainingDays} gün");

                        // Extract admin_notice from server response
                        string adminNotice = string.Empty;
                        if (responseObj.TryGetProperty("admin_notice", out var adminNoticeElement))
                        {
                            adminNotice = adminNoticeElement.GetString() ?? string.Empty;
                            if (!string.IsNullOrWhiteSpace(adminNotice))
                            {
                                LogToFile($"📢 Admin notice: {adminNotice}");
                            }
                        }

                        // Initializer order matters. Days first sets ExpireDate to the
                        // constructor's "now" plus remainingDays, StartDate then resets it to
                        // serverTime plus Days, and the explicit ExpireDate finally overrides both
                        // with the server's value.
                        var license = new LicenseModel
                        {
                            Id = 1, // Online license always ID 1
                            Days = remainingDays,
                            StartDate = serverTime, // Use server time
                            ExpireDate = expireDate,
                            IsActive = true,
                            ActivationCode = $"ONLINE_{machineId}",
                            CreatedDate = serverTime, // Use server time
                            AdminNotice = adminNotice
                        };

                        LogToFile($"💾 LicenseModel oluşturuldu: ExpireDate={expireDate:dd.MM.yyyy}, RemainingDays={remainingDays}");
                        return license;
                    }
                    else
                    {
                        LogToFile($"❌ Lisans tarihi geçmiş: {expireDate:dd.MM.yyyy}");
                        return null;
                    }
                }
                else
                {
                    LogToFile($"⚠️ Sunucu yanıtı tarih formatında değil: '{expireDateStr}'");
                    return null;
                }
            }
            catch (InvalidOperationException ex)
            {
                // Re-throw security exceptions (time drift, invalid signature, etc.)
                System.Diagnostics.Debug.WriteLine($"🚫 Güvenlik hatası: {ex.Message}");
                // A bare throw keeps the original stack and message, which is how
                // ValidateLicenseAsync can branch on the message text.
                throw;
            }
            catch (HttpRequestException ex)
            {
                // Connection and HTTP status failures give null, so ValidateLicenseAsync reports
                // false but keeps any cached license.
                System.Diagnostics.Debug.WriteLine($"⚠️ HTTP Hatası: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"❌ Online lisans kontrolü hatası: {ex.Message}");
                System.Diagnostics.Debug.WriteLine($"Stack: {ex.StackTrace}");
                return null;
            }
        }

        public static string GetLicenseStatus()
        {
            // Reads only the encrypted cache, so it reflects the last successful online check and
            // performs no network call. The outer catch covers failures in the model's status
            // properties, since LoadLicenseAsync catches its own.
            try
            {
                var license = LoadLicenseAsync();
                if (license == null) return "LİSANS YOK";
                if (license.IsExpired) return "LİSANS SÜRESİ BİTMİŞ";

                return license.StatusText;
            }
            catch
            {
                return "LİSANS KONTROL EDİLEMEDİ";
            }
        }

        // Memory cache'i temizle
        public static void ClearMemoryCache()
        {
            // Drops the cached license and the nonce history but not _lastSuccessfulCheck, so the
            // backward-time check stays armed after a clear.
            _encryptedLicenseData = null;
            _lastCheck = DateTime.MinValue;

            // Thread-safe nonce cache cleanup
            lock (_nonceLock)
            {
                _usedNonces.Clear();
            }

            System.Diagnostics.Debug.WriteLine("🗑️ Memory cache temizlendi (encrypted data + nonces cleared)");
        }

        /// <summary>
        /// HMAC-SHA256 hesaplama (imza doğrulama için)
        /// Server ile aynı algoritma
        /// </summary>
        private static string ComputeHmacSha256(string message, string secret)
        {
            // UTF8Encoding created this way writes no byte-order mark, so GetBytes returns only
            // the text's bytes for both the key and the message.
            var encoding = new UTF8Encoding();
            byte[] keyBytes = encoding.GetBytes(secret);
            byte[] messageBytes = encoding.GetBytes(message);

            using (var hmac = new HMACSHA256(keyBytes))
            {
                byte[] hash = hmac.ComputeHash(messageBytes);
                // BitConverter gives "AB-CD-..."; removing the dashes and lowercasing turns the
                // 32-byte hash into 64 lowercase hex characters.
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        private static async Task RegisterNewSetupAsync(string machineId)
        {
            // Sends the machine ID to the setup endpoint. Any failure, including a timeout, is
            // logged and swallowed, and the reply is only logged, never parsed.
            try
            {
                string url = $"{NewSetupUrl}?id={Uri.EscapeDataString(machineId)}";

                LogToFile($"📝 Yeni kurulum kaydediliyor...");
                LogToFile($"📡 URL: {url}");

                string response = await _httpClient.GetStringAsync(url);

                LogToFile($"✅ Yeni kurulum sunucuya kaydedildi");
                LogToFile($"   Response: {response}");
            }
            catch (Exception ex)
            {
                LogToFile($"⚠️ Yeni kurulum kaydedilemedi: {ex.Message}");
                // Sessizce devam et, bu işlem kritik değil
            }
        }

        // Kullanıcı lisans talebi gönder (machine ID ile)
        public static async Task SendNewSetupRequestAsync(string machineId)
        {
            // A missing "success" field counts as success; only an explicit false throws, carrying
            // the server's "error" text or a fixed fallback. That InvalidOperationException is not
            // caught by the handlers below and reaches the caller unchanged.
            try
            {
                string url = $"{NewSetupUrl}?id={Uri.EscapeDataString(machineId)}";

                LogToFile($"📝 Kullanıcı lisans talebi gönderiyor...");
                LogToFile($"📡 URL: {url}");

                string response = await _httpClient.GetStringAsync(url);

                LogToFile($"✅ Lisans talebi sunucuya kaydedildi");
                LogToFile($"   Response: {response}");

                // Parse JSON response and check for error
                var jsonResponse = JsonSerializer.Deserialize<JsonElement>(response);

                // GetBoolean throws InvalidOperationException when "success" is not a JSON
                // boolean, and TryGetProperty throws it when the reply is not an object; both
                // reach the caller as they are.
                if (jsonResponse.TryGetProperty("success", out var successElement) &&
                    successElement.GetBoolean() == false)
                {
                    string errorMsg = jsonResponse.TryGetProperty("error", out var errorElement)
                        ? errorElement.GetString()
                        : "Bilinmeyen hata";

                    throw new InvalidOperationException(errorMsg);
                }
            }
            catch (JsonException)
            {
                // JSON parse hatası - muhtemelen sunucu cevap vermemiş veya PHP hatası
                throw new InvalidOperationException("Sunucudan geçersiz yanıt alındı");
            }
            catch (HttpRequestException ex)
            {
                LogToFile($"❌ Lisans talebi gönderilemedi (Network): {ex.Message}");
                throw new InvalidOperationException($"Sunucuya bağlanılamadı: {ex.Message}");
            }
        }

        // WMI bilgilerinden machine ID al (AYNI KALMALI)
        public static string GetMachineId()
        {
            // Changing the inputs, their order or the salt changes every machine's ID and
            // therefore the key the server looks licenses up by. Each WMI query sits in its own
            // try, so a failed query just adds nothing to the input.
            try
            {
                StringBuilder machineInfo = new StringBuilder();

                // CPU ID - sadece WMI
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                    {
                        // Only the first processor or board returned is used, and break stops
                        // after it, so the result does not depend on how many WMI reports.
                        foreach (ManagementObject obj in searcher.Get())
                        {
                            machineInfo.Append(obj["ProcessorId"]?.ToString() ?? "");
                            break;
                        }
                    }
                }
                catch { }

                // Motherboard Serial - sadece WMI
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                    {
                        foreach (ManagementObject obj in searcher.Get())
                        {
                            machineInfo.Append(obj["SerialNumber"]?.ToString() ?? "");
                            break;
                        }
                    }
                }
                catch { }

                // Machine name
                machineInfo.Append(Environment.MachineName);

                // SHA256 hash
                using var sha256 = SHA256.Create();
                // A constant salt is appended to the hardware string before hashing, so the ID is
                // not a plain SHA-256 of the hardware values.
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(machineInfo.ToString() + "BririlorV2"));
                string finalId = Convert.ToBase64String(hash);

                // 32 hash bytes give 44 Base64 characters. After '+', '/' and '=' are removed the
                // first 20 are kept; if fewer than 20 remained, Substring would throw and the
                // catch below would supply the fallback.
                return finalId.Replace("+", "").Replace("/", "").Replace("=", "").Substring(0, 20);
            }
            catch
            {
                // Fallback format is "DEFAULT" followed by 8 uppercase hex digits of the machine
                // name's hash code.
                return "DEFAULT" + Environment.MachineName.GetHashCode().ToString("X8");
            }
        }
    }

    /// <summary>
    /// Every setter raises PropertyChanged only when the value actually changes, so assigning the
    /// same value is silent.
    /// </summary>
    public class LicenseModel : System.ComponentModel.INotifyPropertyChanged
    {
        // Backing fields
        private int _id;
        private int _days;
        private DateTime _startDate;
        private DateTime _expireDate;
        private bool _isActive;
        private string _activationCode;
        private DateTime _createdDate;
        private string _adminNotice;

        // INotifyPropertyChanged için event
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Virtual so a subclass can intercept notifications; nothing is raised when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public int Id
        {
            get => _id;
            set { if (_id != value) { _id = value; OnPropertyChanged(nameof(Id)); } }
        }

        /// <summary>
        /// Example: StartDate 1 March and Days set to 30 moves ExpireDate to 31 March, raising
        /// notifications for Days, ExpireDate, RemainingDays and IsExpired.
        /// </summary>
        public int Days
        {
            get => _days;
            set 
            { 
                if (_days != value) 
                { 
                    _days = value;
                    OnPropertyChanged(nameof(Days));
                    // Days değiştiğinde otomatik olarak ExpireDate'i hesapla
                    ExpireDate = StartDate.AddDays(value);
                } 
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set 
            { 
                // A new StartDate recomputes ExpireDate from the current Days, so any ExpireDate
                // set directly earlier is overwritten. Code that needs a specific expiry has to
                // assign ExpireDate last.
                if (_startDate != value) 
                { 
                    _startDate = value;
                    OnPropertyChanged(nameof(StartDate));
                    // StartDate değiştiğinde otomatik olarak ExpireDate'i hesapla
                    ExpireDate = value.AddDays(Days);
                } 
            }
        }

        public DateTime ExpireDate
        {
            get => _expireDate;
            set 
            { 
                // RemainingDays and IsExpired are computed from ExpireDate, so bindings to them
                // are notified here as well.
                if (_expireDate != value) 
                { 
                    _expireDate = value;
                    OnPropertyChanged(nameof(ExpireDate));
                    // ExpireDate değiştiğinde diğer property'leri de güncelle
                    OnPropertyChanged(nameof(RemainingDays));
                    OnPropertyChanged(nameof(IsExpired));
                } 
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set { if (_isActive != value) { _isActive = value; OnPropertyChanged(nameof(IsActive)); } }
        }

        public string ActivationCode
        {
            get => _activationCode;
            set { if (_activationCode != value) { _activationCode = value; OnPropertyChanged(nameof(ActivationCode)); } }
        }

        public DateTime CreatedDate
        {
            get => _createdDate;
            set { if (_createdDate != value) { _createdDate = value; OnPropertyChanged(nameof(CreatedDate)); } }
        }

        /// <summary>
        /// Admin notice/message from server
        /// </summary>
        public string AdminNotice
        {
            get => _adminNotice;
            set { if (_adminNotice != value) { _adminNotice = value; OnPropertyChanged(nameof(AdminNotice)); } }
        }

        // Calculated properties
        public int RemainingDays
        {
            get
            {
                // An inactive license reports 0 regardless of dates. TimeSpan.Days truncates
                // toward zero, and Math.Max clamps past dates to 0: 1 day 20 hours left gives 1.
                if (!IsActive) return 0;
                int remaining = (ExpireDate - DateTime.Now).Days;
                return Math.Max(0, remaining);
            }
        }

        /// <summary>
        /// Strictly after, so the exact expiry instant still counts as valid.
        /// </summary>
        public bool IsExpired => DateTime.Now > ExpireDate;

        public string StatusText
        {
            get
            {
                // Check order matters: inactive comes before expired, and a remaining value of 0
                // on an unexpired license means under 24 hours are left, which is reported as
                // ending today.
                if (!IsActive) return "Lisans Aktif Değil";
                if (IsExpired) return "LİSANS SÜRESİ BİTMİŞ";
                int remaining = RemainingDays;
                if (remaining == 0) return "LİSANS BUGÜN BİTİYOR";
                return $"Kalan Gün: {remaining}";
            }
        }

        /// <summary>
        /// Fields are set directly, so construction raises no notifications. Start and expiry are
        /// both "now", which makes a default instance count as expired almost at once.
        /// </summary>
        public LicenseModel()
        {
            _activationCode = string.Empty;
            _adminNotice = string.Empty;
            _startDate = DateTime.Now;
            _expireDate = DateTime.Now;
            _createdDate = DateTime.Now;
            _isActive = false;
            _days = 0;
        }

        public static bool ValidateActivationCode(string code)
        {
            // The trimmed code must equal one fixed constant exactly, using ordinal,
            // case-sensitive string equality.
            return !string.IsNullOrWhiteSpace(code) && code.Trim() == "ACTIVATION_CODE_PLACEHOLDER";
        }

        public static LicenseModel CreateNewLicense(int days, string activationCode)
        {
            // An invalid code throws ArgumentException before any model is built.
            if (!ValidateActivationCode(activationCode))
                throw new ArgumentException("Geçersiz aktivasyon kodu!");

            // Days then StartDate means ExpireDate ends as the new StartDate plus days: 30 days
            // created on 1 March expires 31 March at the same time of day. The activation code is
            // stored as passed, untrimmed.
            var license = new LicenseModel
            {
                Days = days,
                StartDate = DateTime.Now,
                ActivationCode = activationCode,
                IsActive = true,
                CreatedDate = DateTime.Now
            };

            return license;
        }
    }
}
