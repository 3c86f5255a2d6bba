/*
 * Lets the user build a list of Excel export columns, each combining one or more record fields
 * with a separator and two optional formatting flags. The left list holds ExcelColumnConfig
 * objects kept in step with the private _columns list. Selecting one loads its values into the
 * header box, separator combo and field checkboxes. Every edit handler then writes back to
 * whichever config is currently selected, and UpdateStatus recomputes the status text and export
 * button after each change. On export, only columns with a non-blank header and at least one field
 * are copied to SelectedColumns, and the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelnoVo
{
    /// <summary>
    /// Excel dışa aktarımı için sütun-bazlı yapılandırma dialog'u
    /// </summary>
    public partial class ExcelColumnSelectionDialog : Window
    {
        /// <summary>
        /// Per-column settings edited by the dialog; it raises no change notifications, so handlers
        /// call lstExcelColumns.Items.Refresh after edits that should show in the list.
        /// </summary>
        public class ExcelColumnConfig
        {
            public string ColumnHeader { get; set; }
            /// <summary>
            /// Property names taken from FieldInfo, in the order the user checked them;
            /// FieldCheckbox_Changed keeps this list free of duplicates.
            /// </summary>
            public List<string> IncludedFields { get; set; }
            public string Separator { get; set; }
            public bool SplitPeyText { get; set; }
            public bool AddCurrencySymbol { get; set; }
            
            /// <summary>
            /// Display text for the field count; for example, two checked fields give "2 alan
            /// seçili".
            /// </summary>
            public string FieldCountText => $"{IncludedFields.Count} alan seçili";
            
            public ExcelColumnConfig()
            {
                ColumnHeader = "";
                IncludedFields = new List<string>();
                // LoadColumnSettings selects the combo item whose Tag equals this string; if no
                // Tag matches, the combo keeps its previous selection.
                Separator = " - ";
                SplitPeyText = false;
                AddCurrencySymbol = false;
            }
        }
        
        /// <summary>
        /// Set only by BtnExport_Click to the valid columns; stays null if the dialog is cancelled
        /// or closed another way.
        /// </summary>
        public List<ExcelColumnConfig> SelectedColumns { get; private set; }
        
        private List<ExcelColumnConfig> _columns = new List<ExcelColumnConfig>();
        /// <summary>
        /// Maps each PropertyName to its checkbox, so LoadColumnSettings and ClearSelection can
        /// reach the checkboxes without walking the panel.
        /// </summary>
        private Dictionary<string, CheckBox> _fieldCheckboxes = new Dictionary<string, CheckBox>();
        private List<FieldInfo> _availableFields;
        /// <summary>
        /// Sub-option checkboxes, created only while building the PeyText and Fiyat rows, which is
        /// why the handlers null-check them.
        /// </summary>
        private CheckBox _chkSplitPeyText;
        private CheckBox _chkAddCurrency;
        
        // Field tanımları
        public class FieldInfo
        {
            public string PropertyName { get; set; }
            public string DisplayName { get; set; }
            
            public FieldInfo(string propertyName, string displayName)
            {
                PropertyName = propertyName;
                DisplayName = displayName;
            }
        }
        
        /// <summary>
        /// InitializeComponent must run first because it creates pnlFields, txtStatus and
        /// btnExport, which the next two calls fill and set.
        /// </summary>
        public ExcelColumnSelectionDialog()
        {
            InitializeComponent();
            InitializeAvailableFields();
            UpdateStatus();
        }
        
        private void InitializeAvailableFields()
        {
            // Kullanılabilir alanlar
            _availableFields = new List<FieldInfo>
            {
                new FieldInfo("Id", "ID"),
                new FieldInfo("YayinNo", "YAYIN NO"),
                new FieldInfo("PeyNo", "PEY NO"),
                new FieldInfo("FormattedId", "YAYIN-PEY"),
                new FieldInfo("PeyText", "PEY METNİ"),
                new FieldInfo("Kod", "KOD"),
                new FieldInfo("Fiyat", "FİYAT"),
                new FieldInfo("Tarih", "TARİH"),
                new FieldInfo("KullaniciAdi", "KULLANICI ADI"),
                new FieldInfo("IsIlkKez", "İLK KEZ Mİ?")
            };
            
            // Checkbox'ları oluştur
            pnlFields.Children.Clear();
            // Clearing both the panel and the map first means a rebuild leaves no stale checkboxes
            // or dictionary entries behind.
            _fieldCheckboxes.Clear();
            
            foreach (var field in _availableFields)
            {
                // Tag carries the PropertyName, which FieldCheckbox_Changed reads back to know
                // which field to add or remove.
                var checkbox = new CheckBox
                {
                    Content = field.DisplayName,
                    Tag = field.PropertyName,
                    Margin = new Thickness(5),
                    FontSize = 13
                };
                checkbox.Checked += FieldCheckbox_Changed;
                checkbox.Unchecked += FieldCheckbox_Changed;
                pnlFields.Children.Add(checkbox);
                _fieldCheckboxes[field.PropertyName] = checkbox;
                
                // "Pey Metni" için özel şık seçenek (checkbox altında alt-opsiyon gibi)
                if (field.PropertyName == "PeyText")
                {
                    // Added to the panel right after the PeyText checkbox so it appears beneath
                    // it; it starts disabled until PeyText is checked for the selected column.
                    _chkSplitPeyText = new CheckBox
                    {
                        Content = "   ↳ Kullanıcı Adı ve Pey'i Ayrı Yaz (: ile ayır)",
                        Margin = new Thickness(25, 0, 5, 5), // Biraz içeriden başlayan alt-opsiyon
                        FontSize = 12,
                        Foreground = System.Windows.Media.Brushes.DarkBlue,
                        IsEnabled = false // Pey Metni seçili değilse disabled
                    };
                    _chkSplitPeyText.Checked += ChkSplitPeyText_Changed;
                    _chkSplitPeyText.Unchecked += ChkSplitPeyText_Changed;
                    pnlFields.Children.Add(_chkSplitPeyText);
                }
                
                // "Fiyat" için "₺" ekleme seçeneği (checkbox altında alt-opsiyon gibi)
                if (field.PropertyName == "Fiyat")
                {
                    // Placed right after the Fiyat checkbox and enabled only while Fiyat is
                    // included in the selected column.
                    _chkAddCurrency = new CheckBox
                    {
                        Content = "   ↳ Para Birimi Ekle (₺)",
                        Margin = new Thickness(25, 0, 5, 5), // Biraz içeriden başlayan alt-opsiyon
                        FontSize = 12,
                        Foreground = System.Windows.Media.Brushes.DarkGreen,
                        IsEnabled = false // Fiyat seçili değilse disabled
                    };
                    _chkAddCurrency.Checked += ChkAddCurrency_Changed;
                    _chkAddCurrency.Unchecked += ChkAddCurrency_Changed;
                    pnlFields.Children.Add(_chkAddCurrency);
                }
            }
        }
        
        private void BtnAddColumn_Click(object sender, RoutedEventArgs e)
        {
            // The header is numbered from the current count, so after deleting one of two columns,
            // a new one is again named "Sütun 2".
            var newColumn = new ExcelColumnConfig
            {
                ColumnHeader = $"Sütun {_columns.Count + 1}"
            };
            
            _columns.Add(newColumn);
            lstExcelColumns.Items.Add(newColumn);
            // Selecting the new column raises SelectionChanged, which loads its empty settings and
            // enables the editors.
            lstExcelColumns.SelectedItem = newColumn;
            
            UpdateStatus();
        }
        
        private void BtnDeleteColumn_Click(object sender, RoutedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn)
            {
                _columns.Remove(selectedColumn);
                lstExcelColumns.Items.Remove(selectedColumn);
                
                if (_columns.Count > 0)
                {
                    // If the removal cleared the selection, SelectedIndex reads -1 and Math.Max
                    // clamps the target to 0, so the first remaining column is selected.
                    lstExcelColumns.SelectedIndex = Math.Max(0, lstExcelColumns.SelectedIndex - 1);
                }
                else
                {
                    // With no columns left nothing is selected, so the handlers fired by clearing
                    // the controls find no selected config and change nothing.
                    ClearSelection();
                }
                
                UpdateStatus();
            }
        }
        
        private void LstExcelColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn)
            {
                LoadColumnSettings(selectedColumn);
                EnableEditing(true);
            }
            else
            {
                ClearSelection();
                EnableEditing(false);
            }
        }
        
        /// <summary>
        /// Detaches each handler while setting its control, because the handlers write back to the
        /// selected config; otherwise loading would run the write-back, list refresh and status
        /// update once per control.
        /// </summary>
        private void LoadColumnSettings(ExcelColumnConfig column)
        {
            // Event'i geçici olarak kaldır
            txtColumnHeader.TextChanged -= TxtColumnHeader_TextChanged;
            
            // Değerleri doldur
            txtColumnHeader.Text = column.ColumnHeader;
            
            txtColumnHeader.TextChanged += TxtColumnHeader_TextChanged;
            
            // Separator combobox
            cmbSeparator.SelectionChanged -= CmbSeparator_SelectionChanged;
            // Picks the combo item whose Tag text equals the stored separator; with no match, the
            // previous selection is left as it is.
            foreach (ComboBoxItem item in cmbSeparator.Items)
            {
                if (item.Tag.ToString() == column.Separator)
                {
                    cmbSeparator.SelectedItem = item;
                    break;
                }
            }
            cmbSeparator.SelectionChanged += CmbSeparator_SelectionChanged;
            
            // Field checkboxları
            foreach (var kvp in _fieldCheckboxes)
            {
                kvp.Value.Checked -= FieldCheckbox_Changed;
                kvp.Value.Unchecked -= FieldCheckbox_Changed;
                // Checked state mirrors IncludedFields membership, field by field.
                kvp.Value.IsChecked = column.IncludedFields.Contains(kvp.Key);
                kvp.Value.Checked += FieldCheckbox_Changed;
                kvp.Value.Unchecked += FieldCheckbox_Changed;
            }
            
            // Ayırma checkboxı
            if (_chkSplitPeyText != null)
            {
                _chkSplitPeyText.Checked -= ChkSplitPeyText_Changed;
                _chkSplitPeyText.Unchecked -= ChkSplitPeyText_Changed;
                _chkSplitPeyText.IsChecked = column.SplitPeyText;
                // Enabled state comes from IncludedFields rather than from the PeyText checkbox,
                // so it does not depend on the loop order above.
                _chkSplitPeyText.IsEnabled = column.IncludedFields.Contains("PeyText");
                _chkSplitPeyText.Checked += ChkSplitPeyText_Changed;
                _chkSplitPeyText.Unchecked += ChkSplitPeyText_Changed;
            }
            
            // ₺ ekleme checkboxı
            if (_chkAddCurrency != null)
            {
                _chkAddCurrency.Checked -= ChkAddCurrency_Changed;
                _chkAddCurrency.Unchecked -= ChkAddCurrency_Changed;
                _chkAddCurrency.IsChecked = column.AddCurrencySymbol;
                _chkAddCurrency.IsEnabled = column.IncludedFields.Contains("Fiyat");
                _chkAddCurrency.Checked += ChkAddCurrency_Changed;
                _chkAddCurrency.Unchecked += ChkAddCurrency_Changed;
            }
        }
        
        /// <summary>
        /// Handlers stay attached here; they act only when a config is selected, and both callers
        /// run with no selection, so no config is changed.
        /// </summary>
        private void ClearSelection()
        {
            txtColumnHeader.Text = "";
            cmbSeparator.SelectedIndex = 1;
            
            foreach (var checkbox in _fieldCheckboxes.Values)
            {
                checkbox.IsChecked = false;
            }
            
            if (_chkSplitPeyText != null)
            {
                _chkSplitPeyText.IsChecked = false;
                _chkSplitPeyText.IsEnabled = false;
            }
            
            if (_chkAddCurrency != null)
            {
                _chkAddCurrency.IsChecked = false;
                _chkAddCurrency.IsEnabled = false;
            }
        }
        
        private void EnableEditing(bool enable)
        {
            txtColumnHeader.IsEnabled = enable;
            cmbSeparator.IsEnabled = enable;
            // Disabling the panel also disables every field checkbox and both sub-options inside
            // it.
            pnlFields.IsEnabled = enable;
        }
        
        private void TxtColumnHeader_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn)
            {
                selectedColumn.ColumnHeader = txtColumnHeader.Text;
                lstExcelColumns.Items.Refresh(); // ListBox'ı yenile ki yeni isim görünsün
                UpdateStatus();
            }
        }
        
        private void CmbSeparator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn && 
                cmbSeparator.SelectedItem is ComboBoxItem selectedItem)
            {
                // Stores the item's Tag string, not its displayed content, as the separator.
                selectedColumn.Separator = selectedItem.Tag.ToString();
                UpdateStatus();
            }
        }
        
        /// <summary>
        /// Shared by all field checkboxes; the sender's Tag identifies the field.
        /// </summary>
        private void FieldCheckbox_Changed(object sender, RoutedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn && 
                sender is CheckBox checkbox)
            {
                var fieldName = checkbox.Tag.ToString();
                
                if (checkbox.IsChecked == true)
                {
                    // The Contains check prevents duplicates; new fields go at the end, so the
                    // order follows the order in which they were checked.
                    if (!selectedColumn.IncludedFields.Contains(fieldName))
                    {
                        selectedColumn.IncludedFields.Add(fieldName);
                    }
                }
                else
                {
                    selectedColumn.IncludedFields.Remove(fieldName);
                }
                
                // UI durumunu güncelle
                if (fieldName == "PeyText" && _chkSplitPeyText != null)
                {
                    _chkSplitPeyText.IsEnabled = checkbox.IsChecked == true;
                    // Unchecking PeyText also unchecks and disables the split option and resets
                    // the flag on the config, so the flag does not stay true once PeyText is
                    // removed.
                    if (checkbox.IsChecked == false)
                    {
                        // Setting IsChecked here raises ChkSplitPeyText_Changed, which also writes
                        // false; the next line sets the flag directly as well.
                        _chkSplitPeyText.IsChecked = false;
                        selectedColumn.SplitPeyText = false;
                    }
                }
                
                if (fieldName == "Fiyat" && _chkAddCurrency != null)
                {
                    _chkAddCurrency.IsEnabled = checkbox.IsChecked == true;
                    if (checkbox.IsChecked == false)
                    {
                        _chkAddCurrency.IsChecked = false;
                        selectedColumn.AddCurrencySymbol = false;
                    }
                }
                
                // Refresh lets the list show the updated FieldCountText.
                lstExcelColumns.Items.Refresh();
                UpdateStatus();
            }
        }
        
        private void ChkSplitPeyText_Changed(object sender, RoutedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn)
            {
                // Reads the field-level checkbox rather than sender, since only one split checkbox
                // exists.
                selectedColumn.SplitPeyText = _chkSplitPeyText.IsChecked == true;
                UpdateStatus();
            }
        }
        
        private void ChkAddCurrency_Changed(object sender, RoutedEventArgs e)
        {
            if (lstExcelColumns.SelectedItem is ExcelColumnConfig selectedColumn)
            {
                selectedColumn.AddCurrencySymbol = _chkAddCurrency.IsChecked == true;
                UpdateStatus();
            }
        }
        
        /// <summary>
        /// A column is valid when it has a non-blank header and at least one field, and export
        /// stays enabled while any column is valid; for example, three columns with one lacking
        /// fields show "3 sütun tanımlı, 1 sütun eksik" with the button enabled.
        /// </summary>
        private void UpdateStatus()
        {
            if (_columns.Count == 0)
            {
                txtStatus.Text = "👈 Başlamak için sol taraftan 'Yeni Sütun' butonuna basın";
                btnExport.IsEnabled = false;
            }
            else
            {
                var validColumns = _columns.Count(c => !string.IsNullOrWhiteSpace(c.ColumnHeader) && c.IncludedFields.Count > 0);
                var invalidCount = _columns.Count - validColumns;
                
                if (invalidCount > 0)
                {
                    txtStatus.Text = $"⚠️ {_columns.Count} sütun tanımlı, {invalidCount} sütun eksik (başlık veya alan seçilmemiş)";
                    btnExport.IsEnabled = validColumns > 0;
                }
                else
                {
                    txtStatus.Text = $"✅ {_columns.Count} Excel sütunu hazır";
                    btnExport.IsEnabled = true;
                }
            }
        }
        
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            // When at least one column is valid, invalid columns are dropped without notice; the
            // warning appears only when none is valid.
            var validColumns = _columns.Where(c => 
                !string.IsNullOrWhiteSpace(c.ColumnHeader) && c.IncludedFields.Count > 0).ToList();
            
            if (validColumns.Count == 0)
            {
                MessageBox.Show("En az bir geçerli sütun tanımlamalısınız.\n\nHer sütun için:\n• Başlık girilmeli\n• En az bir alan seçilmeli", 
                    "Eksik Bilgi", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            SelectedColumns = validColumns;
            // For a window opened with ShowDialog, setting DialogResult makes ShowDialog return
            // this value.
            DialogResult = true;
            Close();
        }
        
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // SelectedColumns is left unset on cancel.
            DialogResult = false;
            Close();
        }
    }
}
