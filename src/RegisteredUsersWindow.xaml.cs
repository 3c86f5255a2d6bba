/*
 * Shows the KullaniciTakip table in a paged grid of 50 rows, with a name search, a date-range or
 * broadcast-number filter, and CSV export. LoadUsersAsync reads every row once into _allUsers, and
 * each later filter change rebuilds _filteredUsers from that in-memory list through ApplyFilters.
 * ApplyFilters resets to page 1, after which UpdatePagination sets the page labels and buttons and
 * LoadCurrentPage fills the grid. The date pickers and the broadcast box disable each other.
 * Double-clicking a row opens that user's history, and export writes the whole filtered list, not
 * only the visible page.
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
    public partial class RegisteredUsersWindow : Window
    {
        /// <summary>
        /// Rows per grid page; also the divisor for the page count and the skip size in
        /// LoadCurrentPage.
        /// </summary>
        private const int PageSize = 50;
        /// <summary>
        /// One-based page index, kept between 1 and _totalPages by the navigation handlers and
        /// reset to 1 by every reload or filter.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// Never below 1, even when no user matches, so the label reads "1 / 1" rather than "1 /
        /// 0".
        /// </summary>
        private int _totalPages = 1;
        /// <summary>
        /// Full table ordered by last-seen time, newest first; filters only ever narrow a view of
        /// this list, so the order carries through to every page and to the export.
        /// </summary>
        private List<KullaniciTakipModel> _allUsers = new List<KullaniciTakipModel>();
        private List<KullaniciTakipModel> _filteredUsers = new List<KullaniciTakipModel>();
        private string _currentSearchText = string.Empty;
        private bool _isMaximized = false;

        public RegisteredUsersWindow()
        {
            InitializeComponent();
            Loaded += RegisteredUsersWindow_Loaded;
        }

        private async void RegisteredUsersWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await LoadUsersAsync();
        }

        private async Task LoadUsersAsync()
        {
            try
            {
                using (var context = new PeyDbContext())
                {
                    // The context is disposed right after this query, so later filtering works on
                    // the loaded list, except for the broadcast lookup, which opens its own
                    // context.
                    _allUsers = await context.KullaniciTakip.OrderByDescending(k => k.SonGorulusTarihi).ToListAsync();
                }

                // Both fields share one list until ApplyFilters assigns a new one; any search or
                // filter text already typed is not applied here.
                _filteredUsers = _allUsers;
                // The total shows the unfiltered count with group separators (N0 format), so it
                // does not change when filters narrow the grid.
                txtTotalUsers.Text = _allUsers.Count.ToString("N0");
                _currentPage = 1;
                UpdatePagination();
                LoadCurrentPage();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Kullanıcılar yüklenirken hata:\n" + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UpdatePagination()
        {
            // Ceiling division, for example 120 users gives 120 / 50 = 2.4, which rounds up to 3
            // pages; 0 users gives 0, which the next line raises to 1.
            _totalPages = (int)Math.Ceiling(_filteredUsers.Count / (double)PageSize);
            if (_totalPages == 0) _totalPages = 1;

            txtCurrentPage.Text = _currentPage.ToString();
            txtTotalPages.Text = _totalPages.ToString();

            // Enabling the buttons from the same bounds the click handlers check stops navigation
            // past either end.
            btnPreviousPage.IsEnabled = _currentPage > 1;
            btnNextPage.IsEnabled = _currentPage < _totalPages;
        }

        private void LoadCurrentPage()
        {
            // For page 3 this skips 100 rows and takes up to 50, so with 120 matches the grid
            // shows rows 101 to 120.
            int skip = (_currentPage - 1) * PageSize;
            // The grid is bound to display rows whose dates are preformatted strings, while
            // sorting and filtering use the DateTime values on the source model.
            var pageData = _filteredUsers.Skip(skip).Take(PageSize).Select(u => new UserDisplayModel
            {
                Id = u.Id,
                KullaniciAdi = u.KullaniciAdi,
                IlkGorulusFormatted = u.IlkGorulusTarihi.ToString("dd.MM.yyyy HH:mm"),
                SonGorulusFormatted = u.SonGorulusTarihi.ToString("dd.MM.yyyy HH:mm"),
                ToplamPeySayisi = u.ToplamPeySayisi
            }).ToList();

            dgUsers.ItemsSource = pageData;
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Trimmed and lowercased once here, so " AbC" and "abc" search alike; ApplyFilters
            // lowercases each name the same way before a substring match.
            _currentSearchText = txtSearch.Text.Trim().ToLower();
            btnClearSearch.Visibility = string.IsNullOrEmpty(_currentSearchText) ? Visibility.Collapsed : Visibility.Visible;
            ApplyFilters();
        }

        private void ApplyFilters()
        {
            // Filters compose lazily on top of the search; nothing runs until ToList at the end.
            var filtered = _allUsers.AsEnumerable();

            // Arama filtresi (tarih filtresinden bağımsız)
            if (!string.IsNullOrEmpty(_currentSearchText))
            {
                filtered = filtered.Where(u => u.KullaniciAdi.ToLower().Contains(_currentSearchText));
            }

            // Eğer yayın numarası varsa, mantık farklı (Pey tablosundan yayın bazlı kullanıcılar)
            if (!string.IsNullOrWhiteSpace(txtYayinNo.Text))
            {
                if (int.TryParse(txtYayinNo.Text.Trim(), out int yayinNo))
                {
                    using (var context = new PeyDbContext())
                    {
                        // The Peyler query runs each time ApplyFilters runs with this box filled,
                        // including on every keystroke in the search box.
                        var usersInBroadcast = context.Peyler
                            .Where(p => p.YayinNo == yayinNo && !string.IsNullOrEmpty(p.KullaniciAdi))
                            .Select(p => p.KullaniciAdi)
                            .Distinct()
                            .ToList();

                        // Matching is by exact, case-sensitive name equality against the distinct
                        // bidder names of that broadcast.
                        filtered = filtered.Where(u => usersInBroadcast.Contains(u.KullaniciAdi));
                    }
                }
            }
            else
            {
                // Tarih filtresi (sadece yayın numarası yoksa uygulanır)
                DateTime? startDate = dpStartDate.SelectedDate;
                DateTime? endDate = dpEndDate.SelectedDate;

                if (startDate.HasValue)
                {
                    // Başlangıç tarihi: Seçilen gün başlangıcı (00:00:00)
                    DateTime startDateTime = startDate.Value.Date;
                    // The start bound is inclusive from midnight of the chosen day, so the time
                    // part of the picker value is ignored.
                    filtered = filtered.Where(u => u.SonGorulusTarihi >= startDateTime);
                }

                if (endDate.HasValue)
                {
                    // Bitiş tarihi: SEÇİLEN GÜNÜN SONU (ertesi gün 00:00:00 öncesi)
                    DateTime endDateTime = endDate.Value.Date.AddDays(1);
                    // The strict less-than against the next day's midnight keeps every time on the
                    // chosen end day; choosing the same day for both bounds gives that whole
                    // single day.
                    filtered = filtered.Where(u => u.SonGorulusTarihi < endDateTime);
                }
            }

            // Materialising here fixes the result, so paging and export read a stable list until
            // the next filter change.
            _filteredUsers = filtered.ToList();
            _currentPage = 1;
            UpdatePagination();
            LoadCurrentPage();
        }

        private void BtnFilterByDate_Click(object sender, RoutedEventArgs e)
        {
            var startDate = dpStartDate.SelectedDate;
            var endDate = dpEndDate.SelectedDate;

            if (!startDate.HasValue && !endDate.HasValue)
            {
                MessageBox.Show("Lütfen en az bir tarih seçiniz.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Runs the same filter pipeline as typing does; the date pickers themselves do not
            // trigger filtering until this button is pressed.
            ApplyFilters();

            if (_filteredUsers.Count == 0)
            {
                MessageBox.Show("Seçilen kriterlere uygun kullanıcı bulunamadı.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void BtnFilterByYayin_Click(object sender, RoutedEventArgs e)
        {
            string yayinNoText = txtYayinNo.Text.Trim();

            if (string.IsNullOrWhiteSpace(yayinNoText))
            {
                MessageBox.Show("Lütfen yayın numarası giriniz.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ApplyFilters();

            if (_filteredUsers.Count == 0)
            {
                MessageBox.Show("Bu yayında pey veren kullanıcı bulunamadı.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void BtnClearFilter_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the pickers and the box also fires their change handlers, which re-enable
            // the controls they had disabled.
            dpStartDate.SelectedDate = null;
            dpEndDate.SelectedDate = null;
            txtYayinNo.Text = string.Empty;
            ApplyFilters();
        }

        private void DpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The broadcast controls stay disabled while either date is set; both pickers'
            // handlers share this check so clearing one date alone keeps them off.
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

        private void TxtYayinNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Mirror of the date handlers: any non-blank broadcast text locks out the date
            // controls, matching the precedence ApplyFilters gives this box.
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

        private void BtnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises TxtSearch_TextChanged, which hides this button and reapplies
            // the filters.
            txtSearch.Text = string.Empty;
        }

        private void BtnPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            if (_currentPage > 1)
            {
                _currentPage--;
                UpdatePagination();
                LoadCurrentPage();
            }
        }

        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (_currentPage < _totalPages)
            {
                _currentPage++;
                UpdatePagination();
                LoadCurrentPage();
            }
        }

        private void DgUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selected = dgUsers.SelectedItem as UserDisplayModel;
            if (selected != null)
            {
                try
                {
                    // Only the user name is passed, taken from the display row rather than from
                    // the underlying model.
                    var userHistory = new UserHistoryWindow(selected.KullaniciAdi);
                    // Yazdırma ana pencere üzerinden yapılır, bu yüzden sahibi ana penceredir
                    userHistory.Owner = Owner;
                    userHistory.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Kullanıcı geçmişi açılırken hata:\n" + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (_isMaximized)
            {
                WindowState = WindowState.Normal;
                txtMaximizeIcon.Text = "🗖";
                _isMaximized = false;
            }
            else
            {
                // _isMaximized tracks this button's own toggle and picks the icon, while
                // Window_MouseDown checks WindowState directly.
                WindowState = WindowState.Maximized;
                txtMaximizeIcon.Text = "🗗";
                _isMaximized = true;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && WindowState != WindowState.Maximized)
            {
                // DragMove throws when the left button is no longer pressed, and the empty catch
                // keeps such a click from surfacing as an error.
                try { DragMove(); } catch { }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Filtrelenmiş verileri al
                var users = _filteredUsers;

                // Eğer hiç kullanıcı yoksa uyarı ver
                if (users == null || users.Count == 0)
                {
                    MessageBox.Show("Dışa aktarılacak veri bulunmuyor.", "Bilgi",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // CSV dosyası kaydet
                var saveDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "CSV Dosyası (*.csv)|*.csv|Excel Dosyası (*.xls)|*.xls",
                    FileName = $"Kullanicilar_{DateTime.Now:yyyyMMdd_HHmmss}.csv",
                    DefaultExt = "csv"
                };

                if (saveDialog.ShowDialog() == true)
                {
                    var csvContent = new System.Text.StringBuilder();

                    // Başlık satırı
                    csvContent.AppendLine("Sıra No,Kullanıcı Adı,İlk Görülme,Son Görülme,Toplam Pey Sayısı");

                    // Veri satırları
                    int siraNo = 1;
                    foreach (var user in users)
                    {
                        var ilkGorulus = user.IlkGorulusTarihi.ToString("dd.MM.yyyy HH:mm");
                        var sonGorulus = user.SonGorulusTarihi.ToString("dd.MM.yyyy HH:mm");

                        // Only the user name goes through escaping; the number and date columns
                        // contain no commas or quotes in these formats.
                        csvContent.AppendLine($"{siraNo},{EscapeCsvField(user.KullaniciAdi)},{ilkGorulus},{sonGorulus},{user.ToplamPeySayisi}");
                        siraNo++;
                    }

                    // Encoding.UTF8 makes File.WriteAllText write a byte-order mark before the
                    // text. The file is CSV text whichever filter the dialog selected.
                    System.IO.File.WriteAllText(saveDialog.FileName, csvContent.ToString(), System.Text.Encoding.UTF8);

                    MessageBox.Show(
                        $"{users.Count} kullanıcı başarıyla dışa aktarıldı!\n\nDosya: {saveDialog.FileName}",
                        "Başarılı",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Excel'e aktarma sırasında hata:\n" + ex.Message, "Hata",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Always returns a quoted field, and an empty or null value becomes an empty pair of
        /// quotes.
        /// </summary>
        private static string EscapeCsvField(string value)
        {
            if (string.IsNullOrEmpty(value)) return "\"\"";
            // A name starting with =, +, -, @, a tab or a carriage return gets a leading
            // apostrophe, so spreadsheet programs show it as text instead of evaluating it as a
            // formula.
            if ("=+-@\t\r".IndexOf(value[0]) >= 0) value = "'" + value;
            // Inner quotes are doubled per CSV quoting, for example He said "hi" becomes "He said
            // ""hi""".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }

    // Tablo satırı: KullaniciTakipModel'in tarihleri burada biçimlenmiş metin olarak durur
    public class UserDisplayModel
    {
        public int Id { get; set; }
        public string KullaniciAdi { get; set; } = string.Empty;
        /// <summary>
        /// Filled by LoadCurrentPage in dd.MM.yyyy HH:mm, the same format the CSV export uses.
        /// </summary>
        public string IlkGorulusFormatted { get; set; } = string.Empty;
        public string SonGorulusFormatted { get; set; } = string.Empty;
        public int ToplamPeySayisi { get; set; }
    }
}
