using Realms;

namespace EvneRex
{
    /// <summary>
    /// Marks a project whose trial start has been reported; one record per project.
    /// </summary>
    public class Trial : RealmObject
    {
        [PrimaryKey]
        public string ProjectId { get; set; }

        public Trial() : base()
        { }

        public Trial(string projectId) : base()
        {
            ProjectId = projectId;
        }
    }
}
