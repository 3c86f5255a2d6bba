using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace VelnoVo
{
    /// <summary>
    /// Uygulama için gelişmiş hata loglama sistemi
    /// Tüm hataları dosyaya kaydeder ve isteğe bağlı olarak kullanıcıya gösterir
    /// </summary>
    public static class ErrorLogger
    {
        private static readonly string LogDirectory;
        
        /// <summary>
        /// Runs once before first use; the folder is created up front so AppendAllText never fails
        /// on a missing directory.
        /// </summary>
        static ErrorLogger()
        {
            // Log klasörü oluştur
            LogDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelnoVo", "Logs");
            Directory.CreateDirectory(LogDirectory);
        }
        
        /// <summary>
        /// Hatayı log dosyasına kaydeder
        /// </summary>
        public static void Log(Exception ex, string context = "")
        {
            try
            {
                // One file per local calendar day; DateTime.Now is read twice, so an entry written
                // across midnight may carry a timestamp from the other day.
                string logFile = Path.Combine(LogDirectory, $"error_{DateTime.Now:yyyy-MM-dd}.log");
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                
                // Only the first inner exception's message is kept; deeper chains and the inner
                // stack trace are dropped.
                string logMessage = $"[{timestamp}] ERROR in {context}\n" +
                                  $"Message: {ex.Message}\n" +
                                  $"Type: {ex.GetType().Name}\n" +
                                  $"StackTrace: {ex.StackTrace}\n" +
                                  (ex.InnerException != null ? $"InnerException: {ex.InnerException.Message}\n" : "") +
                                  $"================================================================================\n\n";
                
                File.AppendAllText(logFile, logMessage);
                
                // Hata ayıklama çıktısına da yazdır
                Debug.WriteLine(logMessage);
            }
            catch
            {
                // Loglama başarısız olsa bile uygulama çökmesin
            }
        }
        
        /// <summary>
        /// Hatayı kullanıcıya gösterir ve log dosyasına kaydeder
        /// </summary>
        public static void LogAndShow(Exception ex, string context = "", string userMessage = "")
        {
            // Logging comes first so the entry is written even if showing the message box throws.
            Log(ex, context);
            
            string displayMessage = string.IsNullOrEmpty(userMessage) 
                ? $"Bir hata oluştu: {ex.Message}\n\nDetaylar log dosyasına kaydedildi."
                : userMessage;
                
            // Invoke marshals to the UI thread so this can be called from background threads; with
            // no current Application nothing is shown, but the log is still written.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                MessageBox.Show(displayMessage, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            });
        }
        
        /// <summary>
        /// Log klasörünün yolunu döndürür
        /// </summary>
        public static string GetLogDirectory()
        {
            return LogDirectory;
        }
    }
}
