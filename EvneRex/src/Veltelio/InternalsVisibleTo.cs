using System.Runtime.CompilerServices;

// The app sets ProjectData.Global.Project (internal set) after a login, as the tests do.
[assembly: InternalsVisibleTo("EvneRex")]
[assembly: InternalsVisibleTo("EvneRex.Tests")]
