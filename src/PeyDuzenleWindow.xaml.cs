/*
 * A modal dialog that shows one PeyModel's number text, price and date for editing and reports the
 * user's choice through read-only properties instead of changing the model. Save, from the button
 * or Enter in the price box, requires both fields to be non-blank, then stores the trimmed text
 * and checkbox states and closes with DialogResult true. Delete asks for confirmation and also
 * closes with true but sets Silinecek, while cancel closes with false. A caller must check
 * Silinecek before using the edited values.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace VelnoVo
{
    public partial class PeyDuzenleWindow : Window
    {
        public string DuzenlenmisPeyNo { get; private set; }
        public string DuzenlenmisFiyat { get; private set; }
        public bool DuzenlemeEklenecek { get; private set; }
        public bool Yazdirilacak { get; private set; }
        public bool Silinecek { get; private set; } = false;
        public ICommand CancelCommand => _cancelCommand;

        private readonly ICommand _cancelCommand;
        private readonly PeyModel _peyModel;
        private readonly MainWindow _mainWindow;

        public PeyDuzenleWindow(PeyModel peyModel, MainWindow mainWindow)
        {
            InitializeComponent();
            _peyModel = peyModel;
            _mainWindow = mainWindow;
            // Cancel goes through the same handler as the cancel button, so both close the dialog
            // with false.
            _cancelCommand = new RelayCommand(param => this.BtnIptal_Click(this, new RoutedEventArgs()));
            // Bindings in the window's markup resolve against this instance, which exposes
            // CancelCommand.
            DataContext = this;
            
            txtPeyNo.Text = peyModel.PeyText;
            // The price is shown using the default formatting of the current culture.
            txtFiyat.Text = peyModel.Fiyat.ToString();
            txtTarih.Text = peyModel.Tarih.ToString("dd.MM.yyyy HH:mm:ss");
            
            // The checkbox starts ticked when the text already carries the marker, for example "12
            // (DÜZENLENDİ)".
            chkDuzenlendi.IsChecked = peyModel.PeyText.Contains("(DÜZENLENDİ)");
        }

        private void TxtFiyat_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marking the key handled stops Enter from being processed further after it
                // triggers save.
                e.Handled = true;
                BtnKaydet_Click(sender, e);
            }
        }

        private void BtnKaydet_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtPeyNo.Text) || string.IsNullOrWhiteSpace(txtFiyat.Text))
            {
                MessageBox.Show("Lütfen Pey No ve Fiyat alanlarını doldurunuz.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            DuzenlenmisPeyNo = txtPeyNo.Text.Trim();
            DuzenlenmisFiyat = txtFiyat.Text.Trim();
            // An undetermined checkbox state counts as ticked.
            DuzenlemeEklenecek = chkDuzenlendi.IsChecked ?? true;
            Yazdirilacak = chkYazdir.IsChecked ?? true;
            // Reset so that a save is never reported as a delete.
            Silinecek = false;
            
            DialogResult = true;
            Close();
        }

        private void BtnIptal_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void BtnSil_Click(object sender, RoutedEventArgs e)
        {
            var onay = MessageBox.Show("Bu pey kaydını silmek istediğinizden emin misiniz?", 
                "Pey Sil", MessageBoxButton.YesNo, MessageBoxImage.Question);
            
            if (onay == MessageBoxResult.Yes)
            {
                Silinecek = true;
                // Delete also returns true, so only Silinecek tells it apart from a save.
                DialogResult = true; 
                Close();
            }
        }
    }
}
