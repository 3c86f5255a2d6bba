// Stand-in for the licence server, which can't be had here: not the real server. It answers the two
// addresses LicenseManager calls under LICENSE_SERVER_URL, and it always refuses a licence.
//   lisans.php?id=...    -> EXPIRED, whatever the id
//   newsetup.php?id=...  -> records the licence request (the machine id, on its output) and
//                           answers {"success":true}; without an id {"success":false,"error":"..."}
// Start: dotnet run --project stubs/LicenseServerStub -- --urls http://127.0.0.1:5080
var app = WebApplication.Create(args);

app.MapGet("/lisans.php", () => "EXPIRED");

app.MapGet("/newsetup.php", (string? id) =>
{
    if (string.IsNullOrWhiteSpace(id))
    {
        return Results.Json(new { success = false, error = "Makine ID eksik" });
    }

    Console.WriteLine($"Lisans talebi: {id}");
    return Results.Json(new { success = true });
});

app.Run();
