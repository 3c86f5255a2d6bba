/*
 * Shows the license log history in a grid bound to an observable collection filled from
 * LicenseLogger, newest first. A load runs when the window loads, on refresh, and after a
 * successful clear. Each load empties the collection and refills it, so the grid and the count
 * text show what the log file held at that moment. Clearing asks for confirmation first, with No
 * preselected, before the file is deleted.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace VelnoVo
{
    public partial class LicenseHistoryWindow : Window
    {
        /// <summary>
        /// Bound once as the grid's ItemsSource; it is changed in place rather than replaced, so
        /// the binding stays attached.
        /// </summary>
        private ObservableCollection<LicenseLogModel> _logs;

        public LicenseHistoryWindow()
        {
            InitializeComponent();
            
            _logs = new ObservableCollection<LicenseLogModel>();
            dgLogs.ItemsSource = _logs;

            // Pencere açıldığında logları yükle
            Loaded += async (s, e) => await LoadLogsAsync();
        }

        private async Task LoadLogsAsync()
        {
            try
            {
                var logs = await LicenseLogger.GetLogsAsync();
                
                // This runs after the await resumes on the UI thread, where the collection bound
                // to the grid can be modified.
                _logs.Clear();
                
                // Tarihe göre sırala (en yeni üstte)
                var sortedLogs = logs.OrderByDescending(l => l.DateTime);
                
                foreach (var log in sortedLogs)
                {
                    _logs.Add(log);
                }

                // Log sayısını güncelle
                txtLogCount.Text = $"({_logs.Count} kayıt)";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Loglar yüklenirken hata oluştu: {ex.Message}", 
                              "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            await LoadLogsAsync();
        }

        private async void BtnClearLogs_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show(
                "Tüm lisans işlem geçmişi silinsin mi?\n\nBu işlem geri alınamaz!", 
                "Geçmişi Temizle", 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Warning,
                MessageBoxResult.No);

            // Only an explicit Yes deletes anything; answering No returns the preselected default
            // and leaves the history untouched.
            if (result == MessageBoxResult.Yes)
            {
                bool success = await LicenseLogger.ClearLogsAsync();
                
                if (success)
                {
                    MessageBox.Show("Tüm geçmiş başarıyla temizlendi.", 
                                  "İşlem Tamamlandı", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Reloads so that the grid and the count text show the now empty history.
                    await LoadLogsAsync();
                }
                else
                {
                    MessageBox.Show("Geçmiş temizlenirken hata oluştu!", 
                                  "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
