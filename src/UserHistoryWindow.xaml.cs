/*
 * Shows one user's bid history in a grid that can be searched, filtered and exported. When the
 * window loads it reads every bid for the given user name from PeyDbContext, newest first, into
 * _allUserPeys, which stays the unfiltered source. ApplyFilters rebuilds the grid from that list
 * each time the search text changes or a filter or clear button is pressed. It combines the
 * lowercased search with either a publication-number filter or a date range, and the TextChanged
 * and SelectedDateChanged handlers keep those two filter groups from both being enabled. Export
 * writes the rows the grid currently shows to a CSV file. Print reloads a row by Id and passes it
 * to a non-public method on the owning MainWindow through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;

namespace VelnoVo
{
    public partial class UserHistoryWindow : Window
    {
        /// <summary>
        /// Set once in the constructor; used as the query key, in the export file name and in the
        /// export header.
        /// </summary>
        private readonly string _kullaniciAdi;
        /// <summary>
        /// Full result of the last load, newest first; filtering builds new lists from it and never
        /// replaces it, so clearing filters restores every row without another query. It starts
        /// empty, so filtering before the load finishes gives an empty grid.
        /// </summary>
        private List<PeyModel> _allUserPeys = new();
        // ✅ Arama sorgusunu hafızada tutuyoruz
        private string _currentSearchText = string.Empty;
        /// <summary>
        /// Drives the toggle in BtnMaximize_Click and picks which icon is shown.
        /// </summary>
        private bool _isMaximized = false;

        /// <summary>
        /// The database read waits for the Loaded event, so the constructor does no database work
        /// and the grid exists when rows arrive.
        /// </summary>
        public UserHistoryWindow(string kullaniciAdi)
        {
            InitializeComponent();
            _kullaniciAdi = kullaniciAdi;
            txtKullaniciAdi.Text = kullaniciAdi;
            this.Loaded += UserHistoryWindow_Loaded;
        }

        // ✅ Async/Await ile Veritabanından Yükleme
        private async void UserHistoryWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is async void, so LoadUserHistoryAsync catches its own exceptions and
            // none escape to the dispatcher.
            await LoadUserHistoryAsync();
        }

        /// <summary>
        /// Shows the full list directly rather than through ApplyFilters, so the grid starts
        /// unfiltered.
        /// </summary>
        private async Task LoadUserHistoryAsync()
        {
            try
            {
                // The context is disposed when the method returns; the loaded entities stay in
                // memory in _allUserPeys.
                using var db = new PeyDbContext();
                // Tüm pey geçmişini çekiyoruz (en yeniden eskiye)
                _allUserPeys = await db.Peyler
                    .Where(p => p.KullaniciAdi == _kullaniciAdi)
                    .OrderByDescending(p => p.Tarih)
                    .ToListAsync();

                UpdateDataGrid(_allUserPeys);
            }
            catch (Exception ex)
            {
                // On failure _allUserPeys keeps its previous value, which is the empty list on
                // first load.
                MessageBox.Show("Kullanıcı geçmişi yüklenirken hata:\n" + ex.Message,
                                "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Turns entities into all-string rows. "N0" uses the current culture with no decimals, so
        /// 1500000 becomes "1,500,000 TL" under en-US or "1.500.000 TL" under tr-TR. Dates use
        /// day.month.year with 24-hour time.
        /// </summary>
        private void UpdateDataGrid(List<PeyModel> peyList)
        {
            // Veritabanı modelini DataGrid gösterim modeline dönüştürüyoruz
            var displayList = peyList.Select(p => new UserHistoryDisplayModel
            {
                Id = p.Id,
                YayinNo = p.YayinNo.ToString(),
                PeyNo = p.PeyNo.ToString(),
                PeyText = p.PeyText,
                FiyatFormatted = p.Fiyat.ToString("N0") + " TL",
                TarihFormatted = p.Tarih.ToString("dd.MM.yyyy HH:mm:ss"),
                Kod = p.Kod
            }).ToList();

            // The grid source is a List<UserHistoryDisplayModel>; the export reads it back with an
            // `as` cast to that type.
            dgUserHistory.ItemsSource = displayList;
            // Counts the list passed in, which is the same set of rows the grid shows.
            txtToplamPey.Text = peyList.Count.ToString();
        }

        #region Filtreleme İşlemleri

        /// <summary>
        /// At least one date is required; either date on its own gives an open-ended range.
        /// </summary>
        private void BtnFilterByDate_Click(object sender, RoutedEventArgs e)
        {
            DateTime? startDate = dpStartDate.SelectedDate;
            DateTime? endDate = dpEndDate.SelectedDate;

            if (startDate == null && endDate == null)
            {
                MessageBox.Show("Lütfen en az bir tarih seçiniz.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // ApplyFilters reads the pickers itself and also keeps any current search text.
            ApplyFilters();

            // Items reflects the new ItemsSource at once, so zero here means the filter matched
            // nothing.
            if (dgUserHistory.Items.Count == 0)
                MessageBox.Show("Seçilen kriterlere uygun pey bulunamadı.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Any non-blank text passes this check. If it is not a whole number, ApplyFilters skips
        /// the publication filter and applies only the search.
        /// </summary>
        private void BtnFilterByYayin_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtYayinNo.Text))
            {
                MessageBox.Show("Lütfen yayın numarası giriniz.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ApplyFilters();

            if (dgUserHistory.Items.Count == 0)
                MessageBox.Show("Bu yayın numarasına ait pey bulunamadı.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Clearing these controls fires their change handlers, which re-enable both filter groups;
        /// the search text is left in place.
        /// </summary>
        private void BtnClearFilter_Click(object sender, RoutedEventArgs e)
        {
            dpStartDate.SelectedDate = null;
            dpEndDate.SelectedDate = null;
            txtYayinNo.Text = string.Empty;
            ApplyFilters(); // Sadece arama kalıyorsa onu uygula
        }

        // ✅ Filtrelere Anında Tepki Verme
        private void DpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Date range and publication number are mutually exclusive: any chosen date locks the
            // publication input until both pickers are cleared.
            if (dpStartDate.SelectedDate.HasValue || dpEndDate.SelectedDate.HasValue)
            {
                txtYayinNo.IsEnabled = false;
                btnFilterByYayin.IsEnabled = false;
            }
            else
            {
                txtYayinNo.IsEnabled = true;
                btnFilterByYayin.IsEnabled = true;
            }
        }

        /// <summary>
        /// Checks both pickers, like the start handler, so clearing only one date keeps the
        /// publication input locked.
        /// </summary>
        private void DpEndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpStartDate.SelectedDate.HasValue || dpEndDate.SelectedDate.HasValue)
            {
                txtYayinNo.IsEnabled = false;
                btnFilterByYayin.IsEnabled = false;
            }
            else
            {
                txtYayinNo.IsEnabled = true;
                btnFilterByYayin.IsEnabled = true;
            }
        }

        /// <summary>
        /// Whitespace-only text counts as empty, matching the check in ApplyFilters, so the date
        /// controls stay usable.
        /// </summary>
        private void TxtYayinNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtYayinNo.Text))
            {
                dpStartDate.IsEnabled = false;
                dpEndDate.IsEnabled = false;
                btnFilterByDate.IsEnabled = false;
            }
            else
            {
                dpStartDate.IsEnabled = true;
                dpEndDate.IsEnabled = true;
                btnFilterByDate.IsEnabled = true;
            }
        }
        #endregion

        #region Arama (Search) İşlemleri

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Lowercased once here; ApplyFilters lowercases the fields with the same culture
            // before comparing, so the match is case-insensitive under that culture.
            _currentSearchText = txtSearch.Text.Trim().ToLower();

            // "X" butonunu göster/gizle
            btnClearSearch.Visibility = string.IsNullOrEmpty(_currentSearchText)
                                        ? Visibility.Collapsed
                                        : Visibility.Visible;

            ApplyFilters(); // Her harf yazıldığında arama ve filtreleri uygula
        }

        private void BtnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Text = string.Empty; // TextChanged eventi tetiklenip filtre sıfırlanacak
        }

        #endregion

        #region Master Filtreleme Motoru (LINQ)

        /// <summary>
        /// Starts from the full list on every call, so filters never stack from earlier runs.
        /// Order: search, then either publication number or dates.
        /// </summary>
        private void ApplyFilters()
        {
            try
            {
                // Elimizde orijinal liste varken, sadece bu listeyi kopyalayıp filtreliyoruz.
                var filteredList = _allUserPeys.AsEnumerable();

                // 1. Arama Filtresini Uygula (Hızlı Memory Filtering)
                if (!string.IsNullOrEmpty(_currentSearchText))
                {
                    // Substring match on bid text or code; a null field never matches. Example:
                    // search "ab" matches code "XAB1".
                    filteredList = filteredList.Where(p =>
                        (p.PeyText != null && p.PeyText.ToLower().Contains(_currentSearchText)) ||
                        (p.Kod != null && p.Kod.ToLower().Contains(_currentSearchText))
                    );
                }

                // 2. Tarih veya Yayın No Filtrelerini Uygula
                if (!string.IsNullOrWhiteSpace(txtYayinNo.Text))
                {
                    // Text such as "12a" fails to parse and leaves this filter off. Because the
                    // date branch is an else, dates are ignored either way when text is present.
                    if (int.TryParse(txtYayinNo.Text.Trim(), out int yayinNo))
                    {
                        filteredList = filteredList.Where(p => p.YayinNo == yayinNo);
                    }
                }
                else
                {
                    // Start is inclusive from midnight: 05.03 keeps bids at 05.03 00:00:00 and
                    // later.
                    if (dpStartDate.SelectedDate is DateTime startDate)
                    {
                        var startDateTime = startDate.Date;
                        filteredList = filteredList.Where(p => p.Tarih >= startDateTime);
                    }

                    if (dpEndDate.SelectedDate is DateTime endDate)
                    {
                        // Bids before the start of the next day: an end date of 05.03 keeps
                        // everything before 06.03 00:00:00, the final second of 05.03 included.
                        var endDateTime = endDate.Date.AddDays(1);
                        filteredList = filteredList.Where(p => p.Tarih < endDateTime);
                    }
                }

                // 3. Sonuçları Gönder
                var resultList = filteredList.ToList();
                // Where keeps source order, so results stay newest first.
                UpdateDataGrid(resultList);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Filtreleme sırasında hata:\n" + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Pencere Olayları
        /// <summary>
        /// Switches between maximized and normal, and the icon shows the state the next click will
        /// restore.
        /// </summary>
        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (_isMaximized)
            {
                this.WindowState = WindowState.Normal;
                txtMaximizeIcon.Text = "🗖";
                _isMaximized = false;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
                txtMaximizeIcon.Text = "🗗";
                _isMaximized = true;
            }
        }

        /// <summary>
        /// Dragging is allowed only with the left button and not while maximized.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && this.WindowState != WindowState.Maximized)
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // pressed; the empty catch discards that and any other failure.
                try { this.DragMove(); } catch { }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => this.Close();
        private void BtnClose_Click(object sender, RoutedEventArgs e) => this.Close();

        /// <summary>
        /// Exports only the rows currently shown, so active filters and search narrow the file.
        /// </summary>
        private void BtnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The `as` cast gives null if ItemsSource is unset or of another type, which is
                // reported as no data.
                var displayList = dgUserHistory.ItemsSource as List<UserHistoryDisplayModel>;
                if (displayList == null || displayList.Count == 0)
                {
                    MessageBox.Show("Dışa aktarılacak veri bulunmuyor.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Choosing the .xls entry only changes the extension; the content written is
                // always CSV text.
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "CSV Dosyası (*.csv)|*.csv|Excel Dosyası (*.xls)|*.xls",
                    FileName = $"{_kullaniciAdi}_PeyGecmisi_{DateTime.Now:yyyyMMdd_HHmmss}.csv",
                    DefaultExt = "csv"
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    var csvContent = new System.Text.StringBuilder();

                    // Three summary lines and a blank line come before the column header row.
                    csvContent.AppendLine($"Kullanıcı: {_kullaniciAdi}");
                    csvContent.AppendLine($"Toplam Pey: {displayList.Count}");
                    csvContent.AppendLine($"Rapor Tarihi: {DateTime.Now:dd.MM.yyyy HH:mm:ss}");
                    csvContent.AppendLine();

                    csvContent.AppendLine("Sıra No,Yayın No,Pey No,Pey,Fiyat,Tarih,Kod");

                    // Row numbers are 1-based and follow the grid's newest-first order.
                    int siraNo = 1;
                    foreach (var pey in displayList)
                    {
                        // Bid text, price and code are wrapped in quotes with inner quotes doubled,
                        // as CSV requires, so a comma in them stays inside one cell; a missing
                        // text or code is written empty.
                        var peyText = (pey.PeyText ?? string.Empty).Replace("\"", "\"\"");
                        var kod = (pey.Kod ?? string.Empty).Replace("\"", "\"\"");
                        // Strips the " TL" suffix but keeps the culture's thousands separators,
                        // which is why the price is quoted: "1,500,000" stays one cell.
                        var fiyatValue = pey.FiyatFormatted.Replace(" TL", "");
                        // Publication number, bid number and date are written unquoted as already
                        // formatted.
                        csvContent.AppendLine($"{siraNo},{pey.YayinNo},{pey.PeyNo},\"{peyText}\",\"{fiyatValue}\",{pey.TarihFormatted},\"{kod}\"");
                        siraNo++;
                    }

                    // Encoding.UTF8 writes a byte-order mark ahead of the text.
                    System.IO.File.WriteAllText(saveFileDialog.FileName, csvContent.ToString(), System.Text.Encoding.UTF8);
                    MessageBox.Show($"{displayList.Count} pey kaydı başarıyla dışa aktarıldı!\n\nDosya: {saveFileDialog.FileName}", "Başarılı", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Excel'e aktarma sırasında hata:\n" + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Per-row print button whose Tag carries the display row. The database read here is
        /// synchronous.
        /// </summary>
        private void BtnYazdir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button btn && btn.Tag is UserHistoryDisplayModel displayModel)
                {
                    using var db = new PeyDbContext();
                    // Display rows hold only formatted strings, so the entity is fetched again by
                    // Id; it is null if the row no longer exists.
                    var peyModel = db.Peyler.FirstOrDefault(p => p.Id == displayModel.Id);

                    if (peyModel != null)
                    {
                        // Works only when this window's Owner was set to a MainWindow.
                        if (this.Owner is MainWindow mainWindow)
                        {
                            // Looks up a non-public instance method by name; if no method has that
                            // name, it returns null and the error message below is shown.
                            var method = typeof(MainWindow).GetMethod("PerformPrintOperation",
                                                                       System.Reflection.BindingFlags.NonPublic |
                                                                       System.Reflection.BindingFlags.Instance);

                            if (method != null)
                            {
                                // Exceptions thrown inside the invoked method arrive wrapped in
                                // TargetInvocationException, so the catch shows the wrapper's
                                // message.
                                method.Invoke(mainWindow, new object[] { peyModel });
                            }
                            else
                            {
                                MessageBox.Show("Yazdırma metodu bulunamadı.", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Ana pencere bulunamadı.", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Pey kaydı bulunamadı.", "Hata", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("Yazdırılacak pey seçilmedi.", "Hata", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Yazdırma sırasında hata:\n" + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }

    // Veritabanı entity'si (PeyModel) ile karışmaması için kullanıcı ekranı ayrı bir model
    public class UserHistoryDisplayModel
    {
        /// <summary>
        /// Entity key, kept so the print button can fetch the full record again.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Every column is a preformatted string, so the grid shows values exactly as
        /// UpdateDataGrid produced them.
        /// </summary>
        public string YayinNo { get; set; } = string.Empty;
        public string PeyNo { get; set; } = string.Empty;
        public string PeyText { get; set; } = string.Empty;
        public string FiyatFormatted { get; set; } = string.Empty;
        public string TarihFormatted { get; set; } = string.Empty;
        public string Kod { get; set; } = string.Empty;
    }
}
