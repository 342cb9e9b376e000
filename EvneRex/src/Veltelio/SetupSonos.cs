using System;
using System.Threading.Tasks;
using Veltelio.UnityWebService.Client;
using System.Collections.Generic;
using System.Linq;
namespace Veltelio
{
	/// <summary>
	/// Setup sonos.
	/// </summary>
	public class SetupSonos : SetupProject
	{
		/// <summary>
		/// The client.
		/// </summary>
		private MultiplexingControllerClient _client;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.SetupSonos"/> class.
		/// </summary>
		/// <param name="client">Client.</param>
		/// <param name="sonosDelegate">Sonos delegate.</param>
		public SetupSonos(MultiplexingControllerClient client, ISonosDelegate sonosDelegate)
		{
			// The handler stays subscribed for the client's lifetime and is never removed here, so
			// the client keeps this instance alive.
			_client = client;
			_client.DeviceDiscovery += OnDeviceDiscovery;
			Delegate = sonosDelegate;
			Players = new List<SonosPlayer>();
		}

		/// <summary>
		/// Gets or sets the delegate.
		/// </summary>
		/// <value>The delegate.</value>
		public ISonosDelegate Delegate { get; set; }

		/// <summary>
		/// Gets or sets the players.
		/// </summary>
		/// <value>The players.</value>
		public List<SonosPlayer> Players { get; set; }

		/// <summary>
		/// Gets the unbound players.
		/// </summary>
		/// <value>The unbound players.</value>
		public List<SonosPlayer> UnboundPlayers 
		{
			// A new list is built on every read, sorted by Uuid, so an index from one read stays
			// valid only while the players are unchanged.
			get { return Players.Where(p => p.IsEmpty()).OrderBy(p => p.Uuid).ToList(); }		
		}

		/// <summary>
		/// Starts the discovery.
		/// </summary>
		/// <returns>The discovery.</returns>
		public async Task StartDiscovery()
		{
			try
			{
				// If _client is null, the null-conditional yields a null task and awaiting it
				// throws; that error is caught and only logged below.
				await _client?.SetEnableSonosDiscoveryAsync(true);
				await _client?.ShowSonosModulesAsync();
			}
			catch (Exception err)
			{
				Console.WriteLine(err.Message);
			}
		}

		/// <summary>
		/// Gets the project setup async.
		/// </summary>
		/// <returns>The project setup async.</returns>
		/// <param name="project">Project.</param>
		/// <param name="token">Token.</param>
		/// <param name="completion">Completion.</param>
		public override async Task GetProjectSetupAsync(Project project, Token token, Action<ApiException> completion = null)
		{
			if (null == token)
			{
				return;
			}
			try
			{
				// The callback runs after Setup has been assigned, so matching below sees the
				// freshly loaded media devices.
				await base.GetProjectSetupAsync(project, token, e => {
					ApiException exception = e;
					if (null == e)
					{
						TryToMatchDevices(Setup?.MediaDevices);
						if (UnboundPlayers.Count > 0 && null != Setup)
						{
							Delegate?.DevicesFound();
						}
						else if(UnboundPlayers.Count == 0 && null != Setup)
						{
							Delegate?.DevicesNotFound();
							// Finding no unbound speaker is reported to the caller as a 404 error
							// even though the download succeeded.
							exception = new ApiException("Not Found", 404, "", null, null);
						}
					}
					else if (e.StatusCode == 403)
					{
						Delegate?.NoAccessError();
					}
					else
					{
						Delegate?.OtherError(e);
					}
					completion?.Invoke(exception);
				}).ConfigureAwait(false);
			}
			catch (Exception)
			{
				// Rethrows unchanged; ApiExceptions were already turned into callbacks by the base
				// method.
				throw;
			}
		}

