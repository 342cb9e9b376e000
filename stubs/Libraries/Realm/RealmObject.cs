// Stand-in for Realm .NET (namespace Realms): the base class of stored objects and the attributes
// the app's models carry. A stored object is a plain object; the Realm keeps it and saves it.
using System;

namespace Realms
{
    public abstract class RealmObject
    {
    }

    /// <summary>Marks the property whose value identifies an object of its class.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>Keeps members from the linker; there is no linker here.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}

namespace Realms.Sync.Exceptions
{
    /// <summary>The sync errors' namespace, which the app imports; there is no sync here.</summary>
    public class AppException : Exception
    {
    }
}
