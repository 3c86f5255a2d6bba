/*
 * Loads bid and user counts from the database into the dashboard when the window loads.
 * LoadStatistics opens one context and fills four counters for all-time and today totals. It then
 * builds a top-ten user list with each user's summed bid price, followed by a seven-day trend, and
 * binds each list to its grid. Any exception stops the remaining steps and is passed to the error
 * logger instead.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VelnoVo
{
    public partial class DashboardWindow : Window
    {
        public DashboardWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await LoadStatistics();
        }

        private async System.Threading.Tasks.Task LoadStatistics()
        {
            try
            {
                using (var context = new PeyDbContext())
                {
                    // Toplam istatistikleri getir
                    int totalPey = await context.Peyler.CountAsync();
                    int totalUsers = await context.KullaniciTakip.CountAsync();

                    // Bugünkü verileri getir
                    DateTime today = DateTime.Today;
                    // Only the date part is compared, so a bid at any time on today's date is
                    // counted.
                    int todayPey = await context.Peyler.CountAsync(p => p.Tarih.Date == today);
                    int todayNewUsers = await context.KullaniciTakip.CountAsync(k => k.IlkGorulusTarihi.Date == today);

                    // Toplamda göster TextBlock'ları güncelle
                    txtTotalBids.Text = totalPey.ToString("N0");
                    txtTotalUsers.Text = totalUsers.ToString("N0");
                    txtTodayBids.Text = todayPey.ToString("N0");
                    txtNewUsersToday.Text = todayNewUsers.ToString("N0");

                    // Shows the local time of this refresh in day.month.year format.
                    txtLastUpdate.Text = $"Son Güncelleme: {DateTime.Now:dd.MM.yyyy HH:mm:ss}";

                    // En Çok Pey - Top 10 kullanıcı
                    var topUsers = await context.KullaniciTakip
                        .OrderByDescending(k => k.ToplamPeySayisi)
                        .Take(10)
                        .ToListAsync();

                    var topUsersList = new List<object>();
                    // The indexed Select pairs each user with its position, so index 0 becomes
                    // rank 1. Each user also costs one extra price query, so up to ten more
                    // queries run here.
                    foreach (var (user, index) in topUsers.Select((u, i) => (u, i)))
                    {
                        // Kullanıcının toplam pey değerini hesapla
                        var userPeys = await context.Peyler
                            .Where(p => p.KullaniciAdi == user.KullaniciAdi)
                            .Select(p => p.Fiyat)
                            .ToListAsync();

                        // A user with no matching rows in Peyler gets a total of 0.
                        var userTotalValue = userPeys.Any() ? userPeys.Sum() : 0;

                        topUsersList.Add(new
                        {
                            Sira = index + 1,
                            KullaniciAdi = user.KullaniciAdi,
                            PeSayisi = user.ToplamPeySayisi,
                            ToplamPevalue = $"{userTotalValue:N2} TL"
                        });
                    }
                    dgTopUsers.ItemsSource = topUsersList;

                    // Son 7 Günlük Trend - Son 7 gün, her gün için pey sayısı
                    var weeklyTrend = new List<object>();
                    // i runs from 6 down to 0, so rows go oldest first: when today is day 10, the
                    // first row is day 4 and the last row is today.
                    for (int i = 6; i >= 0; i--)
                    {
                        var date = DateTime.Today.AddDays(-i);
                        // Each day costs two count queries, fourteen in all for the week.
                        var dayCount = await context.Peyler.CountAsync(p => p.Tarih.Date == date);
                        var usersCount = await context.KullaniciTakip.CountAsync(k => k.IlkGorulusTarihi.Date == date);

                        weeklyTrend.Add(new
                        {
                            Tarih = date.ToString("dd.MM.yyyy"),
                            PeSayisi = dayCount,
                            YeniKullanici = usersCount
                        });
                    }
                    dgWeeklyTrend.ItemsSource = weeklyTrend;
                }
            }
            catch (Exception ex)
            {
                // Errors from any query or control update end here, and grids filled before the
                // failure keep their data.
                ErrorLogger.LogAndShow(ex, "Dashboard Statistics Loading");
            }
        }
    }
}
