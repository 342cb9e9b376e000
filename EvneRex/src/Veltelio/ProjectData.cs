using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
	/// <summary>
	/// Holds the selected project for the logged-in user, refreshes it from the cloud service one
	/// refresh at a time, raises change events and records telemetry.
	/// </summary>
	public class ProjectData
	{
		private static ProjectData _data;
		private CancellationTokenSource _newProfileCancellationToken;
		private static WebClient _webClient;
		private DateTime DateNow;
		private DateTime? _projectModifiedTimestamp;
		private static IConnectionStateRepository _logger;		
		private bool _hasRehashedBefore;
		private readonly SemaphoreSlim _rehashSync = new SemaphoreSlim(1);

		private static readonly object DataLock = new object();
		private CultureInfo _culture = CultureInfo.CreateSpecificCulture("en-US");

		public static ProjectData Global
		{
			get
			{
				// Creates the shared instance lazily under the same lock as the setter, so two
				// threads never end up with different instances.
				lock (DataLock)
					return _data ?? (_data = new ProjectData());
			}
			set
			{
				lock (DataLock)
					_data = value;
			}
		}

		/// <summary>
		/// Site id used when fetching the projects.
		/// </summary>
		public string SiteId { get; set; } = "self";

		/// <summary>
		/// Holds authentication token.
		/// </summary>
		public Token Token { get; set; }

		public Project Project { get; internal set; }

		public bool HasToWaitForNewProfile { get; set; }

		/// <summary>
		/// Project timestamp (UTC). We may have different timestamp than project. This is used to force rehash.
		/// </summary>
		public DateTime ProjectModifiedTimestamp
		{
			// An explicit override wins over the project's own timestamp. With no override and no
			// Project, reading this throws.
			get { return _projectModifiedTimestamp ?? Project.ProjectModifiedTimestamp; }
			set { _projectModifiedTimestamp = value; }
		}

		/// <summary>
		/// We need the id of the zone that has been last modified in order to distinguish what
		/// zone to update or remove from the list of zones.
		/// </summary>
		public Guid? ProjectZoneId { get; set; }

		public static IConnectionStateRepository Logger
		{
			get { return _logger; }
			set { _logger = value; }
		}

		/// <summary>
		/// Web client. Returns null when token is null.
		/// </summary>
		public static WebClient WebClient
		{
			get
			{
				lock (DataLock)
				{
					// A new client is built when none exists or the token's host has changed. With
					// no token, whatever client already exists is returned as it is.
					if (Global.Token != null && (_webClient == null || _webClient.IsHostChanged(Global.Token.Hostname)))
					{
						WebClientDispose();
						_webClient = new WebClient(Global.Token.Hostname, null, false, null, Logger);
					}

					return _webClient;
				}
			}
		}

		/// <summary>
		/// Takes no lock itself. The WebClient getter calls it while holding DataLock.
		/// </summary>
		public static void WebClientDispose()
		{
			if (_webClient != null)
			{
				_webClient.CancelRequests();
				_webClient.Dispose();
				_webClient = null;
			}
		}

		/// <summary>
		/// Is called after project has been rehashed.
		/// </summary>
		public event ProjectModifiedEventHandler ProjectModified;

		public event ProjectModifiedEventHandler Rehashing;
		public event ProjectModifiedEventHandler RehashingCompleted;

		/// <summary>
		/// Project structure was updated. Signals the user interfaces to update.
		/// </summary>
		public event ProjectModifiedEventHandler FirstRehashingCompleted;

		/// <summary>
		/// Device configuration was updated without project rehashing being needed.
		/// Signals the user interfaces to update their internal cache e.g. scene
		/// buttons.
		///
		/// For example: UI temperature button was added or removed.
		/// Device button function was set to scene type.
		/// </summary>
		public event EventHandler ClientDeviceConfigModified;

		/// <summary>
		/// Project structure was updated. Signals the user interfaces to update.
		/// </summary>
		public event ZoneModifiedEventHandler ClientDeviceZoneModified;

		/// <summary>
		/// Signaled when the project's subscription expires.
		/// </summary>
		public event SubscriptionExpiredEventHandler SubscriptionExpired;

		/// <summary>
		/// Recashing didn't succeed so it's very likely there is stale data.
		/// </summary>
		public event RehashingFailedEventHandler RehashingFailed;


		/// <summary>
		/// Selects the project from the list of projects.
		/// </summary>
		/// <param name="projects"></param>
		/// <returns></returns>
		protected virtual Project SelectProject(List<Project> projects)
		{
			// Matches on the current Project's Id, so a Project must already be set before the
			// first rehash.
			return projects.FirstOrDefault(p => p.Id == Project.Id);
		}

		/// <summary>
		/// Updates the device state if in controller mode.
		/// </summary>
		/// <returns></returns>
		public async Task UpdateDeviceStatuses()
		{
			// Reads the field rather than the WebClient property, so this never creates a client
			// and does nothing until one exists.
			if (Project != null && _webClient != null)
				await _webClient.GetDevicesAsync(Token, Project);
		}

		/// <summary>
		/// Rehashes the project based on whether the user is a plain user or
		/// controller user. This method should be extended by other platforms
		/// and non-standard behavior.
		/// </summary>
		protected virtual async Task ProjectSpecificRehash()
		{
			await Task.Yield();
		}

		/// <summary>
		/// Signals, optionally after a delay, that the new profile is available
		/// and waiting for it can end.
		/// </summary>
		public async Task NewProfileAsync(ControllerMessage message, int secsToAwait = 0)
		{
			// Seconds are turned into milliseconds, e.g. 5 becomes a 5000 ms delay.
			if (secsToAwait > 0)
				await Task.Delay(secsToAwait * 1000);

			// Whatever the delay, the profile token should be cancelled for sure
			_newProfileCancellationToken?.Cancel();
		}

		public async Task RehashAsync(ProjectModifiedEventArgs e)
		{
			// no token, nothing to do
			if (Token == null) return;

			// signal that this a schema change, messages that won't trigger
			// a need to wait for new profile
			if (HasToWaitForNewProfile)
			{
				// Runs before the semaphore is taken, so a rehash waiting for a profile does not
				// block other rehashes.
				await WaitForNewProfile();
				HasToWaitForNewProfile = false;
			}

			// Only allow one rehash at a time to prevent old data to be written
			// if a rehash is already in progress. This prevents e.g. when a wifi
			// drops and immediately comes back on Android, the OnLine notification
			// got two different rehashes which ended up overwriting the latest data
			// with an old data.
			await _rehashSync.WaitAsync();

			// The early return after a failure still passes through finally, so the semaphore is
			// always released.
			try
			{
				var timer = new System.Diagnostics.Stopwatch();
				timer.Start();

				OnRehashing(e);

				Project project;
				try
				{
					var projects = await Token.GetProjectsAsync(SiteId);

					project = SelectProject(projects);
					if (project == null)
						throw new Exception("Project not found");

					// This client is separate from the shared one and is always built from the
					// current token's host.
					var wc = new WebClient(Token.Hostname, null, false, null, Logger);
					// Details are fetched only when the project arrived without controller
					// objects.
					if (project.ControllerObjects.Count == 0)
						await wc.GetProjectDetailsAsync(Token, project);
				}
				catch (Exception exception)
				{
					OnRehashingFailed(e, exception);
					return;
				}

				// Project is replaced only after the fetch succeeded. On failure the previous
				// project stays in place.
				Project = project;
				await ProjectSpecificRehash();

				OnRehashingCompleted(e);

				timer.Stop();

				Telemetry.Write(new Telemetry
				{
					TelemetryType = TelemetryType.Event,
					Title = "RehashingProject",
					ComponentName = Token.ClientType,
					ApplicationVersion = GetType().GetTypeInfo().Assembly.GetName().Version.ToString(),
					SeverityLevel = TraceSeverityLevel.Information,
					Metrics = new Dictionary<string, double>()
					{
						{ "Duratrion", timer.ElapsedMilliseconds }
					},
					Properties = new Dictionary<string, string>()
					{
						{ "Project name", Project.Name },
						{ "Project Id", Project.Id.ToString() },
						{ "Operation Id", e.OperationId }
					}
				});
			}
			finally
			{
				// Release sync no matter what and whether exception or not
				_rehashSync.Release();
			}
		}

		// Waits for the new profile to get downloaded
		private async Task WaitForNewProfile()
		{
			// Cancels any earlier waiter so that only the newest wait is pending and
			// NewProfileAsync ends that one.
			_newProfileCancellationToken?.Cancel();
			_newProfileCancellationToken = new CancellationTokenSource();

			try
			{
				// Waits at most 300000 ms, which is 5 minutes. NewProfileAsync cancelling the
				// token ends the wait sooner.
				await Task.Delay(300000, _newProfileCancellationToken.Token);
			}
			catch (Exception)
			{
				// Waiting ends when the new profile has arrived
			}
		}

		public int GetDaysToExpiryForSelectedProject()
		{
			if (Project?.Controller != null)
			{
				// Explicitly allow zero (returning -1 would require extra
				// case for handling "license" page for "SitePass" message)
				var daysToLiceneExpiryLeft = (int)((Project.Controller.LicenseExpireTimeLocal -
					DateTime.Now)?.TotalDays ?? 0);

				// An expired licence is reported as 0. -1 is returned only when there is no
				// controller.
				return daysToLiceneExpiryLeft >= 0 ? daysToLiceneExpiryLeft : 0;
			}

			return -1;
		}

		protected virtual void OnRehashing(ProjectModifiedEventArgs e)
		{
			Rehashing?.Invoke(this, e);
		}

		protected virtual void OnRehashingCompleted(ProjectModifiedEventArgs e)
		{
			// FirstRehashingCompleted fires once per instance, before the regular
			// RehashingCompleted.
			if (!_hasRehashedBefore)
			{
				_hasRehashedBefore = true;
				FirstRehashingCompleted?.Invoke(this, e);
			}

			RehashingCompleted?.Invoke(this, e);
		}

		protected virtual void OnRehashingFailed(ProjectModifiedEventArgs e, Exception exception)
		{
			RehashingFailed?.Invoke(this, new RehashingFailedEventArgs(e, exception));
		}

		public void SignalProjectModified(ProjectModifiedEventArgs e)
		{
			// Static-style signals are raised with a null sender.
			ProjectModified?.Invoke(null, e);
		}

		public void SignalSubscriptionExpired(SubscriptionExpiredEventArgs e)
		{
			SubscriptionExpired?.Invoke(null, e);
		}

		public void SignalClientDeviceConfigModified(string operationId)
		{
			ClientDeviceConfigModified?.Invoke(null, EventArgs.Empty);

			Telemetry.Write(new Telemetry
			{
				TelemetryType = TelemetryType.Event,
				Title = "ClientDeviceConfigModified",
				ComponentName = Token?.ClientType,
				ApplicationVersion = GetType().GetTypeInfo().Assembly.GetName().Version.ToString(),
				SeverityLevel = TraceSeverityLevel.Information,
				Properties = new Dictionary<string, string>()
					{
						{ "Project name", Project?.Name },
						{ "Project Id", Project?.Id.ToString() },
						{ "Operation Id", operationId }
					}
			});
		}

		public void SignalClientDeviceZoneModified(ZoneModifiedEventArgs e)
		{
			ClientDeviceZoneModified?.Invoke(null, e);

			Telemetry.Write(new Telemetry
			{
				TelemetryType = TelemetryType.Event,
				Title = "DeviceZoneModified",
				ComponentName = Token.ClientType,
				ApplicationVersion = GetType().GetTypeInfo().Assembly.GetName().Version.ToString(),
				SeverityLevel = TraceSeverityLevel.Information,
				Properties = new Dictionary<string, string>()
					{
						{ "Zone Id", e.ZoneId.ToString() },
						{ "ModifiedtimeUtc", e.TimeStamp.ToString() },
						{ "ZoneChangeType", e.ZoneChangeType.ToString() },
						{ "Operation Id", e.OperationId }
					}
			});
		}

		/// DevicesUpdateView items for reports view (Battery and Power)
		public Dictionary<string, List<DeviceItem>> GetDevicesForStatusReport()
		{
			// Fixes "now" once so that every date formatted in this report is compared against the
			// same instant.
			DateNow = DateTime.UtcNow;
			var items = new Dictionary<string, List<DeviceItem>>();
			var projectsZones = Global.Project.Zones.Where(z => z.Value.IsVisible)
							  .OrderBy(z => z.Value.DisplaySortOrder).ToList();
			var devices = GetDevicesResponse.FromJson(Global.Project?.DevicesSerialization);

			var combinedDevicesList = new List<DeviceItem>();

			// Get all devices known by the controller and order by name
			var acceptedTech = new DeviceTech[]
			{
				DeviceTech.XComfort, DeviceTech.ZWave, DeviceTech.ZigBee
			};

			// Only the accepted technologies are listed. Devices whose names start with "Gr:" are
			// left out.
			foreach (var d in devices.Devices
				.Where(d => acceptedTech.Contains(d.Tech) &&
								 !d.Name.StartsWith("Gr:", StringComparison.OrdinalIgnoreCase) &&
								 !(d.Tech == DeviceTech.Lux && d.Type == DeviceType.TwelveChannel)).ToList())
			{
				// Devices in hidden zones or in zones unknown to the project are skipped.
				var vZone = projectsZones.FindIndex(z => z.Key == d.ZoneId);

				if (vZone == -1) continue;

				var zone = projectsZones[vZone];
				combinedDevicesList.Add(new DeviceItem
				{
					DeviceName = d.Name,
					Serial = d.Serial,
					Tech = d.Tech,
					DeviceType = d.Type,
					Zone = zone.Value,
					ZoneName = zone.Value.Name,
					BatteryPercent = d.BatteryPercent,
					LastContactTimeUtcFormatted = MakeDateTimeFormat(d.LastContactTimeUtc),
					LastContactTimeUtc = d.LastContactTimeUtc
				});
			}

			var objectsWithOutSerial = combinedDevicesList.Where(d => string.IsNullOrEmpty(d.Serial)).ToList();
			// One physical device can show up as several entries sharing a serial. Grouping
			// reduces each serial to a few report rows.
			var objectsSerialGroup = combinedDevicesList.Where(d => !string.IsNullOrEmpty(d.Serial)).GroupBy(g => g.Serial).ToList();
			var finalObjectListGroup = new List<DeviceItem>();

			foreach (var deviceGroup in objectsSerialGroup)
			{
				// A thermostat takes the place of every temperature sensor with the same serial
				// and is shown under a fixed name.
				var thermostat = deviceGroup.FirstOrDefault(g => g.DeviceType == DeviceType.Thermostat);

				if (thermostat != null)
				{
					thermostat.IsCombined = false;
					thermostat.DeviceName = "Room controller";
					finalObjectListGroup.Add(thermostat);
				}

				if (thermostat == null)
				{
					var tempSensors = deviceGroup.Where(g => g.DeviceType == DeviceType.TempSensor).ToList();
					var tempSensor = tempSensors.FirstOrDefault();

					if (tempSensors.Count == 1)
					{
						finalObjectListGroup.Add(tempSensor);
					}
					else if (tempSensors.Count > 1)
					{
						// Several sensors on one serial become a single row. Names and zones are
						// joined with " | ", and battery and contact time are taken from the first
						// sensor.
						finalObjectListGroup.Add(new DeviceItem
						{
							IsCombined = true,
							DeviceType = tempSensor.DeviceType,
							Serial = tempSensor.Serial,
							Tech = tempSensor.Tech,
							DeviceName = string.Join(" | ", tempSensors.Select(d => d.DeviceName)),
							ZoneName = string.Join(" | ", tempSensors.Select(d => d.ZoneName)),
							LastContactTimeUtc = tempSensor.LastContactTimeUtc,
							LastContactTimeUtcFormatted = MakeDateTimeFormat(tempSensor.LastContactTimeUtc),
							BatteryPercent = tempSensor.BatteryPercent
						});
					}
				}

				// At most one further entry per serial is added, and switches are never added on
				// their own.
				var anyDevice = deviceGroup.FirstOrDefault(g => g.DeviceType != DeviceType.Switch && g.DeviceType != DeviceType.TempSensor &&
					 g.DeviceType != DeviceType.Thermostat);

				if (anyDevice != null) finalObjectListGroup.Add(anyDevice);
			}

			// Entries without a serial are kept as they are and never merged.
			finalObjectListGroup.AddRange(objectsWithOutSerial);

			// Items with a known battery level come first, lowest level first, so the weakest
			// batteries lead the list.
			finalObjectListGroup = finalObjectListGroup.OrderByDescending(d => d.BatteryPercent.HasValue)
														   .ThenBy(d => d.BatteryPercent).ToList();

			// Devices with no last contact time appear in neither list.
			items.Add("battery", finalObjectListGroup.Where(d => d.BatteryPercent.HasValue && d.LastContactTimeUtc.HasValue).ToList());

			// Mains-powered devices are sorted by most recent contact first.
			items.Add("power", finalObjectListGroup
				.Where(d => !d.BatteryPercent.HasValue && d.LastContactTimeUtc.HasValue)
				.OrderByDescending(d => d.LastContactTimeUtc).ToList());

			return items;
		}

		public string MakeDateTimeFormat(DateTime? datetime)
		{
			if (!datetime.HasValue) return string.Empty;

			string dateTimeFormat = "HH:mm dd.MM.yyyy";
			// Compared against UTC now. For example, a time on the same day gives "14:05", the
			// same year gives "14:05 03.02", and otherwise "14:05 03.02.2023". Returns an empty
			// string for null.
			if (datetime.Value.Year == DateNow.Year)
				dateTimeFormat = datetime.Value.DayOfYear == DateNow.DayOfYear ? "HH:mm" : "HH:mm dd.MM";

			return datetime?.ToString(dateTimeFormat, _culture.DateTimeFormat);
		}
	}


	/// <summary>
	/// One row of the battery or power status report. It can stand for several entries that share a
	/// serial when IsCombined is set.
	/// </summary>
	public class DeviceItem
	{
		public bool IsCombined { get; set; }
		public int ZoneLevel { get; set; }
		public string DeviceName { get; set; }
		public string ZoneName { get; set; }
		public Zone Zone { get; set; }
		public DeviceType DeviceType { get; internal set; }
		public int? BatteryPercent { get; internal set; }
		public string LastContactTimeUtcFormatted { get; internal set; }
		public string Serial { get; internal set; }
		public DeviceTech Tech { get; internal set; }
		public DateTime? LastContactTimeUtc { get; internal set; }
	}
}
