/*
 * Stores and edits controller update entries in Realm, plus an optional extra entry that stands
 * for a project rebuild. GetControllersInfos builds that list from a ProjectUpdateManager, and
 * AddAll saves it. ChangeProjectUpdatePercent and ChangeProjectUpdateStatus change only the
 * project entry, inside a write transaction, and ShowUpdatedControllersView reports whether any
 * entry is stored.
 */
using Realms;
using Veltelio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvneRex.Managers
{
    public class UpdateInfoManager
    {
        Realm _realm;
        /// <summary>
        /// This Mac value marks the project-rebuild entry, which shares the Mac field with real
        /// controllers.
        /// </summary>
        static string ProjectId = "project_update";

        public UpdateInfoManager()
        {
            _realm = RealmManager.GetRealm();
        }

        public bool ShowUpdatedControllersView()
        {
            return _realm.All<UpdateControllerInfo>().Any();
        }

        public List<UpdateControllerInfo> GetAll()
        {
            return _realm.All<UpdateControllerInfo>().ToList();
        }

        public void AddAll(List<UpdateControllerInfo> infos)
        {
            _realm.Write(() =>
            {
                infos.ForEach(info =>
                {
                    // Passing update as true lets an entry that matches a stored one by primary
                    // key replace it.
                    _realm.Add(info, true);
                });
            });
        }

        public void DeleteAll()
        {
            _realm.Write(() =>
            {
                var all = _realm.All<UpdateControllerInfo>();
                _realm.RemoveRange(all);
            });
        }

        /// <summary>
        /// Readonly snapshot of updating progress.
        /// </summary>
        public static List<UpdateControllerInfo> GetControllersInfos(ProjectUpdateManager projectManager)
        {
            List<UpdateControllerInfo> infos = new List<UpdateControllerInfo>();

            var managers = projectManager.ControllersFirmwares;
            var statuses = projectManager.FriendlyStatus;

            // Expects FriendlyStatus to be index-aligned with ControllersFirmwares and at least as
            // long.
            for (int i = 0; i < managers.Count; i++)
            {
                var item = managers[i];
                var status = statuses[i];

                infos.Add(new UpdateControllerInfo()
                {
                    Mac = item.Controller.MacAddress,
                    Name = item.GetControllerName(),
                    Version = item.Firmware.InstalledVersion,
                    UpdateStatus = (int)status,
                    Progress = item.FriendlyUploadProgress,
                    ControllerType = (int)item.GetControllerType(),
                    IsProjectUpdate = false
                });
            }

            // The rebuild entry is appended last, with status None and progress 0.
            if (projectManager.IsProjectRebuildNeeded)
            {
                infos.Add(new UpdateControllerInfo()
                {
                    Mac = ProjectId,
                    Name = "",
                    Version = "",
                    UpdateStatus = (int)UpdateStatus.None,
                    Progress = 0,
                    ControllerType = (int)Veltelio.UnityWebService.Client.ControllerModel.Unknown,
                    IsProjectUpdate = true
                });
            }

            return infos;
        }

        /// <summary>
        /// Changes to managed Realm objects, such as those returned by GetAll, are saved by this
        /// write. Once the project entry's status is no longer None, percent updates leave it
        /// unchanged.
        /// </summary>
        public List<UpdateControllerInfo> ChangeProjectUpdatePercent(List<UpdateControllerInfo> infos, int progress)
        {
            _realm.Write(() =>
            {
                infos.ForEach(obj =>
                {
                    if (obj.IsProjectUpdate && obj.UpdateStatus == (int)UpdateStatus.None) // update building process value
                    {
                        obj.Progress = progress;
                    }
                });
            });
            // Returns the same list instance it was given.
            return infos;
        }

        public List<UpdateControllerInfo> ChangeProjectUpdateStatus(List<UpdateControllerInfo> infos, UpdateStatus status)
        {
            _realm.Write(() =>
            {
                infos.ForEach(obj =>
                {
                    if (obj.IsProjectUpdate)
                    {
                        obj.UpdateStatus = (int)status;
                    }
                });
            });
            return infos;
        }
    }
}
