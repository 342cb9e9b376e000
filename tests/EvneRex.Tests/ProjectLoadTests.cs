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
        private static async Task<(Token, Project)> LoadAsync()
        {
            var token = await StandInServer.LoginAsync();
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
            Assert.True(System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(project.Controller.LocalIp)));
            var livingRoom = project.Zones.Values.Single(z => z.Name == "Living room");
            Assert.Same(project.Zone, livingRoom.Parent);
            var lights = Assert.IsType<RoomLightModus>(project.ControllerObjects[101]);
            Assert.Contains(lights, livingRoom.ControllerObjects);
            Assert.Contains(lights.AllOnAction, project.ControllerActions.Values);
            Assert.Equal("Outdoor", project.Zone.CustomTiles.Single().Name);
        }

        [Fact]
        public async Task ProjectIsBuiltAgainFromTheKeptSerializations()
        {
            var (token, loaded) = await LoadAsync();

            // As MainActivity.CheckForExistingLoginAsync does with the stored Login.
            var project = Project.CreateFromApiProject(UserProjectsProject.FromJson(loaded.Serialization));
            Project.InitializeZones(project, GetProjectDetailsResponse.FromJson(loaded.ZonesSerialization).Zones);
            Project.InitializeFunctions(project, GetProjectFunctionsResponse.FromJson(loaded.FunctionsSerialization).Functions);
            Project.InitializeDevices(project, GetDevicesResponse.FromJson(loaded.DevicesSerialization).Devices, token);
            Project.InitializeTiles(project, GetProjectDetailsResponse.FromJson(loaded.ZonesSerialization).CustomTiles);
            Project.InitializeControllers(project, GetProjectDetailsResponse.FromJson(loaded.ZonesSerialization).Controllers);
            WebClient.GetProjectDetailsJson(project, token, loaded.ZonesSerialization, loaded.FunctionsSerialization, loaded.DevicesSerialization);

            Assert.Equal(loaded.Id, project.Id);
            Assert.Equal(loaded.Zones.Keys.OrderBy(k => k), project.Zones.Keys.OrderBy(k => k));
            Assert.Equal(loaded.Zone.Id, project.Zone.Id);
            Assert.Equal(loaded.Controller.LocalIp, project.Controller.LocalIp);
            Assert.Equal(loaded.ControllerObjects.Keys.OrderBy(k => k), project.ControllerObjects.Keys.OrderBy(k => k));
            Assert.Equal(
                loaded.Zones.Values.SelectMany(z => z.ControllerObjects).Select(o => o.GetType().Name + o.Id).OrderBy(n => n),
                project.Zones.Values.SelectMany(z => z.ControllerObjects).Select(o => o.GetType().Name + o.Id).OrderBy(n => n));
            Assert.Equal(loaded.Zone.CustomTiles.Single().Elements.Count, project.Zone.CustomTiles.Single().Elements.Count);
        }
    }
}
