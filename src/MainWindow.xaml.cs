/*
 * Shows today's bids in a grid, newest first, read from the SQLite PeyDbContext, and opens the
 * program's other windows. On load it fills the grid, waits for the licence check, shows the
 * non-modal status popup and writes the status text; the licence window's button refreshes that
 * text when the window closes. Double-clicking a bid opens an edit dialog whose result either
 * deletes the row or saves the edited text and price, then reloads the grid and can print the bid
 * with the printer, font and margins stored in Settings. A network monitor bound to the status
 * panel lives as long as the window and is disposed on close.
 */
using System;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VelnoVo.Properties;

namespace VelnoVo
{
    public partial class MainWindow : Window
    {
        private readonly NetworkMonitor _networkMonitor;

        public MainWindow()
        {
            InitializeComponent();
            dgPeyler.FontSize = Settings.Default.DataGridFontSize;

            // Ping değerleri alt satırda, BoolToColorConverter ile renklenir
            _networkMonitor = new NetworkMonitor();
            // The panel's bindings read the monitor's properties through this DataContext; the
            // same monitor is disposed in Window_Closed.
            pnlNetwork.DataContext = _networkMonitor;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid is filled before the licence check is awaited, so bids show even while the
            // check is still running.
            LoadPeyler();

            // Lisans sunucudan çekilir; popup sonucu gösterir, lisans yoksa 90 saniye sonra programı kapatır
            await LicenseWindow.IsLicenseValidAsync();
            // Show, unlike ShowDialog, returns at once, so the status text below is loaded while
            // the popup stays open.
            new LicenseStatusPopup { Owner = this }.Show();
            await LoadLicenseStatusText();
        }

        private async Task LoadLicenseStatusText()
        {
            txtLisansDurumu.Text = await LicenseWindow.GetLicenseStatusTextAsync();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _networkMonitor.Dispose();
        }

        // Bugünkü peyler, en yeni üstte
        private void LoadPeyler()
        {
            try
            {
                // Each load uses its own short-lived context; ToList runs the query before the
                // context is disposed, so the grid holds plain objects.
                using var db = new PeyDbContext();
                // Today's date is read once, so every row is compared against the same midnight.
                DateTime today = DateTime.Today;
                dgPeyler.ItemsSource = db.Peyler
                    .Where(p => p.Tarih.Date == today)
                    .OrderByDescending(p => p.Tarih)
                    .ToList();
            }
            catch (Exception ex)
            {
                ErrorLogger.LogAndShow(ex, "Peyler Loading");
            }
        }

        #region Pencereler
        private void BtnIstatistikler_Click(object sender, RoutedEventArgs e)
        {
            new DashboardWindow { Owner = this }.ShowDialog();
        }

        private void BtnGecmisPeyler_Click(object sender, RoutedEventArgs e)
        {
            new GecmisWindow { Owner = this }.ShowDialog();
        }

        private void BtnKayitliKullanicilar_Click(object sender, RoutedEventArgs e)
        {
            new RegisteredUsersWindow { Owner = this }.ShowDialog();
        }

        private async void BtnLisans_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the window closes, so the status text is read only after any
            // change made there.
            new LicenseWindow { Owner = this }.ShowDialog();
            // Pencerede lisans çekilmiş olabilir
            await LoadLicenseStatusText();
        }

        private void BtnLisansGecmisi_Click(object sender, RoutedEventArgs e)
        {
            new LicenseHistoryWindow { Owner = this }.ShowDialog();
        }
        #endregion

        // Pey düzenleme: kaydet, sil veya yazdır
        private void DgPeyler_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A null selection fails the pattern and the handler returns without opening the
            // dialog.
            if (dgPeyler.SelectedItem is not PeyModel pey)
                return;

            var dialog = new PeyDuzenleWindow(pey, this) { Owner = this };
            // Cancel or close (false or null) leaves the bid untouched.
            if (dialog.ShowDialog() != true)
                return;

