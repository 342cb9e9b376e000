using System;
using System.IO;
using System.Threading.Tasks;
using StandIn.Server;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;

namespace EvneRex.Tests
{
    /// <summary>
    /// The stand-in web service, started once for the tests on a free port of this machine, with
    /// the data file it ships; the user and password are those of the data file.
    /// </summary>
    public static class StandInServer
    {
        private static readonly Lazy<WebService> Service = new Lazy<WebService>(StartOwn);

        /// <summary>A service of its own (with its own state), for a test that changes the data.</summary>
        public static WebService StartOwn() => WebService.Start("localhost:0", Path.Combine(AppContext.BaseDirectory, "Data"));

        public static string Host => Service.Value.Host;

        public const string Username = "anna";

        public const string Password = "Velkommen-2024";

        /// <summary>Logs in as the login screen does.</summary>
        public static Task<Token> LoginAsync(string password = Password, string host = null) =>
            new WebClient(host ?? Host, null, true, null, null).AppTokensClient.GetToken(
                host ?? Host, Username, password, "", "1.0", null, "test-device", null, null, "VeltelioHaPanelApp", null, null);
    }

    // Logging in and out against the web service (https://{host}/api/v1/, certificate trusted
    // through SSL_CERT_FILE, see standin.runsettings).
    public class WebServiceTests
    {
        [Fact]
        public async Task LoginGivesATokenThatTheServiceAccepts()
        {
            var token = await StandInServer.LoginAsync();

            Assert.Equal(StandInServer.Username, token.Username);
            Assert.NotEqual(Guid.Empty, token.Id);
            Assert.Equal("Berg", await token.GetSiteNameAsync());
        }

        [Fact]
        public async Task WrongPasswordIsRefusedWith401()
        {
            var exception = await Assert.ThrowsAsync<ApiException>(() => StandInServer.LoginAsync("wrong"));

            Assert.Equal(401, exception.StatusCode);
        }

        [Fact]
        public async Task TokenCreatedByTokenClassWorksWithTheWebClient()
        {
            var token = await Token.CreateAsync(StandInServer.Host, StandInServer.Username, StandInServer.Password, "VeltelioHaPanelApp", "1.0");

            var details = await token.GetUserInfoAsync();

            Assert.Equal("Anna Berg", details["NameKey"]);
        }

        [Fact]
        public async Task ChangedPasswordIsTheOneThatLogsInAfterwards()
        {
            using (var service = StandInServer.StartOwn())
            {
                var token = await StandInServer.LoginAsync(host: service.Host);

                await token.ChangePasswordAsync(StandInServer.Password, "New-password-1");

                await StandInServer.LoginAsync("New-password-1", service.Host);
                var exception = await Assert.ThrowsAsync<ApiException>(() => StandInServer.LoginAsync(host: service.Host));
                Assert.Equal(401, exception.StatusCode);
            }
        }

        [Fact]
        public async Task RevokedTokenIsRefusedAndReportedAsInvalid()
        {
            var token = await StandInServer.LoginAsync();
            await token.RevokeAsync();
            var webClient = new WebClient(StandInServer.Host);
            var invalidToken = false;
            webClient.InvalidToken += () => invalidToken = true;

            var exception = await Assert.ThrowsAsync<ApiException>(() => webClient.GetProjectsAsync(token, "self"));

            Assert.Equal(401, exception.StatusCode);
            Assert.True(invalidToken);
        }
    }
}
