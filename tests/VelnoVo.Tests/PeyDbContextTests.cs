/*
 * Round-trips bids and user tracking rows through a freshly recreated SQLite database. Writes and
 * reads use two separate contexts, so the asserts see what came back from the database rather than
 * objects the first context still tracks. The test also counts today's bids the way the dashboard
 * does.
 */
using Microsoft.EntityFrameworkCore;
using VelnoVo;
using Xunit;

public class PeyDbContextTests
{
    [Fact]
    public async Task SavedBidsAndUsersAreReadBackAndTodaysBidsCounted()
    {
        using (var context = new PeyDbContext())
        {
            // Deleting and recreating the database gives an empty schema built from the model,
            // with no rows from earlier runs.
            context.Database.EnsureDeleted();
            context.Database.EnsureCreated();
            // The column App.OnStartup adds to the table of that name
            context.Database.ExecuteSqlRaw("ALTER TABLE Peyler ADD COLUMN IsEngelli INTEGER NOT NULL DEFAULT 0;");

            context.Peyler.Add(new PeyModel { YayinNo = 12, PeyNo = 5, PeyText = "ayşe: 150", Fiyat = 150, KullaniciAdi = "ayşe" });
            // Dated one hour before today's midnight, so this bid belongs to yesterday and is not
            // counted below.
            context.Peyler.Add(new PeyModel { YayinNo = 11, PeyNo = 1, PeyText = "dün", Tarih = DateTime.Today.AddHours(-1) });
            context.KullaniciTakip.Add(new KullaniciTakipModel
            {
                KullaniciAdi = "ayşe",
                IlkGorulusTarihi = DateTime.Now,
                SonGorulusTarihi = DateTime.Now,
                ToplamPeySayisi = 1
            });
            await context.SaveChangesAsync();
        }

        using (var context = new PeyDbContext())
        {
            var pey = await context.Peyler.SingleAsync(p => p.YayinNo == 12);
            // FormattedId joins YayinNo 12 and PeyNo 5 as "12-5". Kod was never set, yet it reads
            // back as "-".
            Assert.Equal("12-5", pey.FormattedId);
            Assert.Equal("ayşe: 150", pey.PeyText);
            Assert.Equal(150, pey.Fiyat);
            Assert.Equal("-", pey.Kod);
            // Bids from before user names were kept have none
            Assert.Null((await context.Peyler.SingleAsync(p => p.YayinNo == 11)).KullaniciAdi);

            var user = await context.KullaniciTakip.SingleAsync();
            Assert.Equal("ayşe", user.KullaniciAdi);
            Assert.Equal(1, user.ToplamPeySayisi);

            // As DashboardWindow counts today's bids
            DateTime today = DateTime.Today;
            // Only the first bid counts, since the second falls on the previous day.
            Assert.Equal(1, await context.Peyler.CountAsync(p => p.Tarih.Date == today));
        }
    }
}
