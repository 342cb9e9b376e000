/*
 * Delegate types for update, zone, project, rehashing and subscription events, each using the
 * standard sender plus event-args shape.
 */
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    public delegate void UpdateEventHandler(object sender, UpdateEventArgs e);
    public delegate void ZoneModifiedEventHandler(object sender, ZoneModifiedEventArgs e);
    /// <summary>
    /// Takes no sender or arguments, unlike the other delegates here.
    /// </summary>
    public delegate void TrustFailureCallbackDelegate();
    public delegate void ProjectModifiedEventHandler(object sender, ProjectModifiedEventArgs e);
    public delegate void RehashingFailedEventHandler(object sender, RehashingFailedEventArgs e);

    public delegate void SubscriptionExpiredEventHandler(object sender, SubscriptionExpiredEventArgs e);

}
