/*
 * Tests LicenseLogger's saved log. Entries come back in write order, with ids from 1 and Turkish
 * characters intact. A missing status reads back as SUCCESS, and clearing empties the log. Only
 * the newest 1000 entries are kept.
 */
using VelnoVo;
using Xunit;

public class LicenseLoggerTests
{
    [Fact]
    public async Task EntriesComeBackInOrderWithTurkishTextUntilCleared()
    {
        // Clearing first resets the log, so the ids start at 1 however many runs came before.
        await LicenseLogger.ClearLogsAsync();
        await LicenseLogger.LogAsync("Program Shutdown Başlatıldı", "Lisans yok/süresi bitmiş - ğüşıöç İĞÜŞÖÇ", "WARNING");
        await LicenseLogger.LogAsync("Lisans Çek", "Başarılı");

        var logs = await LicenseLogger.GetLogsAsync();
        Assert.Equal(new[] { 1, 2 }, logs.Select(l => l.Id));
        Assert.Equal("Lisans yok/süresi bitmiş - ğüşıöç İĞÜŞÖÇ", logs[0].Details);
        Assert.Equal("WARNING", logs[0].Status);
        Assert.Equal("Lisans Çek", logs[1].Action);
        Assert.Equal("SUCCESS", logs[1].Status);

        Assert.True(await LicenseLogger.ClearLogsAsync());
        Assert.Empty(await LicenseLogger.GetLogsAsync());
    }

    [Fact]
    public async Task OnlyTheLast1000EntriesAreKept()
    {
        await LicenseLogger.ClearLogsAsync();
        for (int i = 1; i <= 1001; i++)
        {
            await LicenseLogger.LogAsync("Kayıt", i.ToString());
        }

        var logs = await LicenseLogger.GetLogsAsync();
        Assert.Equal(1000, logs.Count);
        // Writing 1001 entries under a limit of 1000 drops the first one, so the oldest left holds
        // "2" while the ids keep counting up to 1001.
        Assert.Equal("2", logs[0].Details);
        Assert.Equal(1001, logs[^1].Id);
    }
}
