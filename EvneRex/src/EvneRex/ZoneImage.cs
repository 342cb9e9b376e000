/*
 * Realm record that holds one image as raw bytes, keyed by a unique string id.
 */
using Realms;

namespace EvneRex
{
    [Preserve(AllMembers = true)]
    public class ZoneImage : RealmObject
    {
        [PrimaryKey, Preserve]
        public string Id { get; set; }
        [Preserve]
        public byte[] Image
        {
            get; set;
        }

        [Preserve]
        public ZoneImage() : base()
        { }
    }
}
