/*
 * Stores one controller's update state in Realm, with one record per Mac. The Preserve attributes
 * keep the members from being removed by the Xamarin linker.
 */
using System;
using Newtonsoft.Json;
using Realms;

namespace EvneRex
{
    [Preserve(AllMembers = true)]
    public class UpdateControllerInfo : RealmObject
    {
        [PrimaryKey]
        [Preserve]
        public string Mac { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Preserve]
        public string Version { get; set; }

        [Preserve]
        public int UpdateStatus { get; set; }

        [Preserve]
        public int ControllerType { get; set; }

        [Preserve]
        public int Progress { get; set; }

        [Preserve]
        public bool IsProjectUpdate { get; set; }

    }
}