		/// <summary>
		/// Adds the device to media.
		/// </summary>
		/// <param name="project">Project.</param>
		/// <param name="player">Player.</param>
		/// <param name="zone">Zone.</param>
		/// <param name="selectedChannels">Selected channels.</param>
		/// <param name="completion">Completion.</param>
		public void AddDeviceToMedia(Token token, Project project, SonosPlayer player, Zone zone, List<RadioChannel> selectedChannels, Action<ApiException> completion = null)
		{
			if (null == Setup) { return; }
			// This is the same list object as Setup.MediaDevices, so edits through it change Setup
			// directly before the upload.
			List<MediaDeviceDto> MediaDevices = Setup.MediaDevices;
			Int32 foundMediaIndex = FindIndexInMedia(Setup.MediaDevices, player.Uuid);
			if (foundMediaIndex == -1)
			{ // new
				MediaDeviceDto newMediaDevice = new MediaDeviceDto();
				newMediaDevice.MediaDeviceId = new VeltelioGuid()
				{
					Id = Guid.NewGuid(),
					IsNew = true
				};
				newMediaDevice.Name = "SONOS";
				newMediaDevice.MediaType = MediaType.SONOS;
				// The speaker's Uuid is stored as the function command; FindIndexInMedia later
				// matches devices by that command.
				newMediaDevice.Functions = new List<MediaFunctionDto>() { new MediaFunctionDto() {
						MediaFunctionId = new VeltelioGuid() {
							Id = Guid.NewGuid(),
							IsNew = true,
						},
						Command = player.Uuid
					}
				};
				newMediaDevice.ZoneId = zone.Id;
				MediaDevices.Add(newMediaDevice);
				foundMediaIndex = MediaDevices.Count() - 1; // index of new one added
			}
			else
			{ // update zone for existing media
				MediaDevices[foundMediaIndex].ZoneId = zone.Id;
			}
			AddChannelsToMedia(foundMediaIndex, selectedChannels);
			// Not awaited: the method returns before the upload finishes, and the outcome reaches
			// the caller only through completion.
			UpdateMediaToServer(project.Id, token, completion).ConfigureAwait(false);
		}

		/// <summary>
		/// Updates the device in media.
		/// </summary>
		/// <param name="project">Project.</param>
		/// <param name="oldZoneId">Old zone identifier.</param>
		/// <param name="zone">Zone.</param>
		/// <param name="selectedChannels">Selected channels.</param>
		/// <param name="completion">Completion.</param>
		public void UpdateDeviceByZoneIdInMedia(Token token, Project project, Guid oldZoneId, Zone zone, List<RadioChannel> selectedChannels, Action<ApiException> completion = null)
		{
			if (null == Setup) { return; }
			List<MediaDeviceDto> MediaDevices = Setup.MediaDevices;

			// The first device bound to the old zone is moved; if none is found, nothing is
			// changed or sent.
			Int32 foundMediaIndex = FindIndexInMediaByZoneId(Setup.MediaDevices, oldZoneId);
			if (foundMediaIndex >= 0)
			{ // update the new zone id
				MediaDevices[foundMediaIndex].ZoneId = zone.Id;
			}
			else{
				return;
			}
			// Channels are appended to the device's existing list rather than replacing it.
			AddChannelsToMedia(foundMediaIndex, selectedChannels);
            UpdateMediaToServer(project.Id, token, completion).ConfigureAwait(false);
		}

		/// <summary>
		/// Removes the device from media.
		/// </summary>
		/// <param name="project">Project.</param>
		/// <param name="zoneId">Zone identifier.</param>
		/// <param name="completion">Completion.</param>
		public void RemoveDeviceFromMedia(Project project, Token token, Guid zoneId, Action<ApiException> completion = null)
		{
			if (null == Setup) { return; }
			List<MediaDeviceDto> MediaDevices = Setup.MediaDevices;

			Int32 foundMediaIndex = FindIndexInMediaByZoneId(Setup.MediaDevices, zoneId);
			if (foundMediaIndex >= 0)
			{ // remove the media device of the zone
				// Only the first device bound to this zone is removed.
				MediaDevices.RemoveAt(foundMediaIndex);
				Players.FindAll(p => p.ZoneId == zoneId && FindIndexInMedia(MediaDevices, p.Uuid) < 0).ForEach(p => p.ZoneId = Guid.Empty);
			}
			else
			{
				return;
			}
            UpdateMediaToServer(project.Id, token, completion).ConfigureAwait(false);
		}

