/*
 * Runs LicenseManager against an HttpListener on a free loopback port. xUnit builds it once as a
 * class fixture, and every test in LicenseManagerTests shares it. Each test sets the Reply
 * delegate to the server answer it needs and checks the paths and queries the server recorded. The
 * tests cover an expired reply, replies refused for their signature, the licence request, an
 * absent server, the machine id and the status text.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using VelnoVo;
using Xunit;

// The test's own licence server on 127.0.0.1: LICENSE_SERVER_URL points LicenseManager at it
// before LicenseManager is first used, and each test sets the reply it needs.
public sealed class TestLicenseServer : IDisposable
{
    private readonly int _port;
    private HttpListener? _listener;

    public Func<string> Reply { get; set; } = () => "EXPIRED";
    public List<string> Requests { get; } = new();

    public TestLicenseServer()
    {
        // Port 0 asks the operating system for any free port; the probe is stopped so that
        // HttpListener can bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        Environment.SetEnvironmentVariable("LICENSE_SERVER_URL", $"http://127.0.0.1:{_port}");
        Start();
    }

    public void Start()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
        listener.Start();
        _listener = listener;
        // The loop runs on a background task; closing the listener makes GetContextAsync throw,
        // and the catch ends the loop.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { return; }

                // Tests read Requests under the same lock from another thread.
                lock (Requests) Requests.Add(context.Request.Url!.PathAndQuery);
                // Reply is called per request, so the delegate a test set most recently decides
                // the answer.
                byte[] body = Encoding.UTF8.GetBytes(Reply());
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        });
    }

    /// <summary>
    /// Stop closes the listener; Start later opens a new one on the same port and URL, as the
    /// no-server test does.
    /// </summary>
    public void Stop() => _listener?.Close();

    public void Dispose() => Stop();
}

public class LicenseManagerTests : IClassFixture<TestLicenseServer>
{
    private readonly TestLicenseServer _server;

    public LicenseManagerTests(TestLicenseServer server)
    {
        _server = server;
    }

    [Fact]
    public async Task ExpiredReplyLeavesTheProgramWithoutLicence()
    {
        _server.Reply = () => "EXPIRED";

        // An EXPIRED reply gives false and the "LİSANS YOK" status, and the query carries this
        // machine's id.
        Assert.False(await LicenseManager.ValidateLicenseAsync());
        Assert.Equal("LİSANS YOK", LicenseManager.GetLicenseStatus());
        lock (_server.Requests)
            Assert.Contains($"/lisans.php?id={LicenseManager.GetMachineId()}", _server.Requests);
    }

    [Fact]
    public async Task RepliesWithoutAValidSignatureAreRefused()
    {
        // A bare JSON reply without the "signature|" prefix is refused as a format error, and a
        // prefix that does not match is refused as a mismatch.
        _server.Reply = () => "{\"expire_date\":\"2099-01-01\",\"server_time\":0}";
        var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseManager.CheckOnlineLicenseAsync());
        Assert.Equal("INVALID_SIGNATURE_FORMAT", ex.Message);

        _server.Reply = () => "0123abcd|{\"expire_date\":\"2099-01-01\",\"server_time\":0}";
        ex = await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseManager.CheckOnlineLicenseAsync());
        Assert.Equal("SIGNATURE_MISMATCH", ex.Message);
    }

    [Fact]
    public async Task LicenceRequestSendsTheMachineIdAndReadsTheReply()
    {
        string machineId = LicenseManager.GetMachineId();

        _server.Reply = () => "{\"success\":true}";
        await LicenseManager.SendNewSetupRequestAsync(machineId);
        lock (_server.Requests)
            Assert.Contains($"/newsetup.php?id={machineId}", _server.Requests);

        // The server's own error text becomes the exception message, and a reply that is not JSON
        // gets a fixed message instead.
        _server.Reply = () => "{\"success\":false,\"error\":\"Makine zaten kayıtlı\"}";
        var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseManager.SendNewSetupRequestAsync(machineId));
        Assert.Equal("Makine zaten kayıtlı", ex.Message);

        _server.Reply = () => "<b>Fatal error</b>";
        ex = await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseManager.SendNewSetupRequestAsync(machineId));
        Assert.Equal("Sunucudan geçersiz yanıt alındı", ex.Message);
    }

    [Fact]
    public async Task WithNoServerThereIsNoLicenceAndTheRequestFails()
    {
        // With nothing listening, the licence check returns null instead of throwing, while the
        // licence request throws a connection message. The finally block restarts the server so
        // later tests still have one.
        _server.Stop();
        try
        {
            Assert.Null(await LicenseManager.CheckOnlineLicenseAsync());
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseManager.SendNewSetupRequestAsync("M1"));
            Assert.StartsWith("Sunucuya bağlanılamadı", ex.Message);
        }
        finally
        {
            _server.Start();
        }
    }

    [Fact]
    public void MachineIdIsTwentyCharactersAndStable()
    {
        string machineId = LicenseManager.GetMachineId();
        // The id is 20 characters long and the same on repeated calls.
        Assert.Equal(20, machineId.Length);
        Assert.Equal(machineId, LicenseManager.GetMachineId());
    }

    [Fact]
    public void StatusTextFollowsActivationAndRemainingTime()
    {
        Assert.Equal("Lisans Aktif Değil", new LicenseModel().StatusText);
        Assert.Equal("LİSANS SÜRESİ BİTMİŞ", new LicenseModel { IsActive = true, ExpireDate = DateTime.Now.AddMinutes(-1) }.StatusText);
        Assert.Equal("LİSANS BUGÜN BİTİYOR", new LicenseModel { IsActive = true, ExpireDate = DateTime.Now.AddHours(12) }.StatusText);
        // The extra hour keeps the remaining time above ten whole days while the test runs, so the
        // text reads 10.
        Assert.Equal("Kalan Gün: 10", new LicenseModel { IsActive = true, ExpireDate = DateTime.Now.AddDays(10).AddHours(1) }.StatusText);
    }
}
