// The tests reach the custom tile's internal element builders, as ZoneFragment does.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("EvneRex.Tests")]
