/*
 * Measures round-trip times to two fixed hosts every five seconds and exposes them, each with a
 * good/bad flag, as bindable properties. The constructor starts the timer and fires one check at
 * once. Each check pings both hosts concurrently and writes the result through a setter callback.
 * A failed ping or an exception is recorded as 999 ms. Setting a ping value recomputes its flag
 * against the 100 ms threshold, and every property raises PropertyChanged only when its value
 * actually changes.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace VelnoVo
{
    public class NetworkMonitor : INotifyPropertyChanged
    {
        private readonly DispatcherTimer pingTimer;

        private double googlePing;
        private double instagramPing;
        private bool isGooglePingGood;
        private bool isInstagramPingGood;

        private const string GooglePingHost = "8.8.8.8";
        private const string InstagramPingHost = "instagram.com";
        /// <summary>
        /// The comparison is strict: 99 ms counts as good, while exactly 100 does not.
        /// </summary>
        private const int GoodPingThreshold = 100;

        public event PropertyChangedEventHandler? PropertyChanged;

        public double GooglePing
        {
            get => googlePing;
            private set
            {
                if (googlePing != value)
                {
                    googlePing = value;
                    OnPropertyChanged(nameof(GooglePing));
                    // The flag is derived here, so 45 ms sets it true, and 150 or the 999 failure
                    // value sets it false; the flag's own setter raises a second notification only
                    // if it flipped.
                    IsGooglePingGood = value < GoodPingThreshold;
                }
            }
        }

        public double InstagramPing
        {
            get => instagramPing;
            private set
            {
                if (instagramPing != value)
                {
                    instagramPing = value;
                    OnPropertyChanged(nameof(InstagramPing));
                    IsInstagramPingGood = value < GoodPingThreshold;
                }
            }
        }

        public bool IsGooglePingGood
        {
            get => isGooglePingGood;
            private set
            {
                if (isGooglePingGood != value)
                {
                    isGooglePingGood = value;
                    OnPropertyChanged(nameof(IsGooglePingGood));
                }
            }
        }

        public bool IsInstagramPingGood
        {
            get => isInstagramPingGood;
            private set
            {
                if (isInstagramPingGood != value)
                {
                    isInstagramPingGood = value;
                    OnPropertyChanged(nameof(IsInstagramPingGood));
                }
            }
        }

        public NetworkMonitor()
        {
            // 🔥 TAM 5 SANİYE DÖNGÜ
            pingTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(5) // ✅ 5 SANİYE
            };
            pingTimer.Tick += PingTimer_Tick;
            // The discarded first check below runs right away, so values appear before the first
            // five-second tick.
            pingTimer.Start();

            // İlk ping kontrolü hemen başla
            _ = CheckPingsAsync();
        }

        /// <summary>
        /// Uses async void because it is an event handler; CheckSinglePingAsync catches ping
        /// exceptions, so none should escape here.
        /// </summary>
        private async void PingTimer_Tick(object? sender, EventArgs e)
        {
            await CheckPingsAsync();
        }

        // 🔥 TÜM PING KONTROLLERİ AYNI ANDA
        private async Task CheckPingsAsync()
        {
            // Tüm pingleri paralel çalıştır
            await Task.WhenAll(
                CheckSinglePingAsync(GooglePingHost, ping => GooglePing = ping),
                CheckSinglePingAsync(InstagramPingHost, ping => InstagramPing = ping)
            );
        }

        private async Task CheckSinglePingAsync(string host, Action<double> setPing)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = await ping.SendPingAsync(host);
                    // Any status other than Success, such as a timeout, is mapped to the same 999
                    // as an exception.
                    setPing(reply.Status == IPStatus.Success ? reply.RoundtripTime : 999);
                }
            }
            catch (Exception)
            {
                setPing(999);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Stopping the timer ends further checks, but a check already in flight can still set
            // values afterwards.
            pingTimer.Stop();
        }
    }
}
