/*
 * Builds a custom tile view on a started activity, adds one memory text element for memory 301 and
 * pushes a value through Update, then checks that the element's label shows it.
 * HostEnvironment.RunPending runs the queued work before the label is read.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    public class CustomTileTests
    {
        [Fact]
        public async Task MemoryValueReachesTheTilesTextElement()
        {
            var (token, project) = await ControllerLink.LoadProjectAsync();
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            var activity = HostEnvironment.StartActivity(typeof(Activity));
            // Single fails if the zone has no custom tile or more than one.
            var customTile = project.Zone.CustomTiles.Single();
            var tile = new CustomTileView(activity);
            tile.SetParams(null, project, customTile, new ThemeHelper(activity, ThemeColor.Dark));
            var memory = new CustomTileMacro(301, customTile.Name, customTile.Name);
            var parameters = new CustomTileParameters
            {
                Type = TileElementSetup.ElementType.MemoryText,
                MemoryView = new WidgetTileElementMemoryTextView(tile.AddMemoryText(";Temperature;°C;0", new[] { 301 }, memory, 4, 1, 1, 90))
            };
            // The element is added to MemoryObjects before Update is called with the same
            // parameters object.
            tile.MemoryObjects.Add(parameters);

            tile.Update(21.5, parameters);
            HostEnvironment.RunPending();

            Assert.Equal(21.5.ToString(), ((WidgetTileElementMemoryTextView)parameters.MemoryView).ValueLabel.Text);
        }
    }
}
