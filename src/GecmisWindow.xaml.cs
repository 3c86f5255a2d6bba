/*
 * Loads PeyModel records from PeyDbContext, filtered by YayinNo and a date range, shows them in a
 * grid with a summed Fiyat total, and writes them to .xlsx files with EPPlus. There are two export
 * layouts: a fixed six-column layout, and one built from the columns chosen in
 * ExcelColumnSelectionDialog. The filter button runs ValidateFilters and then LoadPeyler, which
 * clears and refills the shared _gecmisPeyler collection. Both export handlers read only that
 * collection, so they export whatever the last load left in it. The constructor also starts a
 * background pass that writes "-" into empty Kod values in the database. The window owns its
 * context and disposes it from OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Microsoft.Win32;
using System.Drawing;
namespace VelnoVo
{
    public partial class GecmisWindow : Window, IDisposable
    {
        /// <summary>
        /// Created in the constructor, queried by LoadPeyler and disposed in Dispose(bool). Nothing
        /// in this window calls SaveChanges on it, so the "-" that LoadPeyler writes into Kod stays
        /// in memory.
        /// </summary>
        private readonly PeyDbContext _dbContext;
        /// <summary>
        /// This instance is only cleared and refilled, never replaced, so the view the constructor
        /// builds over it stays bound to the grid.
        /// </summary>
        private ObservableCollection<PeyModel> _gecmisPeyler;
        private CollectionViewSource _viewSource;
        /// <summary>
        /// Compared against the TotalDays between the two picked dates. From 1 Jan to 1 Feb the
        /// difference is exactly 31, which passes. Because the end day is inclusive in LoadPeyler,
        /// that query covers 32 calendar days.
        /// </summary>
        private const int MAX_DATE_RANGE_DAYS = 31; // Maksimum tarih aralığı 31 gün
        /// <summary>
        /// Lets Dispose run its cleanup once, whether it is reached from OnClosed or from an
        /// outside caller.
        /// </summary>
        private bool _disposed = false;
        public GecmisWindow()
        {
            // Must run first, because the named controls used below are null until the XAML has
            // loaded.
            InitializeComponent();
            _dbContext = new PeyDbContext();
            _gecmisPeyler = new ObservableCollection<PeyModel>();
            
            // CollectionViewSource ile daha hızlı veri bağlama
            _viewSource = new CollectionViewSource { Source = _gecmisPeyler };
            // The grid binds to the view rather than to the collection, and adds and clears on
            // _gecmisPeyler reach it through collection change notifications.
            dgGecmisPeyler.ItemsSource = _viewSource.View;
            
            // Both pickers start on today, so the date check in ValidateFilters passes without
            // input, and a first filter shows only today's records.
            dpBaslangic.SelectedDate = DateTime.Today;
            dpBitis.SelectedDate = DateTime.Today;
            
            // Tarih aralığını sınırlama
            dpBaslangic.DisplayDateStart = DateTime.Today.AddYears(-1);
            // Restricts the calendar dropdowns to the past year up to today.
            dpBaslangic.DisplayDateEnd = DateTime.Today;
            dpBitis.DisplayDateStart = DateTime.Today.AddYears(-1);
            dpBitis.DisplayDateEnd = DateTime.Today;
            
            // Boş verisi olan mevcut kayıtları güncelle
            Task.Run(async () => await FixEmptyKodFields());
            
            // Başlangıçta tüm bilgileri temizle 
            UpdateEmptyMessageVisibility(true);
        }
        
        /// <summary>
        /// Single switch for empty and filled states. It is called with true at startup, after
        /// failed validation and after an exception, and with Count == 0 after a load.
        /// </summary>
        private void UpdateEmptyMessageVisibility(bool isEmpty)
        {
            txtEmptyMessage.Visibility = isEmpty ? Visibility.Visible : Visibility.Collapsed;
            dgGecmisPeyler.Visibility = isEmpty ? Visibility.Collapsed : Visibility.Visible;
            // Only btnExcel is toggled here.
            btnExcel.IsEnabled = !isEmpty;
            
            // Boş mesaj gösterilirken ciroyu da sıfırla
            if (isEmpty)
            {
                // In the filled case the total is left alone, because LoadPeyler writes it before
                // calling this.
                txtToplamCiro.Text = "0 TL";
            }
        }
        
        /// <summary>
        /// Shows a warning and returns false unless the YayinNo box holds an integer or both dates
        /// are set, and a set date range must run forwards and span at most MAX_DATE_RANGE_DAYS.
        /// </summary>
        private bool ValidateFilters()
        {
            // En az bir filtre dolu olmalı
            // Only a number counts, since LoadPeyler applies no broadcast filter for other text.
            bool isYayinNoFilled = int.TryParse(txtYayinNo.Text, out _);
            // One date alone does not satisfy this check, although LoadPeyler still applies a
            // single set date.
            bool isDateRangeFilled = dpBaslangic.SelectedDate.HasValue && dpBitis.SelectedDate.HasValue;
            
            if (!isYayinNoFilled && !isDateRangeFilled)
            {
                MessageBox.Show(
                    "Lütfen en az bir filtreleme kriteri belirleyin:\n" +
                    "- Yayın Numarası\n" +
                    "- Tarih Aralığı",
                    "Uyarı",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            
            // Tarih aralığı kontrolü - sadece tarih aralığı doluysa
            if (isDateRangeFilled)
            {
                DateTime baslangicTarihi = dpBaslangic.SelectedDate.Value;
                DateTime bitisTarihi = dpBitis.SelectedDate.Value;
                
                // Tarih aralığı kontrolü
                if (bitisTarihi < baslangicTarihi)
                {
                    MessageBox.Show(
                        "Bitiş tarihi başlangıç tarihinden önce olamaz.",
                        "Uyarı",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
                
                // Example: 1 Feb minus 1 Jan gives 31.0 and passes, while 2 Feb gives 32.0 and is
                // rejected.
                TimeSpan dateDifference = bitisTarihi - baslangicTarihi;
                double daysDifference = dateDifference.TotalDays;
                
                if (daysDifference > MAX_DATE_RANGE_DAYS)
                {
                    MessageBox.Show(
                        $"Tarih aralığı maksimum {MAX_DATE_RANGE_DAYS} gün olabilir.",
                        "Uyarı",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// Validates the filters, builds one composed LINQ query, runs it once newest first, then
        /// fills the collection, the total and the visibility state. On any exception it shows the
        /// message and switches to the empty state.
        /// </summary>
        private void LoadPeyler()
        {
            try
            {
                // Filtreleri kontrol et
                if (!ValidateFilters())
                {
                    // The grid is hidden and the total set to 0 TL, but _gecmisPeyler keeps its
                    // previous items.
                    UpdateEmptyMessageVisibility(true);
                    return;
                }
                
                // Cleared before the query runs, so an exception during the query leaves the list
                // empty.
                _gecmisPeyler.Clear();
                
                // Nothing is sent to the database until ToList. Each filter below only adds a
                // Where clause.
                var query = _dbContext.Peyler.AsQueryable();
                
                // Yayın numarası filtresi
                if (!string.IsNullOrWhiteSpace(txtYayinNo.Text) && int.TryParse(txtYayinNo.Text, out int yayinNo))
                {
                    query = query.Where(p => p.YayinNo == yayinNo);
                }
                
                // Başlangıç tarihi filtresi
                if (dpBaslangic.SelectedDate.HasValue)
                {
                    // Dropping the time part makes the start inclusive from midnight of the picked
                    // day.
                    DateTime baslangic = dpBaslangic.SelectedDate.Value.Date;
                    query = query.Where(p => p.Tarih >= baslangic);
                }
                
                // Bitiş tarihi filtresi
                if (dpBitis.SelectedDate.HasValue)
                {
                    // Bitiş tarihinin ertesi gününün başından öncesi
                    DateTime bitis = dpBitis.SelectedDate.Value.Date.AddDays(1);
                    // An exclusive bound at the next day's midnight includes every time on the end
                    // day. For an end of 5 Mar the condition is Tarih < 6 Mar 00:00, so 5 Mar
                    // 23:59:59 is included.
                    query = query.Where(p => p.Tarih < bitis);
                }
                
                // Sorguyu çalıştır
                var peyler = query.OrderByDescending(p => p.Tarih).ToList();
                
                // Verileri koleksiyona ekle
                foreach (var pey in peyler)
                {
                    // Boş verisi kontrolü ekle - Excel alanları için
                    if (string.IsNullOrWhiteSpace(pey.Kod))
                    {
                        // Whitespace-only and empty values both become "-". The change is made on
                        // the tracked entity in memory, so the grid and both exports see it.
                        pey.Kod = "-"; // Boş veri yerine tire işareti kullan
                    }
                    
                    _gecmisPeyler.Add(pey);
                }
                
                // Toplam ciro hesaplama
                long toplamCiro = peyler.Sum(p => p.Fiyat);
                // N0 groups thousands with the current culture and shows no decimals, so 1234567
                // appears as "1,234,567" or "1.234.567" depending on culture.
                txtToplamCiro.Text = $"{toplamCiro:N0} TL";
                
                // Boş mesaj göster/gizle 
                UpdateEmptyMessageVisibility(_gecmisPeyler.Count == 0);
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and the empty state follows.
                MessageBox.Show($"Veriler yüklenirken bir hata oluştu: {ex.Message}", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                UpdateEmptyMessageVisibility(true);
            }
        }
        
        private void btnFiltrele_Click(object sender, RoutedEventArgs e)
        {
            // Every click re-runs the full validation and query. No results are cached.
            LoadPeyler();
        }
        
        /// <summary>
        /// Writes the fixed layout: ID, YAYIN NO, PEY, KOD, FİYAT, TARİH, one row per loaded
        /// record, then a formula total row.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns early because an empty export would produce a total formula over the
                // range E2:E1.
                if (_gecmisPeyler.Count == 0)
                {
                    MessageBox.Show("Aktarılacak veri bulunamadı.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                
                // The default name carries the current time to the second, so exports made in
                // different seconds get distinct suggested names.
                SaveFileDialog saveDialog = new SaveFileDialog
                {
                    Filter = "Excel Dosyası (*.xlsx)|*.xlsx",
                    DefaultExt = ".xlsx",
                    FileName = $"Peyler_{DateTime.Now:yyyyMMdd_HHmmss}"
                };
                
                // ShowDialog returns a nullable bool, and only true goes on. A cancelled dialog
                // ends the handler without any message.
                if (saveDialog.ShowDialog() == true)
                {
                    // The workbook is built in memory and written to disk only by SaveAs at the
                    // end.
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        var worksheet = package.Workbook.Worksheets.Add("Peyler");
                        
                        // Başlıkları ekle
                        worksheet.Cells[1, 1].Value = "ID";
                        worksheet.Cells[1, 2].Value = "YAYIN NO";
                        worksheet.Cells[1, 3].Value = "PEY";
                        worksheet.Cells[1, 4].Value = "KOD";
                        worksheet.Cells[1, 5].Value = "FİYAT";
                        // The order of these headers must match the order of the data columns in
                        // the row loop below.
                        worksheet.Cells[1, 6].Value = "TARİH";
                        
                        // Başlık stilini ayarla
                        using (var headerRange = worksheet.Cells[1, 1, 1, 6])
                        {
                            headerRange.Style.Font.Bold = true;
                            headerRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            headerRange.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(44, 62, 80));
                            headerRange.Style.Font.Color.SetColor(Color.White);
                        }
                        
                        // Verileri ekle
                        int row = 2;
                        foreach (var pey in _gecmisPeyler)
                        {
                            // Data starts at row 2, directly under the header row.
                            worksheet.Cells[row, 1].Value = pey.Id;
                            worksheet.Cells[row, 2].Value = pey.YayinNo;
                            worksheet.Cells[row, 3].Value = pey.PeyText;
                            worksheet.Cells[row, 4].Value = pey.Kod;
                            worksheet.Cells[row, 5].Value = pey.Fiyat;
                            // Written as a DateTime rather than text, so Excel stores a real date
                            // value that the format below displays.
                            worksheet.Cells[row, 6].Value = pey.Tarih;
                            
                            // Fiyat ve Tarih formatlamalarını ayarla
                            worksheet.Cells[row, 5].Style.Numberformat.Format = "#,##0";
                            // In Excel format codes, mm right after hh means minutes, and
                            // elsewhere it means month, so this shows day.month.year
                            // hour:minute:second.
                            worksheet.Cells[row, 6].Style.Numberformat.Format = "dd.mm.yyyy hh:mm:ss";
                            
                            row++;
                        }
                        
                        // Son satıra toplam ekle
                        worksheet.Cells[row, 4].Value = "TOPLAM";
                        // After the loop, row points one past the last data row. With 3 records in
                        // rows 2–4, row is 5 and E5 gets SUM(E2:E4).
                        worksheet.Cells[row, 5].Formula = $"SUM(E2:E{row - 1})";
                        worksheet.Cells[row, 5].Style.Numberformat.Format = "#,##0";
                        
                        // Toplam satırını kalın yap
                        using (var totalRange = worksheet.Cells[row, 4, row, 5])
                        {
                            // Only the label and the sum cell are bold.
                            totalRange.Style.Font.Bold = true;
                        }
                        
                        // Sütun genişliklerini otomatik ayarla
                        worksheet.Cells.AutoFitColumns();
                        
                        // Excel dosyasını kaydet
                        FileInfo file = new FileInfo(saveDialog.FileName);
                        package.SaveAs(file);
                    }
                    
                    // Shown only after SaveAs has returned. Failures reach the catch block below
                    // instead.
                    MessageBox.Show("Excel dosyası başarıyla oluşturuldu.", "Başarılı", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Excel dosyası oluşturulurken bir hata oluştu: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
      
        /// <summary>
        /// Custom export. Each selection from ExcelColumnSelectionDialog becomes one sheet column,
        /// or two when it includes PeyText with SplitPeyText set, and its fields are joined as text
        /// with the selection's Separator.
        /// </summary>
        private void btnExcelOzel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_gecmisPeyler.Count == 0)
                {
                    MessageBox.Show("Aktarılacak veri bulunamadı.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                
                // Sütun seçim dialogunu aç
                var dialog = new ExcelColumnSelectionDialog
                {
                    Owner = this
                };
                
                // Closing or cancelling the column dialog ends the export silently.
                if (dialog.ShowDialog() != true)
                {
                    return;
                }
                
                // Each entry carries ColumnHeader, IncludedFields, SplitPeyText, Separator and
                // AddCurrencySymbol, and all of them are read below.
                var selectedColumns = dialog.SelectedColumns;
                
                SaveFileDialog saveDialog = new SaveFileDialog
                {
                    Filter = "Excel Dosyası (*.xlsx)|*.xlsx",
                    DefaultExt = ".xlsx",
                    FileName = $"Peyler_Ozel_{DateTime.Now:yyyyMMdd_HHmmss}"
                };
                
                if (saveDialog.ShowDialog() == true)
                {
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        var worksheet = package.Workbook.Worksheets.Add("Peyler");
                        
                        // Başlık satırını oluştur
                        int columnIndex = 1;
                        // Header pass: it fixes the sheet layout that the data pass must repeat.
                        // For the selections [Id], [PeyText, split] and [Fiyat], the headers land
                        // in columns 1, 2–3 and 4.
                        foreach (var col in selectedColumns)
                        {
                            // PeyText ayırma aktifse 2 sütun ekle
                            bool shouldSplit = col.IncludedFields.Contains("PeyText") && col.SplitPeyText;
                            
                            if (shouldSplit)
                            {
                                worksheet.Cells[1, columnIndex].Value = col.ColumnHeader + " - KULLANICI ADI";
                                columnIndex++;
                                worksheet.Cells[1, columnIndex].Value = col.ColumnHeader + " - MESAJ";
                                columnIndex++;
                            }
                            else
                            {
                                worksheet.Cells[1, columnIndex].Value = col.ColumnHeader;
                                columnIndex++;
                            }
                        }
                        
                        // Başlık stilini ayarla
                        using (var headerRange = worksheet.Cells[1, 1, 1, columnIndex - 1])
                        {
                            headerRange.Style.Font.Bold = true;
                            headerRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            headerRange.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(155, 89, 182));
                            headerRange.Style.Font.Color.SetColor(Color.White);
                        }
                        
                        // Verileri ekle
                        int row = 2;
                        // For each record, columnIndex must advance exactly as it did in the
                        // header pass, otherwise the values shift under the wrong headers.
                        foreach (var pey in _gecmisPeyler)
                        {
                            // Reset per record so that every row starts at column 1.
                            columnIndex = 1;
                            foreach (var col in selectedColumns)
                            {
                                // Per-selection state, rebuilt for every record and every
                                // selection.
                                List<string> cellValues = new List<string>();
                                string? kullaniciAdiDegeri = null;
                                string? mesajDegeri = null;
                                bool shouldSplit = false;
                                
                                // Bu satır için tüm alanları topla
                                foreach (string field in col.IncludedFields)
                                {
                                    object? value = null;
                                    
                                    // Field names not listed here leave value null and add nothing
                                    // to the cell.
                                    switch (field)
                                    {
                                        case "Id":
                                            value = pey.Id;
                                            break;
                                        case "YayinNo":
                                            value = pey.YayinNo;
                                            break;
                                        case "PeyNo":
                                            value = pey.PeyNo;
                                            break;
                                        case "FormattedId":
                                            value = pey.FormattedId;
                                            break;
                                        case "PeyText":
                                            // Ayırma seçeneği aktifse kullanıcı adı ve mesajı ayır
                                            if (col.SplitPeyText && !string.IsNullOrEmpty(pey.PeyText))
                                            {
                                                // Splitting with a count of 2 cuts only at the first
                                                // colon, so later colons stay in the message. For
                                                // example, "ali: 100: tamam" becomes "ali" and "100:
                                                // tamam". Text without a colon falls through and is
                                                // written whole, and its message column stays empty.
                                                string[] parts = pey.PeyText.Split(new[] { ':' }, 2);
                                                // Text without a colon gives one part and falls
                                                // through to the whole-text case below.
                                                if (parts.Length == 2)
                                                {
                                                    kullaniciAdiDegeri = parts[0].Trim();
                                                    mesajDegeri = parts[1].Trim();
                                                    shouldSplit = true;
                                                    // Inside a switch within a foreach, continue moves
                                                    // to the next field. Once shouldSplit is set, any
                                                    // other fields collected for this selection are not
                                                    // written, because only the two split values go to
                                                    // the sheet.
                                                    continue;
                                                }
                                            }
                                            value = pey.PeyText;
                                            break;
                                        case "Kod":
                                            value = pey.Kod;
                                            break;
                                        case "Fiyat":
                                            // Fiyat is exported as formatted text, not as a
                                            // number. For example, 1500 becomes "1,500"
                                            // (culture-dependent), or "1,500 ₺" with
                                            // AddCurrencySymbol.
                                            string fiyatStr = pey.Fiyat.ToString("#,##0");
                                            if (col.AddCurrencySymbol)
                                            {
                                                fiyatStr += " ₺";
                                            }
                                            value = fiyatStr;
                                            break;
                                        case "Tarih":
                                            // Also text. MM is month and HH is the 24-hour clock
                                            // in .NET format strings.
                                            value = pey.Tarih.ToString("dd.MM.yyyy HH:mm:ss");
                                            break;
                                        case "KullaniciAdi":
                                            // A null KullaniciAdi appears as "-" instead of being
                                            // dropped.
                                            value = pey.KullaniciAdi ?? "-";
                                            break;
                                        case "IsIlkKez":
                                            value = pey.IsIlkKez ? "İlk Kez" : "Tekrar";
                                            break;
                                    }
                                    
                                    // Null values, such as a null PeyText or Kod, are skipped, so
                                    // they produce no empty entry between separators.
                                    if (value != null)
                                    {
                                        cellValues.Add(value.ToString() ?? "");
                                    }
                                }
                                
                                // Ayırma varsa 2 sütuna yaz
                                if (shouldSplit)
                                {
                                    // Both halves go into adjacent cells, which matches the two
                                    // headers the header pass wrote for this selection.
                                    worksheet.Cells[row, columnIndex].Value = kullaniciAdiDegeri ?? "";
                                    columnIndex++;
                                    worksheet.Cells[row, columnIndex].Value = mesajDegeri ?? "";
                                    columnIndex++;
                                }
                                else
                                {
                                    // Normal: birleştir ve 1 sütuna yaz
                                    string cellValue = string.Join(col.Separator, cellValues);
                                    // For example, the fields Id and Kod with Separator " / " give
                                    // "12 / -".
                                    worksheet.Cells[row, columnIndex].Value = cellValue;
                                    columnIndex++;
                                    // Başlıkta bu sütun ikiye ayrıldıysa mesaj sütununu boş geç
                                    if (col.IncludedFields.Contains("PeyText") && col.SplitPeyText) columnIndex++;
                                }
                            }
                            // Next record, next sheet row. No total row is added in this layout.
                            row++;
                        }
                        
                        // Sütun genişliklerini otomatik ayarla
                        worksheet.Cells.AutoFitColumns();
                        
                        // Excel dosyasını kaydet
                        FileInfo file = new FileInfo(saveDialog.FileName);
                        package.SaveAs(file);
                    }
                    
                    // Counts selections, not sheet columns, so a split PeyText selection counts
                    // once.
                    MessageBox.Show($"Excel dosyası başarıyla oluşturuldu.\n({selectedColumns.Count} özel sütun)", "Başarılı", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Excel dosyası oluşturulurken bir hata oluştu: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Converts a 1-based column number to Excel letters in bijective base 26. For 28: (27 %
        /// 26) = 1 gives 'B', then (28 - 1) / 26 = 1; then 0 gives 'A', then 0, so the result is
        /// "AB". For 26 the result is "Z", and zero or a negative number gives "".
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            string columnName = "";
            while (columnNumber > 0)
            {
                int modulo = (columnNumber - 1) % 26;
                columnName = Convert.ToChar('A' + modulo) + columnName;
                columnNumber = (columnNumber - modulo) / 26;
            }
            return columnName;
        }
        
        private void btnKapat_Click(object sender, RoutedEventArgs e)
        {
            // Closing triggers OnClosed, which disposes the context.
            Close();
        }

        // Boş kod alanlarını düzelt
        private async Task FixEmptyKodFields()
        {
            // Started from the constructor through Task.Run without being awaited, so it runs
            // alongside the window and reports errors only to Debug output. It matches null or
            // empty Kod values but not whitespace-only ones, which LoadPeyler still replaces in
            // memory.
            try
            {
                // Arka planda çalıştığı için pencerenin bağlamını değil kendi bağlamını kullanır
                using var db = new PeyDbContext();
                // Boş olan Kod alanlarını bul
                var emptyKodFields = await db.Peyler
                    .Where(p => string.IsNullOrEmpty(p.Kod))
                    .ToListAsync();
                
                // Skips SaveChangesAsync entirely when nothing matched.
                if (emptyKodFields.Any())
                {
                    foreach (var pey in emptyKodFields)
                    {
                        pey.Kod = "-"; // Boş alan yerine tire koy
                    }
                    
                    // One call writes every changed row, using the context that tracked them.
                    await db.SaveChangesAsync();
                    System.Diagnostics.Debug.WriteLine($"{emptyKodFields.Count} kayıtta boş kod alanı düzeltildi.");
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Kod alanları düzeltilirken hata: {ex.Message}");
            }
        }
        
        // IDisposable pattern implementasyonu
        public void Dispose()
        {
            // Routes to the shared cleanup with disposing = true.
            Dispose(true);
            // Tells the garbage collector that no finalizer work remains for this object.
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // A second call, for example from an outside caller after OnClosed, does nothing.
            if (!_disposed)
            {
                // Managed objects such as the context are released only on this path.
                if (disposing)
                {
                    // Yönetilen kaynaklar
                    _dbContext?.Dispose();
                }
                
                // Set even when disposing is false, so cleanup is never attempted twice.
                _disposed = true;
            }
        }
        
        // Pencere kapatıldığında Dispose çağrılsın
        protected override void OnClosed(EventArgs e)
        {
            // The base call raises the Closed event first, and only then is the context disposed.
            base.OnClosed(e);
            Dispose();
        }
    }
}
