/*
 * Loads a project through the web service client and checks its zones, controller, controller
 * objects and actions, and custom tiles. LoadAsync logs in, takes the one project listed for
 * "self" and fills in its details. The tests then do one of four things with it: inspect that
 * project, rebuild a second project from the serialization strings the loaded one carries, reload
 * it through ProjectData.RehashAsync, or fetch its zone image. The rebuild test compares keys, ids
 * and type names rather than object identity, because every rebuilt object is a new instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;

namespace EvneRex.Tests
{
    // Loading the project list and a project's details from the web service, and building the
    // project again from the serializations that the app keeps with the login (MainActivity).
    public class ProjectLoadTests
    {
        /// <summary>
        /// Single throws unless the service lists exactly one project for "self".
        /// GetProjectDetailsAsync's result is not kept, and the tests then read the details from
        /// project itself.
        /// </summary>
        private static async Task<(Token, Project)> LoadAsync()
        {
            var token = await StandInServer.LoginAsync();
            // The client is built on the token's own host name, so every call goes to the service
            // that issued the token.
            var webClient = new WebClient(token.Hostname);
            var project = (await webClient.GetProjectsAsync(token, "self")).Single();
            await webClient.GetProjectDetailsAsync(token, project);
            return (token, project);
        }

        [Fact]
        public async Task ProjectDetailsGiveZonesControllerAndObjects()
        {
            var (_, project) = await LoadAsync();

            Assert.Equal("Berg home", project.Name);
            Assert.Equal("Berg home", project.Zone.Name);
            Assert.Contains("favorite", project.Zone.Children.Select(z => z.Name));
            // Parse throws if LocalIp is not an IP address text, so this needs both a valid
            // address and a loopback one.
            Assert.True(System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(project.Controller.LocalIp)));
            var livingRoom = project.Zones.Values.Single(z => z.Name == "Living room");
            // Assert.Same checks the reference: the zone's Parent must be the very root zone
            // object, not an equal copy.
            Assert.Same(project.Zone, livingRoom.Parent);
            // IsType checks the exact runtime type, not a derived one, and returns the object
            // already cast for the lines below.
            var lights = Assert.IsType<RoomLightModus>(project.ControllerObjects[101]);
            Assert.Contains(lights, livingRoom.ControllerObjects);
            // The zone's object and the project's action table must share one action instance.
            Assert.Same(project.ControllerActions[2001], lights.AllOnAction);
            // The direct cast throws, and so fails the test, if object 201 is not a Thermostat.
            Assert.Same(project.ControllerObjects[212], ((Thermostat)project.ControllerObjects[201]).LastHourHeating);
            Assert.Equal("Outdoor", project.Zone.CustomTiles.Single().Name);
        }

        [Fact]
        public async Task ProjectIsBuiltAgainFromTheKeptSerializations()
        {
            var (token, loaded) = await LoadAsync();

            // As MainActivity.CheckForExistingLoginAsync does with the stored Login.
            var project = Project.CreateFromApiProject(UserProjectsProject.FromJson(loaded.Serialization));
            // Each step parses only its own slice; ZonesSerialization is parsed three times here,
            // for zones, tiles and controllers.
            Project.InitializeZones(project, GetProjectDetailsResponse.FromJson(loaded.ZonesSerialization).Zones);
            Project.InitializeFunctions(project, GetProjectFunctionsResponse.FromJson(loaded.FunctionsSerialization).Functions);
            Project.InitializeDevices(project, GetDevicesResponse.FromJson(loaded.DevicesSerialization).Devices, token);
            Project.InitializeTiles(project, GetProjectDetailsResponse.FromJson(loaded.ZonesSerialization).CustomTiles);
            Project.InitializeControllers(project, GetProjectDetailsResponse.FromJson(loaded.ZonesSerialization).Controllers);
            // The three serializations are handed over once more, after all the Initialize steps
            // have run.
            WebClient.GetProjectDetailsJson(project, token, loaded.ZonesSerialization, loaded.FunctionsSerialization, loaded.DevicesSerialization);

            Assert.Equal(loaded.Id, project.Id);
            // Both key lists are sorted, because dictionary order is not part of the comparison;
            // only the key sets must match.
            Assert.Equal(loaded.Zones.Keys.OrderBy(k => k), project.Zones.Keys.OrderBy(k => k));
            Assert.Equal(loaded.Zone.Id, project.Zone.Id);
            Assert.Equal(loaded.Controller.LocalIp, project.Controller.LocalIp);
            Assert.Equal(loaded.ControllerObjects.Keys.OrderBy(k => k), project.ControllerObjects.Keys.OrderBy(k => k));
            // Objects are compared as type name plus id, for example "RoomLightModus101", since
            // the rebuilt objects are new instances.
            Assert.Equal(
                loaded.Zones.Values.SelectMany(z => z.ControllerObjects).Select(o => o.GetType().Name + o.Id).OrderBy(n => n),
                project.Zones.Values.SelectMany(z => z.ControllerObjects).Select(o => o.GetType().Name + o.Id).OrderBy(n => n));
            // Only the number of tile elements is compared, not their contents.
            Assert.Equal(loaded.Zone.CustomTiles.Single().Elements.Count, project.Zone.CustomTiles.Single().Elements.Count);
        }

        [Fact]
        public async Task RehashLoadsTheProjectAgainAndKeepsItWhenTheServiceRefuses()
        {
            var token = await StandInServer.LoginAsync();
            var listed = (await new WebClient(token.Hostname).GetProjectsAsync(token, "self")).Single();
            // The ProjectData starts with the project as listed, before any details are loaded.
            var data = new ProjectData { Token = token, Project = listed };
            var completed = false;
            Exception failure = null;
            data.RehashingCompleted += (s, e) => completed = true;
            data.RehashingFailed += (s, e) => failure = e.Exception;

            // The listed project's own modified timestamp is passed along.
            await data.RehashAsync(new ProjectModifiedEventArgs(listed.ProjectModifiedTimestamp));

            Assert.True(completed);
            // After a successful rehash, data.Project is a new object that now holds controller
            // objects.
            Assert.NotSame(listed, data.Project);
            Assert.NotEmpty(data.Project.ControllerObjects);

            var loaded = data.Project;
            // With the token revoked, the second rehash's calls to the service are refused.
            await token.RevokeAsync();
            await data.RehashAsync(new ProjectModifiedEventArgs(loaded.ProjectModifiedTimestamp));

            Assert.NotNull(failure);
            // The failure event fires, and the project from the first rehash stays in place.
            Assert.Same(loaded, data.Project);
        }

        [Fact]
        public async Task ZoneImageIsTheProjectsFile()
        {
            var (token, project) = await LoadAsync();

            // Both usings dispose on leaving the block, even when an assertion throws.
            using (var image = await token.GetZoneImageAsync(project.Id, project.Zone.DisplayImage))
            using (var bytes = new System.IO.MemoryStream())
            {
                await image.Stream.CopyToAsync(bytes);
                // Only the first four bytes of the PNG signature are compared.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.ToArray().Take(4));
            }
        }
    }
}
