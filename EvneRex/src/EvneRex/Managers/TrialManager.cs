/*
 * Keeps a Realm record of which projects have started a trial and asks the server to start it only
 * for projects not yet recorded. SendStartTrialTimeIfNeeded checks for a stored Trial with the
 * project's id, stores one if it is missing, and only then fires the remote call without awaiting
 * it.
 */
using System;
using System.Linq;
using Realms;

namespace EvneRex.Managers
{
    public class TrialManager
    {
        Realm _realm;
        public TrialManager()
        {
            _realm = RealmManager.GetRealm();
        }

        public void AddNewProject(Guid projectId)
        {
            _realm.Write(() =>
            {
                var newProject = new Trial(projectId.ToString());
                _realm.Add(newProject, update: false);
            });
        }

        public bool DoesAlreadyExist(Guid projectId)
        {
            // The id is compared in the same Guid string format that AddNewProject stores.
            return _realm.All<Trial>().Where(arg => arg.ProjectId == projectId.ToString()).Any();
        }

        public void SendStartTrialTimeIfNeeded(Guid projectId, Veltelio.WebClient webClient, Veltelio.Token token)
        {
            var trialExists = this.DoesAlreadyExist(projectId);
            
            if (!trialExists)
            {
                // The local record is written before the request, so later calls skip the request
                // for this project whatever the request's outcome.
                this.AddNewProject(projectId);
                try
                {
                    webClient.StartTrialSubscriptionAsync(token, projectId).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
