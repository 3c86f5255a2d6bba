/*
 * Drives the license dialog: on load it shows this machine's ID and the stored license's status,
 * expiry, remaining days and any administrator notice. Its buttons copy the ID, send a new setup
 * request, or fetch and validate a license through LicenseManager. _currentLicense holds the
 * license read by LoadCurrentLicenseStatus and is used only to fill the display. Requesting and
 * fetching are separate steps: after a request is sent, the user presses the fetch button, which
 * closes the dialog only when validation succeeds. Three static helpers wrap LicenseManager calls
 * with fallbacks, so other code can check the license without opening this window.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using System.Windows.Threading;

namespace VelnoVo
{
    public partial class LicenseWindow : Window
    {
        // Aktif lisansı tut
        private LicenseModel? _currentLicense;

        public LicenseWindow()
        {
            // Escape closes the dialog through the KeyDown handler wired below, and the status is
            // filled in on Loaded, after the named controls exist.
            InitializeComponent();

            // Loaded event'ini bağla
            Loaded += LicenseWindow_Loaded;

            // ESC tuşuyla pencereyi kapatma
            KeyDown += LicenseWindow_KeyDown;
        }

        // =========================================================
        // LOADED EVENT
        // =========================================================
        private async void LicenseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // LoadCurrentLicenseStatus catches its own errors, so this message box mainly reports
            // a failure from GetMachineId.
            try
            {
                // Machine ID göster
                txtMachineId.Text = LicenseManager.GetMachineId();

                // Lisans durumunu yükle
                await LoadCurrentLicenseStatus();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Lisans durumu yüklenirken hata oluştu: {ex.Message}", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // =========================================================
        // KEY DOWN EVENT
        // =========================================================
        private void LicenseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        // =========================================================
        // LİSANS DURUMU YÜKLE
        // =========================================================
        private async Task LoadCurrentLicenseStatus()
        {
            try
            {
                _currentLicense = LicenseManager.LoadLicenseAsync();

                // A null result and an expired license both go to the else branch, which hides the
                // details and notice panels.
                if (_currentLicense != null && !_currentLicense.IsExpired)
                {
                    // Aktif lisans bilgilerini göster
                    txtCurrentStatus.Text = _currentLicense.StatusText;
                    txtCurrentStatus.Foreground = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Colors.Green);

                    txtExpireDate.Text = _currentLicense.ExpireDate.ToString("dd.MM.yyyy HH:mm");
                    txtRemainingDays.Text = _currentLicense.RemainingDays.ToString();
                    licenseDetailsPanel.Visibility = Visibility.Visible;

                    // Kalan gün rengini ayarla
                    if (_currentLicense.RemainingDays <= 7)
                    {
                        // Remaining-day colour bands: 7 or fewer is red, 8 to 30 is orange (for
                        // example 20), and above 30 is green.
                        txtRemainingDays.Foreground = new System.Windows.Media.SolidColorBrush(
                            System.Windows.Media.Colors.Red);
                    }
                    else if (_currentLicense.RemainingDays <= 30)
                    {
                        txtRemainingDays.Foreground = new System.Windows.Media.SolidColorBrush(
                            System.Windows.Media.Colors.Orange);
                    }
                    else
                    {
                        txtRemainingDays.Foreground = new System.Windows.Media.SolidColorBrush(
                            System.Windows.Media.Colors.Green);
                    }

                    // ✅ YÖNETİCİ NOTU KONTROLÜ
                    if (!string.IsNullOrWhiteSpace(_currentLicense.AdminNotice))
                    {
                        // A notice that is null, empty or whitespace keeps the panel collapsed.
                        txtAdminNotice.Text = _currentLicense.AdminNotice;
                        adminNoticePanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        adminNoticePanel.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    txtCurrentStatus.Text = "LİSANS YOK VEYA SÜRESİ BİTMİŞ";
                    txtCurrentStatus.Foreground = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Colors.Red);
                    licenseDetailsPanel.Visibility = Visibility.Collapsed;
                    adminNoticePanel.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // On an exception only the status text changes; the panels keep whatever
                // visibility they already had.
                txtCurrentStatus.Text = "Lisans durumu kontrol edilemedi";
                txtCurrentStatus.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Colors.Red);
                Debug.WriteLine($"Lisans durumu yüklenirken hata: {ex.Message}");
            }
        }

        // =========================================================
        // BUTTON EVENTS
        // =========================================================

        // İptal Butonu
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #region UI Olayları
        // Kapatma Butonu
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // Makine ID kopyalama
        private void BtnCopyMachineId_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies what the text box shows, which Loaded filled from GetMachineId.
                string machineId = txtMachineId.Text;
                System.Windows.Clipboard.SetText(machineId);

                // The current brush is captured before the button turns green, so the one-second
                // timer can put it back; the timer stops itself after its first tick.
                var originalBackground = btnCopyMachineId.Background;
                btnCopyMachineId.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(0x2E, 0x7D, 0x32)); // Yeşil

                // 1 saniye sonra orijinal renge dön
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += (s, args) =>
                {
                    btnCopyMachineId.Background = originalBackground;
                    timer.Stop();
                };
                timer.Start();
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Kopyalama hatası: {ex.Message}");
            }
        }

        // Pencere sürükleme
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is valid only while the left button is held, which is why the check
                // above comes first; this lets the user move the window by dragging it.
                this.DragMove();
            }
        }
        #endregion

        // Lisans Çek Butonu
        private async void BtnCheckLicense_Click(object sender, RoutedEventArgs e)
        {
            // On success the dialog closes right after the message; on failure it stays open, so
            // the user can try again once the request is approved.
            bool success = await LicenseManager.ValidateLicenseAsync();

            if (success)
            {
                MessageBox.Show("✅ Lisans başarıyla yüklendi!", "Lisans Yüklendi",
                              MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            else
            {
                MessageBox.Show("❌ Lisans çekilemedi. Yönetici onayı bekleniyor olabilir.", "Hata",
                              MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Lisans Talebi Gönder
        private async void BtnRequestLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button stays disabled while the request is in flight, so repeated clicks
                // cannot send duplicates; finally re-enables it whether the send succeeded or
                // threw.
                btnRequestLicense.IsEnabled = false;
                string machineId = LicenseManager.GetMachineId();

                // ✅ Yeni kurulum talebi gönder
                await LicenseManager.SendNewSetupRequestAsync(machineId);

                MessageBox.Show($"✅ Lisans talebiniz gönderildi!\n\nYönetici tarafından onaylandıktan sonra 'Lisans Çek' butonuna basarak lisansınızı alabilirsiniz.\n\nMakine ID: {machineId}", "Talep Gönderildi",
                               MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"❌ Lisans talebi gönderilemedi!\n\nHata: {ex.Message}\n\nİnternet bağlantınızı kontrol edin.", "Hata",
                               MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                btnRequestLicense.IsEnabled = true;
            }
        }

        // Pencere kapatıldığında
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        // =========================================================
        // STATIC METHODS
        // =========================================================

        // Uygulama başlangıcında lisansı kontrol et
        public static async Task<LicenseModel?> GetActiveLicenseAsync()
        {
            try
            {
                // Any exception while reading the license becomes null, so callers see the same
                // result as having no license.
                return LicenseManager.LoadLicenseAsync();
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Aktif lisans kontrolü hatası: {ex.Message}");
                return null;
            }
        }

        // Lisansın geçerli olup olmadığını hızlıca kontrol et
        public static async Task<bool> IsLicenseValidAsync()
        {
            try
            {
                // A failure during validation counts as invalid instead of propagating to the
                // caller.
                return await LicenseManager.ValidateLicenseAsync();
            }
            catch
            {
                return false;
            }
        }

        // Uygulamada durum göstergesi için
        public static async Task<string> GetLicenseStatusTextAsync()
        {
            try
            {
                // The fallback text is returned only when GetLicenseStatus throws.
                return LicenseManager.GetLicenseStatus();
            }
            catch
            {
                return "LİSANS KONTROL EDİLEMEDİ";
            }
        }
    }
}