		/// <summary>
		/// Raises the device discovery event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments</param>
		public void OnDeviceDiscovery(object sender, ControllerClient.DeviceDiscoveryEventArgs e)
		{
			String raw = e.ControllerMessage.Value;
			if (e.DiscoveredDeviceType == DiscoveredDeviceType.Sonos)
			{
				// Only Sonos discoveries go on to matching and the delegate callbacks; every other
				// type returns here.
				AddOrUpdate(raw);
			}
			else
			{
				return;
			}

			TryToMatchDevices(Setup?.MediaDevices);

			if (UnboundPlayers.Count > 0 && null != Setup)
			{
				Delegate?.DevicesFound();
			}
			else if (UnboundPlayers.Count == 0 && null != Setup)
			{
				Delegate?.DevicesNotFound();
			}
		}

		/// <summary>
		/// Plaies the sound on unbound sonos.
		/// </summary>
		/// <returns>The sound on unbound sonos.</returns>
		/// <param name="indexOfPlayer">Index of player.</param>
		public async Task PlaySoundOnUnboundSonos(Int32 indexOfPlayer, Project project)
		{
			// The index refers to the sorted UnboundPlayers list, not to Players; a negative index
			// is not rejected here and throws.
			if (null == Setup || indexOfPlayer >= UnboundPlayers.Count) { return; }
			// PlaySound and then Play are sent together, in that order, to the speaker's IP; the
			// sound file path is built from the controller's local IP.
			await _client.WriteMessagesAsync(new List<String>(){
				"sonos_send " + UnboundPlayers[indexOfPlayer].IP + " PlaySound //" + project.Controller.LocalIp + "/VeltelioX1/doorbell.mp3",
				"sonos_send " + UnboundPlayers[indexOfPlayer].IP + " Play"
			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Gets the media channels for player in zone.
		/// </summary>
		/// <returns>The media channels for player in zone.</returns>
		/// <param name="zoneId">Zone identifier.</param>
		public List<MediaChannelDto> GetMediaChannelsForPlayerInZone(Guid zoneId)
		{
			// Returns the device's own channel list, so changes made by the caller alter Setup.
			if (null == Setup) { return null; }

			int mediaIndex = FindIndexInMediaByZoneId(Setup.MediaDevices, zoneId);
			if (mediaIndex >= 0)
			{
				return Setup.MediaDevices[mediaIndex].Channels;
			}
			return null;
		}

		/// <summary>
		/// Removes the channel from media.
		/// </summary>
		/// <param name="zoneId">Zone identifier.</param>
		/// <param name="channelIndex">Channel index.</param>
		public void RemoveChannelFromMedia(Guid zoneId, int channelIndex)
		{
			if (null == Setup) { return; }

			int mediaIndex = FindIndexInMediaByZoneId(Setup.MediaDevices, zoneId);
			// A device with null Channels throws here; a negative channelIndex is not rejected.
			if (mediaIndex >= 0 && channelIndex < Setup.MediaDevices[mediaIndex].Channels.Count)
			{
				Setup.MediaDevices[mediaIndex].Channels.RemoveAt(channelIndex);
			}
		}

		/// <summary>
		/// Addors the update.
		/// </summary>
		/// <param name="raw">Raw.</param>
		private void AddOrUpdate(String raw)
		{
			List<String> rows = raw.Split(' ').ToList();
			for (int i = 0, _count = rows.Count(); i < _count; i++)
			{
				// A record is the token "SONOS" followed by household, IP and uuid tokens, each
				// written as key=value.
				if (rows[i].Equals("SONOS", StringComparison.OrdinalIgnoreCase) && i + 3 < _count)
				{
					String[] household = rows[i + 1].Split('=');
					String[] ip = rows[i + 2].Split('=');
					String[] uuid = rows[i + 3].Split('=');
					if (household.Count() == 2 && ip.Count() == 2 && uuid.Count() == 2)
					{
						// Players are keyed by uuid: a known speaker only has its IP refreshed,
						// and its house id and zone are left as they were.
						Int32 index = Players.FindIndex(p => p.Uuid == uuid[1]);
						if (index >= 0)
						{
							Players[index].IP = ip[1];
						}
						else
						{
							Players.Add(new SonosPlayer()
							{
								IP = ip[1],
								HouseId = household[1],
								Uuid = uuid[1],
								Name = "Sonos",
								ZoneId = Guid.Empty
							});
						}
					}
					// Together with the loop's own increment this jumps 8 tokens, stepping over
					// the rest of a record that spans 8 tokens.
					i += 7;
				}
			}
		}

		/// <summary>
		/// Updates the media to server.
		/// </summary>
		/// <returns>The media to server.</returns>
		/// <param name="projectId">Project identifier.</param>
		/// <param name="token">Token.</param>
		/// <param name="completion">Completion.</param>
		private async Task UpdateMediaToServer(Guid projectId, Token token, Action<ApiException> completion = null)
		{
			try
			{
				// Success and failure are reported through the callbacks; the catch handles
				// exceptions that are not ApiException.
				await SendMediaToServer(projectId, token, () =>
				{
					Delegate?.MediaSavedToServer();
					completion?.Invoke(null);
				}, e =>
				{
					Delegate?.OtherError(e);
					completion?.Invoke(e);
				}).ConfigureAwait(false);
			}
			catch (Exception err)
			{
				Delegate?.OtherError(err);
			}
		}

		/// <summary>
		/// Determines whether this instance is empty the specified zoneId.
		/// </summary>
		/// <returns><c>true</c> if this instance is empty the specified zoneId; otherwise, <c>false</c>.</returns>
		/// <param name="zoneId">Zone identifier.</param>
		private Boolean? IsEmpty(Guid zoneId)
		{
			// Looks up by zone, so the result is true only when zoneId itself is Guid.Empty.
			int index = Players.FindIndex(p => p.ZoneId == zoneId);
			if (index > -1)
			{
				return Players[index].IsEmpty();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Tries to match the devices.
		/// </summary>
		/// <param name="media">Media.</param>
		private void TryToMatchDevices(List<MediaDeviceDto> media)
		{
			// Only unbound players are matched; a player that already has a zone is never
			// reassigned from the media list.
			if (Players.Count == 0 || null == media || media.Count == 0) { return; }
			for (int i = 0; i < Players.Count; i++)
			{
				if (Players[i].IsEmpty())
				{
					Int32 index = FindIndexInMedia(media, Players[i].Uuid);
					if (index >= 0)
					{
						Players[i].ZoneId = media[index].ZoneId;
					}
				}
			}
		}

		/// <summary>
		/// Finds the index in media.
		/// </summary>
		/// <returns>The index in media.</returns>
		/// <param name="media">Media.</param>
		/// <param name="uuid">Uuid.</param>
		private Int32 FindIndexInMedia(List<MediaDeviceDto> media, string uuid)
		{
			for (int i = 0; i < media.Count(); i++)
			{
				// A device with null Functions throws here.
				if (media[i].Functions.Where(m => m.Command == uuid).Any())
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the index in media by zone identifier.
		/// </summary>
		/// <returns>The index in media by zone identifier.</returns>
		/// <param name="media">Media.</param>
		/// <param name="zoneId">Zone identifier.</param>
		private Int32 FindIndexInMediaByZoneId(List<MediaDeviceDto> media, Guid zoneId)
		{
			return media.FindIndex(m => m.ZoneId == zoneId);
		}

		/// <summary>
		/// Adds the channels to media.
		/// </summary>
		/// <param name="foundMediaIndex">Found media index.</param>
		/// <param name="selectedChannels">Selected channels.</param>
		/// <param name="isClearAll">If set to <c>true</c> is clear all.</param>
		private void AddChannelsToMedia(Int32 foundMediaIndex, List<RadioChannel> selectedChannels, Boolean isClearAll = false)
		{
			// Nothing is added when the channel list is empty or the index is negative;
			// selectedChannels must not be null.
			List<MediaDeviceDto> MediaDevices = Setup.MediaDevices;
			// add channels
			if (selectedChannels.Count > 0 && foundMediaIndex >= 0)
			{
				if (null == MediaDevices[foundMediaIndex].Channels)
				{
					MediaDevices[foundMediaIndex].Channels = new List<MediaChannelDto>();
				}
				if (isClearAll)
				{
					MediaDevices[foundMediaIndex].Channels.Clear();
				}
				foreach (RadioChannel channel in selectedChannels)
				{
					MediaDevices[foundMediaIndex].Channels.Add(new MediaChannelDto() {
						MediaChannelId = channel.Id,
						Name = channel.Name,
						StreamUrl = channel.Url,
						Image = channel.Image,
						ChannelNo = channel.ChannelNo
					});
				}
			}
		}

	}
}
