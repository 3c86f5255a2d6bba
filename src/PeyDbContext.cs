using Microsoft.EntityFrameworkCore;
using System;
using System.IO;

namespace VelnoVo
{
    public class PeyDbContext : DbContext
    {
        // Veritabanı dosyası programın yanında durur, LicenseLogger'ın log dosyası gibi
        private static readonly string DbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Peyler.db");

        // Tablo adları App.OnStartup'taki SQL ile aynı: Peyler, KullaniciTakip, EngelliKullanicilar
        public DbSet<PeyModel> Peyler => Set<PeyModel>();
        public DbSet<KullaniciTakipModel> KullaniciTakip => Set<KullaniciTakipModel>();
        public DbSet<EngelliKullaniciModel> EngelliKullanicilar => Set<EngelliKullaniciModel>();

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Data Source={DbPath}");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // App.OnStartup bu sütunu NULL olabilir ekler; eski peylerde kullanıcı adı yoktur
            modelBuilder.Entity<PeyModel>().Property(p => p.KullaniciAdi).IsRequired(false);
        }
    }
}