            long fiyat = 0;
            // Only edits need a price; on delete fiyat stays 0 and is not used. For example "1500"
            // parses to 1500, while "1.500" or "15,5" is rejected.
            if (!dialog.Silinecek && !long.TryParse(dialog.DuzenlenmisFiyat, out fiyat))
            {
                MessageBox.Show("Fiyat tam sayı olmalıdır.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                using (var db = new PeyDbContext())
                {
                    // The bid came from a context that is already disposed; Attach makes this
                    // context track it as unchanged, so Remove marks it deleted and the edits
                    // below are saved as an update.
                    db.Peyler.Attach(pey);
                    if (dialog.Silinecek)
                    {
                        db.Peyler.Remove(pey);
                    }
                    else
                    {
                        // İşaret, kutu seçiliyse tam bir kez bulunur
                        string peyText = dialog.DuzenlenmisPeyNo.Replace("(DÜZENLENDİ)", "").Trim();
                        // Example: "5 (DÜZENLENDİ)" with the box ticked is stripped to "5" and
                        // marked again, giving "5 (DÜZENLENDİ)"; with the box clear the result is
                        // "5".
                        pey.PeyText = dialog.DuzenlemeEklenecek ? $"{peyText} (DÜZENLENDİ)" : peyText;
                        pey.Fiyat = fiyat;
                    }
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogAndShow(ex, "Pey Editing");
                // On failure the grid is not reloaded and nothing is printed.
                return;
            }

            // Reading back from the database removes a deleted bid from the grid and shows the
            // saved text and price.
            LoadPeyler();

            // Silmede Yazdirilacak hiç set edilmez
            if (dialog.Yazdirilacak)
            {
                PerformPrintOperation(pey);
            }
        }

        // Tek bir peyi ayarlardaki yazıcı, yazı tipi ve kenar boşluklarıyla yazdırır.
        // UserHistoryWindow bu metodu adıyla (reflection) çağırır: adı ve parametresi değişmemeli.
        private void PerformPrintOperation(PeyModel pey)
        {
            // Any failure in looking up the printer, building the document or printing lands in
            // the catch below, which logs and shows it.
            try
            {
                var settings = Settings.Default;
                var printDialog = new PrintDialog();
                // Boşsa varsayılan yazıcı kullanılır
                if (!string.IsNullOrEmpty(settings.SelectedPrinter))
                {
                    printDialog.PrintQueue = new LocalPrintServer().GetPrintQueue(settings.SelectedPrinter);
                }

                // Page width and column width both match the printable width, so the text runs in
                // one column across the page.
                var document = new FlowDocument
                {
                    FontFamily = new FontFamily(settings.PrintFontFamily),
                    FontSize = settings.PrintFontSize,
                    FontWeight = settings.PrintFontBold ? FontWeights.Bold : FontWeights.Normal,
                    FontStyle = settings.PrintFontItalic ? FontStyles.Italic : FontStyles.Normal,
                    PagePadding = new Thickness(settings.PrintMarginLeft, settings.PrintMarginTop,
                                                settings.PrintMarginRight, settings.PrintMarginBottom),
                    PageWidth = printDialog.PrintableAreaWidth,
                    ColumnWidth = printDialog.PrintableAreaWidth
                };

                // Example: a Fiyat of 1500 prints as "1,500 TL" or "1.500 TL", depending on the
                // current culture (N0 adds group separators and no decimals).
                var lines = new[] { pey.PeyText, pey.Kod, $"{pey.Fiyat:N0} TL", pey.Tarih.ToString("dd.MM.yyyy HH:mm:ss") };
                // Sipariş numarası sadece ayar açıksa basılır
                if (settings.PrintSiparisNumarasi)
                {
                    // With the option on, the id, for example "12-5", becomes the first printed
                    // line.
                    lines = lines.Prepend(pey.FormattedId).ToArray();
                }

                foreach (string line in lines)
                {
                    // A zero margin drops the default space between paragraphs, so each value
                    // prints on its own tight line.
                    var paragraph = new Paragraph(new Run(line)) { Margin = new Thickness(0) };
                    if (settings.PrintFontUnderline)
                    {
                        paragraph.TextDecorations = TextDecorations.Underline;
                    }
                    document.Blocks.Add(paragraph);
                }

                // The bid's FormattedId also names the print job.
                printDialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, $"Pey {pey.FormattedId}");
            }
            catch (Exception ex)
            {
                ErrorLogger.LogAndShow(ex, "Pey Printing");
            }
        }
    }
}
