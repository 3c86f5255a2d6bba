/*
 * A bindable record for one pey entry that holds its identifiers, text, time, price, code and user
 * name. Each setter stores a new value and raises PropertyChanged only when the value differs, so
 * bindings such as the edit dialog's are told of real changes only. FormattedId is computed on
 * each read from YayinNo and PeyNo.
 */
using System;
using System.ComponentModel;

namespace VelnoVo
{
    public class PeyModel : INotifyPropertyChanged
    {
        private int _id;
        private int _yayinNo;
        private int _peyNo;
        private string _peyText;
        private DateTime _tarih;
        private long _fiyat;
        private string _kod;
        private string _kullaniciAdi;
        private bool _isIlkKez;

        public int Id
        {
            get => _id;
            set { if (_id != value) { _id = value; OnPropertyChanged(nameof(Id)); } }
        }

        public int YayinNo
        {
            get => _yayinNo;
            set { if (_yayinNo != value) { _yayinNo = value; OnPropertyChanged(nameof(YayinNo)); } }
        }

        public int PeyNo
        {
            get => _peyNo;
            set { if (_peyNo != value) { _peyNo = value; OnPropertyChanged(nameof(PeyNo)); } }
        }

        /// <summary>
        /// For example, YayinNo 3 and PeyNo 15 give "3-15".
        /// </summary>
        public string FormattedId => $"{YayinNo}-{PeyNo}";

        public string PeyText
        {
            get => _peyText;
            // Strings compare by value, so assigning equal text raises no notification.
            set { if (_peyText != value) { _peyText = value; OnPropertyChanged(nameof(PeyText)); } }
        }

        public DateTime Tarih
        {
            get => _tarih;
            set { if (_tarih != value) { _tarih = value; OnPropertyChanged(nameof(Tarih)); } }
        }

        public long Fiyat
        {
            get => _fiyat;
            set { if (_fiyat != value) { _fiyat = value; OnPropertyChanged(nameof(Fiyat)); } }
        }

        public string Kod
        {
            get => _kod;
            set { if (_kod != value) { _kod = value; OnPropertyChanged(nameof(Kod)); } }
        }

        public string KullaniciAdi
        {
            get => _kullaniciAdi;
            set { if (_kullaniciAdi != value) { _kullaniciAdi = value; OnPropertyChanged(nameof(KullaniciAdi)); } }
        }

        public bool IsIlkKez
        {
            get => _isIlkKez;
            set { if (_isIlkKez != value) { _isIlkKez = value; OnPropertyChanged(nameof(IsIlkKez)); } }
        }

        public PeyModel()
        {
            // Starting with empty text rather than null lets callers such as the edit dialog call
            // Contains on PeyText safely.
            _peyText = string.Empty;
            _kod = "-";
            // A new entry is stamped with the local time of its creation.
            _tarih = DateTime.Now;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing instead of throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
