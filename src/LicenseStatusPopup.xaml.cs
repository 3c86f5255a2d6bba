/*
 * Shows the stored license's state in a popup and, once the window has loaded, decides whether the
 * popup closes itself or counts down to ending the application. Two dispatcher timers share the
 * window. A one-shot five-second timer closes the popup, and it is started only for an active
 * license with more than three days left. A one-second timer counts _remainingSeconds down from 90
 * and shuts the whole application down at zero. The countdown starts when no license is found,
 * when it has expired, or when loading throws; OnClosed stops and clears both timers, so the
 * countdown only runs while this window stays open.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace VelnoVo
{
    public partial class LicenseStatusPopup : Window
    {
        private DispatcherTimer? _autoCloseTimer; // 5 saniye için
        private DispatcherTimer? _shutdownTimer; // 90 saniye için
        private const int AUTO_CLOSE_SECONDS = 5;
        private const int SHUTDOWN_SECONDS = 90; // ✅ HER ZAMAN 90 SANİYE
        /// <summary>
        /// Reset to 90 on every SetupShutdownTimer call; each tick lowers it by one before
        /// displaying it, so the first shown value is 89 and shutdown comes on the 90th tick.
        /// </summary>
        private int _remainingSeconds = SHUTDOWN_SECONDS;

        // ✅ SADECE BASİT YAPICI - 5 saniyelik timer kurulur
        public LicenseStatusPopup()
        {
            // The license is read in the Loaded handler rather than here, so the named text blocks
            // and panels exist before they are filled; the auto-close timer is only created here
            // and stays stopped until LoadLicenseStatus decides.
            InitializeComponent();

            // Her zaman yükle
            Loaded += async (s, e) => await LoadLicenseStatus();

            // 5 saniyelik timer'ı kur
            SetupAutoCloseTimer();
        }

        // ✅ 5 SANİYELİK AUTO-CLOSE TIMER
        private void SetupAutoCloseTimer()
        {
            _autoCloseTimer = new DispatcherTimer();
            _autoCloseTimer.Interval = TimeSpan.FromSeconds(AUTO_CLOSE_SECONDS);
            _autoCloseTimer.Tick += (s, e) =>
            {
                // Stopping first makes this a one-shot close; Close then runs OnClosed, which
                // stops and clears it again.
                _autoCloseTimer?.Stop();
                Close();
            };
        }

        // ✅ 90 SANİYELİK SHUTDOWN TIMER
        private void SetupShutdownTimer()
        {
            // Mevcut shutdown timer'ı temizle
            _shutdownTimer?.Stop();
            // Dropping any earlier timer and resetting the counter means a second call restarts
            // the count from 90 instead of running two countdowns at once.
            _shutdownTimer = null;

            _remainingSeconds = SHUTDOWN_SECONDS;

            // Yeni shutdown timer'ı oluştur
            _shutdownTimer = new DispatcherTimer();
            _shutdownTimer.Interval = TimeSpan.FromSeconds(1);
            _shutdownTimer.Tick += (s, e) =>
            {
                _remainingSeconds--;

                // Geri sayım güncelle
                txtCountdown.Text = _remainingSeconds.ToString();

                // 90 saniye doldu mu?
                if (_remainingSeconds <= 0)
                {
                    _shutdownTimer?.Stop();

                    // PROGRAMI KAPAT
                    Debug.WriteLine($"⚠️⚠️ LicenseStatusPopup - 90 saniye doldu - SHUTDOWN!");
                    // This ends the whole application, not only this popup.
                    Application.Current.Shutdown();
                }
            };
            _shutdownTimer.Start();

            Debug.WriteLine($"⏰ LicenseStatusPopup - Shutdown timer BAŞLATILDI ({SHUTDOWN_SECONDS} saniye)");
        }

        // ✅ LİSANS DURUMUNU YÜKLE
        private async Task LoadLicenseStatus()
        {
            // Any exception from reading the license or from the log call lands in the catch
            // below, which treats it like a missing license and starts the same countdown.
            try
            {
                // Lisansı yükle
                LicenseModel? license = LicenseManager.LoadLicenseAsync();

                // ✅ LİSANS AKTİF
                if (license != null && !license.IsExpired)
                {
                    // Bitiş tarihine kalan toplam saat
                    double remainingHours = (license.ExpireDate - DateTime.Now).TotalHours;

                    // Bugün bitiyorsa
                    if (remainingHours <= 24)
                    {
                        // The hours are measured from DateTime.Now, so an expiry 20 hours away
                        // lands here in red; otherwise RemainingDays picks orange for 7 or fewer
                        // (say 5) and green above that (say 10).
                        txtStatus.Text = "LİSANS BUGÜN BİTİYOR";
                        txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                    }
                    // 7 günden az kaldıysa
                    else if (license.RemainingDays <= 7)
                    {
                        txtStatus.Text = "LİSANS AKTİF";
                        txtStatus.Foreground = new SolidColorBrush(Colors.Orange);
                    }
                    // Normal durum - daha çok kaldıysa
                    else
                    {
                        txtStatus.Text = "LİSANS AKTİF";
                        txtStatus.Foreground = new SolidColorBrush(Colors.Green);
                    }

                    txtExpireDate.Text = license.ExpireDate.ToString("dd.MM.yyyy HH:mm");
                    txtRemainingDays.Text = license.RemainingDays.ToString();
                    // Only the expiry date panel is shown for an active license; the
                    // remaining-days text is filled, but its panel stays collapsed.
                    pnlExpireDate.Visibility = Visibility.Visible;
                    pnlRemainingDays.Visibility = Visibility.Collapsed;

                    // ✅ 3 GÜNDEN FAZLA KALDIYSA OTO KAPAT
                    if (license.RemainingDays > 3)
                    {
                        // Auto-close needs more than three days; with RemainingDays of 3 or less,
                        // the popup stays until the user closes it, and no countdown runs.
                        _autoCloseTimer?.Start();
                    }
                }
                // ❌ LİSANS YOKSA veya SÜRESİ BİTİYSE
                else
                {
                    txtStatus.Text = "LİSANS YOK VEYA SÜRESİ BİTMİŞ";
                    txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                    pnlExpireDate.Visibility = Visibility.Collapsed;
                    pnlRemainingDays.Visibility = Visibility.Collapsed;

                    // ANINDA 90 SANİYELİK KAPANMA TİMER'I BAŞLAT
                    pnlShutdownWarning.Visibility = Visibility.Visible;
                    SetupShutdownTimer(); // ✅ 90 SANİYELİK TİMER BAŞLAT

                    // The log write is awaited after the timer has started, so it does not delay
                    // the countdown; if it throws, the catch calls SetupShutdownTimer again and
                    // the count restarts from 90.
                    await LicenseLogger.LogAsync("Program Shutdown Başlatıldı", "Lisans yok/süresi bitmiş - 90 saniye içinde kapanacak", "WARNING");
                }
            }
            catch (Exception ex)
            {
                txtStatus.Text = "HATA";
                txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                pnlExpireDate.Visibility = Visibility.Collapsed;
                pnlRemainingDays.Visibility = Visibility.Collapsed;

                // Hata durumunda da 90 saniyelik timer başlat
                pnlShutdownWarning.Visibility = Visibility.Visible;
                // Errors leave only Debug output, with no log entry, and still start the shutdown
                // countdown.
                SetupShutdownTimer(); // ✅ 90 SANİYELİK TİMER BAŞLAT

                Debug.WriteLine($"Lisans durumu yüklenirken hata: {ex.Message}");
            }
        }

        // Manuel Kapatma
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Both close handlers stop the timers before Close; OnClosed stops and nulls them as
            // well, so every close path, including the auto-close tick, leaves no timer running.
            _autoCloseTimer?.Stop();
            _shutdownTimer?.Stop();
            Close();
        }

        // ✅ X BUTONU - Hem timer'ı durdur hem kapat
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _autoCloseTimer?.Stop();
            _shutdownTimer?.Stop();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // ✅ TÜM TIMER'LARI DURDUR
            _autoCloseTimer?.Stop();
            _autoCloseTimer = null;
            _shutdownTimer?.Stop();
            _shutdownTimer = null;

            Debug.WriteLine("🛑 LicenseStatusPopup kapatıldı - TÜM TIMER'LAR DURDURULDU!");
            base.OnClosed(e);
        }
    }
}
