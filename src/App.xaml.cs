/*
 * Runs startup work before any window is used: it writes debug-output notes for two checks it does
 * not perform, logs a note when the virtual-machine check reports true, and then brings the
 * database schema up to date. EnsureCreated builds the schema from the context model when it is
 * absent. Each later statement then adds one column or table inside its own try, so one failure
 * does not stop the rest. Only a failure outside those inner blocks reaches the outer handler,
 * which shows the error and shuts the application down.
 */
using VelnoVo.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Windows;

namespace VelnoVo
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // DEBUG MODE: Skip integrity check
            System.Diagnostics.Debug.WriteLine(
                "⚠️ DEBUG MODE: Assembly integrity check SKIPPED"
            );

            System.Diagnostics.Debug.WriteLine(
                "⚠️ DEBUG MODE: Anti-debug check SKIPPED"
            );

            // The result only adds a debug-output line; startup continues either way.
            if (SecurityHelper.IsVirtualMachine())
            {
                System.Diagnostics.Debug.WriteLine(
                    "⚠️ STARTUP: Virtual machine detected"
                );
            }

            // Database migration with error handling
            try
            {
                using (var context = new PeyDbContext())
                {
                    // ✅ Mevcut tablolara Peyler sütunları ekle
                    context.Database.EnsureCreated();

                    try
                    {
                        // Adding a column that already exists throws, so the empty catch lets
                        // repeated starts pass over it, and the remaining columns and tables are
                        // still tried.
                        context.Database.ExecuteSqlRaw(@"
                        ALTER TABLE Peyler ADD COLUMN KullaniciAdi TEXT;
                    ");
                    }
                    catch { }

                    try
                    {
                        // NOT NULL needs a DEFAULT here so that rows already in the table receive
                        // 0.
                        context.Database.ExecuteSqlRaw(@"
                        ALTER TABLE Peyler ADD COLUMN IsEngelli INTEGER NOT NULL DEFAULT 0;
                    ");
                    }
                    catch { }

                    try
                    {
                        context.Database.ExecuteSqlRaw(@"
                        ALTER TABLE Peyler ADD COLUMN IsIlkKez INTEGER NOT NULL DEFAULT 0;
                    ");
                    }
                    catch { }

                    // ✅ YENİ TABLOLAR - KullaniciTakip ve EngelliKullanicilar
                    try
                    {
                        // IF NOT EXISTS makes this statement do nothing once the table exists.
                        context.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS KullaniciTakip (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            KullaniciAdi TEXT NOT NULL,
                            IlkGorulusTarihi TEXT NOT NULL,
                            SonGorulusTarihi TEXT NOT NULL,
                            ToplamPeySayisi INTEGER NOT NULL
                        );
                    ");
                    }
                    catch { }

                    try
                    {
                        context.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS EngelliKullanicilar (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            KullaniciAdi TEXT NOT NULL,
                            EngellenmeTarihi TEXT NOT NULL,
                            EngellemeSebebi TEXT NOT NULL
                        );
                    ");
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"Veritabanı güncelleme hatası:\n\n{ex.Message}\n\n{ex.InnerException?.Message}",
                    "Hata",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                // This is reached only when creating the context or EnsureCreated throws, because
                // the inner catches swallow every other error.
                Shutdown();
            }
        }
    }
}
