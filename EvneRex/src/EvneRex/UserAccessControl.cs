/*
 * Holds one user's or pending invitation's zone access as a list of role entries, each granting a
 * zone with its subtree, or the whole project when ZoneId is null. AccessWasEnabled and
 * AccessWasDisabled edit that list while keeping it minimal. Enabling drops descendant roles and,
 * once all siblings are covered, grants the parent instead, up to full access. Disabling a zone
 * covered by an ancestor replaces the ancestor's role with roles for the siblings along the path.
 * HasAccessToZone reads the list by walking up ancestors. The static ConvertFrom methods group
 * server rows per user and add invitations; ConvertTo and the Map methods translate to request and
 * transfer types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltelio;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
    public class UserAccessControl
    {
        /// <summary>
        /// A null-ZoneId entry is created as the only entry; RemoveZonesRole and HasFullAccess look
        /// only at the first entry to find it.
        /// </summary>
        public List<ProjectUserAccessItem> Roles = new List<ProjectUserAccessItem>();

        /// <summary>
        /// Only the UserAccessItem constructor sets this; the role-building methods read
        /// UserId.Value, which throws while it is null.
        /// </summary>
        public Guid? UserId { get; private set; }
        public long InvitationId { get; private set; }
        public string Name { get; private set; }
        public UserRole Role { get; private set; }
        public List<ProjectPermission> Permissions { get; private set; }

        public UserAccessControl(UserAccessItem item)
        {
            UserId = item.UserId;
            Name = item.Name;
            Role = (UserRole)item.RoleRawValue;
            Permissions = item.Permissions;
        }

        public UserAccessControl(GetProjectInvitationItem item)
        {
            InvitationId = item.InvitationId;
            Name = item.EMail;
            Role = UserRole.Pending;
            Permissions = new List<ProjectPermission>();
        }

        public UserAccessControl(GetResidenceInvitationItem item)
        {
            InvitationId = item.InvitationId;
            Name = item.EMail;
            Role = UserRole.Pending;
            Permissions = new List<ProjectPermission>();
        }

        public bool IsErasured()
        {
            // A non-pending user counts as erased once no roles are left; a pending one, which
            // starts without roles, only when Roles is null.
            if ((Role != UserRole.Pending && !Roles.Any()) || (Role == UserRole.Pending && Roles == null))
                return true;

            return false;
        }

        // recursive encolha os arcessos quando o ultmo dos irmaos eh coberto
        public void AccessWasEnabled(Zone zone)
        {
            // apagar as contas em baixo
            Action<Zone> recursiveAccessErasure = null;
            // In each branch below the zone, removes the highest descendant that has its own role,
            // recursing only through children without one.
            recursiveAccessErasure = (zoneWithParent) =>
            {
                if (zoneWithParent.GetVisibleChildren().Count() == 0)
                    return;

                zoneWithParent.GetVisibleChildren().ToList().ForEach(arg =>
                {
                    if (CheckIfZoneHasRole(arg))
                        RemoveZonesRole(arg);
                    else
                        recursiveAccessErasure(arg);
                });
            };
            recursiveAccessErasure(zone);

            Zone lastCreatedRoleZone = null;
            // chega em cima se nao tem apagao criando regras
            Action<Zone> recursiveAccessCheck = null;
            // Climbs while every sibling already has a role, since the parent is then fully
            // covered; reaching the root replaces all roles with one full-access entry. Example:
            // parent P has children A, B and C, and B and C have roles; enabling A climbs to P and
            // adds a role for P, unless P's siblings are all covered too.
            recursiveAccessCheck = (zoneWithParent) =>
            {
                if (zoneWithParent.Parent == null)
                {
                    Roles = new List<ProjectUserAccessItem>()
                    {
                            new ProjectUserAccessItem()
                            {
                                Name = this.Name,
                                ProjectRole = (ProjectRole) this.Role,
                                Permissions = this.Permissions,
                                UserId = this.UserId.Value,
                                ZoneId = null
                            }
                    };
                    return;
                }

                if (IsTheOnlyChildWithNoAccess(zoneWithParent))
                {
                    recursiveAccessCheck(zoneWithParent.Parent);
                    return;
                }
                else
                {
                    lastCreatedRoleZone = zoneWithParent;

                    Roles.Add(new ProjectUserAccessItem()
                    {
                        Name = this.Name,
                        ProjectRole = (ProjectRole)this.Role,
                        Permissions = this.Permissions,
                        UserId = this.UserId.Value,
                        ZoneId = zoneWithParent.Id
                    });
                }
            };
            recursiveAccessCheck(zone);


            // Sibling roles passed over during the climb are still present. Erasing below the new
            // highest role removes them, leaving only the role for P in the example.
            if (lastCreatedRoleZone != null)
            {
                recursiveAccessErasure(lastCreatedRoleZone);
            }
        }

        /// <summary>
        /// All over an empty sequence is true, so a zone with no visible siblings makes its parent
        /// the one to be granted.
        /// </summary>
        bool IsTheOnlyChildWithNoAccess(Zone zone)
        {
            if (zone.Parent == null)
                return true;
            else
                return zone.Parent.GetVisibleChildren().Where(arg => zone.Id != arg.Id).ToList().All(arg => CheckIfZoneHasRole(arg));
        }

        public void AccessWasDisabled(Zone zone)
        {
            // A zone with its own role, or the root, just loses that role; for the root,
            // RemoveZonesRole drops the full-access entry.
            if (CheckIfZoneHasRole(zone))
            {
                RemoveZonesRole(zone);
                return;
            }

            Action<Zone> recursiveAccessCheck = null;
            // Access comes from an ancestor, so each level up grants the siblings of the zones on
            // the path until the ancestor holding the role is removed. Example: under full access,
            // with Root over P and Q and P over A and B, disabling A adds Q, then B, then removes
            // the full-access entry, leaving Q and B.
            recursiveAccessCheck = (zoneWithParent) =>
            {
                if (zoneWithParent.Parent == null)
                    return;

                if (CheckIfZoneHasRole(zoneWithParent.Parent))
                {
                    RemoveZonesRole(zoneWithParent.Parent);
                    CreateAccessItemsForUncles(zoneWithParent);
                }
                else
                {
                    CreateAccessItemsForUncles(zoneWithParent.Parent);

                    CreateAccessItemsForUncles(zoneWithParent);

                    recursiveAccessCheck(zoneWithParent.Parent);
                }
            };
            recursiveAccessCheck(zone);
        }

        bool CreateAccessItemsForUncles(Zone zoneWithParent)
        {
            // Grants each visible sibling that has no role yet, so no entry is duplicated; nothing
            // is added without a parent or when the zone is the only visible child.
            if (zoneWithParent.Parent != null && !IsTheOnlyChild(zoneWithParent.Parent, zoneWithParent))
            {
                zoneWithParent.Parent.GetVisibleChildren().Where(arg => arg.Id != zoneWithParent.Id).ToList().ForEach(arg =>
                {
                    if (!Roles.Any(arg1 => arg1.ZoneId == arg.Id))
                    {
                        Roles.Add(new ProjectUserAccessItem()
                        {
                            Name = this.Name,
                            ProjectRole = (ProjectRole)this.Role,
                            Permissions = this.Permissions,
                            UserId = this.UserId.Value,
                            ZoneId = arg.Id
                        });
                    }
                });

                return false;
            }
            return false;
        }

        bool IsTheOnlyChild(Zone parent, Zone zone)
        {
            return parent.GetVisibleChildren().ToList().All(arg => arg.Id == zone.Id);
        }

        bool CheckIfZoneHasRole(Zone zone)
        {
            // The root always counts as holding a role, so the upward walks in AccessWasDisabled
            // stop there at the latest.
            if (zone.Parent == null)
                return true;
            else
                return Roles.Any(arg => arg.ZoneId == zone.Id);
        }

        void RemoveZonesRole(Zone zone)
        {
            var item = Roles.FirstOrDefault(arg => arg.ZoneId == zone.Id);
            if (item != null)
                Roles.Remove(item);
            else if (Roles.Any()) // full acess
                Roles.RemoveAt(0);
        }

        public bool HasFullAccess()
        {
            if (Roles.Any())
            {
                var item = Roles.FirstOrDefault();
                // Judged by the first entry only: a null ZoneId, or a role on the project's top
                // zone, compared as strings.
                if (item == null || item.ZoneId == null)
                    return true;
                else
                    return Roles.FirstOrDefault()?.ZoneId.ToString() == Veltelio.ProjectData.Global.Project.Zone.Id.ToString();
            }
            else
                return false;
        }

        public bool HasAccessToZone(Zone zone)
        {
            // A zone is reachable through full access, a role on the zone itself, or a role on any
            // ancestor.
            if (HasFullAccess())
                return true;

            if (HasAccess(zone))
                return true;

            // recursive up to see if it has access up to the top
            Func<Zone, bool, bool> recursiveAccess = null;
            recursiveAccess = (zoneWithParent, access) =>
            {
                if (zoneWithParent.Parent == null)
                    return false;

                if (HasAccess(zoneWithParent.Parent))
                    return true;

                return recursiveAccess(zoneWithParent.Parent, access);
            };
            return recursiveAccess(zone, false);
        }

        bool HasAccess(Zone zone)
        {
            // Unlike CheckIfZoneHasRole, the root gets no special treatment here.
            return Roles.FirstOrDefault(arg => arg.ZoneId == zone.Id) != null;
        }

        public void PrintAll(List<ZoneNavigation> zones)
        {
            Console.WriteLine("!!!!!!!!!!!");
            Roles.ForEach(obj =>
            {
                Console.WriteLine("!!!!! " + obj.Name + " " + zones.FirstOrDefault(arg => obj.ZoneId == arg.zone.Id)?.zone?.Name);
            });
        }

        /// <summary>
        /// Merges rows by UserId, each row becoming one role of its user. Name, Role and
        /// Permissions come from the user's first row after sorting by RoleRawValue, the lowest
        /// one. Null input gives an empty list.
        /// </summary>
        static List<UserAccessControl> ConvertFrom(IList<UserAccessItem> accesses)
        {
            var users = new List<UserAccessControl>();

            if (accesses != null)
                accesses.OrderBy(arg => arg.RoleRawValue).ToList().ForEach(arg =>
                {
                    var user = users.FirstOrDefault(arg1 => arg1.UserId == arg.UserId);
                    if (user == null)
                    {
                        user = new UserAccessControl(arg);

                        if (!users.Contains(user))
                            users.Add(user);
                    }
                    user.Roles.Add(arg);
                });

            return users;
        }

        public static List<UserAccessControl> ConvertFrom(IList<UserAccessItem> accesses, IList<GetProjectInvitationItem> pendings)
        {
            var users = ConvertFrom(accesses);

            if (pendings != null)
                pendings.ToList().ForEach(arg =>
                {
                    // Each invitation becomes a pending user with no roles.
                    var item = new UserAccessControl(arg);
                    if (!users.Contains(item))
                        users.Add(item);

                });

            if (users != null)
            {
                // Sorted by role, then users with full access first, since false orders before
                // true.
                users = users.OrderBy(arg => arg.Role).ThenBy(arg => !arg.HasFullAccess()).ToList();
            }

            return users;
        }

        public static List<UserAccessControl> ConvertFrom(IList<UserAccessItem> accesses, IList<GetResidenceInvitationItem> pendings)
        {
            var users = ConvertFrom(accesses);

            if (pendings != null)
                pendings.ToList().ForEach(arg =>
                {
                    var item = new UserAccessControl(arg);
                    if (!users.Contains(item))
                        users.Add(item);

                });

            if (users != null)
            {
                users = users.OrderBy(arg => arg.Role).ThenBy(arg => !arg.HasFullAccess()).ToList();
            }

            return users;
        }

        public UpdateUserProjectRolesRequest ConvertTo(bool addRoles = false)
        {
            var updateRoleRequest = new UpdateUserProjectRolesRequest()
            {
                Roles = new List<UpdateUserProjectRoleItem>()
            };

            // Without addRoles the request carries an empty role list; a role with no ProjectRole
            // leaves item.Role at its default.
            if (addRoles)
                Roles.ForEach(arg =>
                {
                    var item = new UpdateUserProjectRoleItem();
                    item.ZoneId = arg.ZoneId;
                    if (arg.ProjectRole != null)
                        item.Role = arg.ProjectRole.Value;
                    item.EndTimeUtc = arg.EndTimeUtc;

                    updateRoleRequest.Roles.Add(item);
                });

            return updateRoleRequest;
        }

        public static List<UserAccessItem> MapProjectRoles(List<ProjectUserAccessItem> inviteList)
        {
            return inviteList.Select(i => new UserAccessItem()
            {
                Name = i.Name,
                RoleRawValue = (int)i.ProjectRole.GetValueOrDefault(),
                IsZoneMode = false,
                ZoneId = i.ZoneId,
                UserId = i.UserId,
                ProjectRole = i.ProjectRole,
                EndTimeUtc = i.EndTimeUtc,
                Permissions = i.Permissions
            }).ToList();
        }
        public static List<UserAccessItem> MapZoneRoles(List<GetZoneResidentItem> inviteList)
        {
            // Residents carry only name, role and user id; ZoneId stays unset.
            return inviteList.Select(i => new UserAccessItem()
            {
                Name = i.Name,
                RoleRawValue = (int)i.ResidenceRole,
                UserId = i.UserId,
                IsZoneMode = true
            }).ToList();
        }
    }
    public class UserAccessItem : ProjectUserAccessItem
    {
        public bool IsZoneMode {get;set;}
        /// <summary>
        /// Cast to UserRole by the UserAccessControl constructor and used as the sort key in
        /// ConvertFrom.
        /// </summary>
        public int RoleRawValue { get; set; }
    }
}
