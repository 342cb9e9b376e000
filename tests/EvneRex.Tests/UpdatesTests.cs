using System.Collections.Generic;
using EvneRex.Managers;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    public class UpdatesTests
    {
        [Fact]
        public void ProjectRebuildProgressMovesOnlyUntilTheRebuildHasAStatus()
        {
            var manager = new UpdateInfoManager();
            var infos = new List<UpdateControllerInfo>
            {
                new UpdateControllerInfo { Mac = "controller", UpdateStatus = (int)UpdateStatus.UpdatingFirmware },
                new UpdateControllerInfo { Mac = "project_update", UpdateStatus = (int)UpdateStatus.None, IsProjectUpdate = true }
            };

            manager.ChangeProjectUpdatePercent(infos, 40);
            manager.ChangeProjectUpdateStatus(infos, UpdateStatus.Error);
            manager.ChangeProjectUpdatePercent(infos, 100);

            Assert.Equal(new[] { 0, 40 }, new[] { infos[0].Progress, infos[1].Progress });
            Assert.Equal((int)UpdateStatus.UpdatingFirmware, infos[0].UpdateStatus);
        }
    }
}
