/*
 * Stores the user's profile, SIP device settings, theme, zone state and per-project flags and
 * favourite tiles in one Android shared-preferences file. No value is kept in fields: each getter
 * reads through the preferences object, and each setter opens an editor, applies its changes and
 * commits. Per-project values use a key made of a base name, a colon and the caller's project
 * prefix. Profile strings are written by key name through SaveString and read back by position
 * through _profileKeys. When a key is absent, getters return null, an empty string, zero or false,
 * depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using Veltelio;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
	public class ProfilePreferences
	{
		/// <summary>
		/// Set once in the constructor; every member reads and writes through it.
		/// </summary>
		ISharedPreferences prefs;
		private const string favoriteTilesKey = "FavoriteTiles";
		/// <summary>
		/// Combined with the project prefix as "IsFavoriteTilesModified:" plus the prefix, so each
		/// project keeps its own flag.
		/// </summary>
		private const string isFavoriteTilesModifiedKey = "IsFavoriteTilesModified";
		private const string isShowUpdatedScreenKey = "IsShowUpdatedScreen";
		private const string isAwaitingRehashKey = "IsAwaitingRehash";
		private const string isZoneModeKey = "IsZoneMode";
		private const string lastZoneIdKey = "LastZoneId";

		/// <summary>
		/// These three are also the first three entries of _profileKeys, so Name and
		/// RetrieveString(0) read the same stored value.
		/// </summary>
		private const string nameKey = "NameKey";
		private const string emailAddressKey = "EmailAddressKey";
		private const string phoneNumberKey = "PhoneNumberKey";

		private const string supportTicketsCountKey = "SupportTicketsCount";
		/// <summary>
		/// UserId has no setter in this class; SaveString with the same literal name writes this
		/// key, and RemoveProfileData clears it.
		/// </summary>
		private const string userIdKey = "UserIdKey";

		/// <summary>
		/// The five SIP keys are written together by SaveSipDevice and removed together by
		/// RemoveSipData; RemoveProfileData leaves them in place.
		/// </summary>
		private const string SipDeviceNameKey = "SipDeviceName";
		private const string SipDeviceSecretKey = "SipDeviceSecret";
		private const string SipServerHostKey = "SipServerHost";
		private const string SipServerPortKey = "SipServerPort";
		private const string SipServerTransportKey = "SipServerTransport";

		/// <summary>
		/// Removed by RemoveProfileData; no method in this class reads or writes it otherwise.
		/// </summary>
		public string passwordKey = "PasswordKey";
		string subscriptionKey = "SubscriptionKey";

		/// <summary>
		/// Order is the index used by RetrieveString(int) and the profile screen: 0 name, 1 email,
		/// 2 phone, 3 address, 4 zip, 5 postal area, 6 country, 7 language, 8 user name.
		/// </summary>
		public List<string> _profileKeys = new List<string>() {
			nameKey,
			emailAddressKey,
			phoneNumberKey,
			"AddressLine1Key",
			"PostalCodeKey",
			"PostalAreaKey",
			"CountryKey",
			"LanguageCodeKey",
			"UserNameKey"
		};

		/// <summary>
		/// The indexes of _profileKeys that the subscription screen reads; Count is their number.
		/// </summary>
		public enum UserInfoOrder
		{
			Name = 0,
			Email = 1,
			/// <summary>
			/// Skips index 2, which is the phone slot in _profileKeys.
			/// </summary>
			Address = 3,
			Zip = 4,
			City = 5,
			Country = 6,
			/// <summary>
			/// Equals the nine entries of _profileKeys, not the six named members above it.
			/// </summary>
			Count = 9
		}

		/// <summary>
		/// Public key names that callers can pass to SaveString or RetrieveString(string); only
		/// ThemeVersion is used inside this class, as the key for the theme.
		/// </summary>
		public string SchemaVersion = "SchemaVersion";
		public string ThemeVersion = "ThemeVersion";
		public string LastServer = "LastServer";
		public string LastSite = "LastSite";

		public ProfilePreferences()
		{
			// All values share one private preferences file; every write below commits
			// synchronously.
			prefs = Application.Context.GetSharedPreferences("VeltelioProfile", FileCreationMode.Private);
		}

		public bool IsZoneMode
		{
			get
			{
				return prefs.GetBoolean(isZoneModeKey, false);
			}
			set
			{
				ISharedPreferencesEditor prefEditor = prefs.Edit();
				prefEditor.PutBoolean(isZoneModeKey, value);
				prefEditor.Commit();
			}
		}

		/// <summary>
		/// Returns null when unset, unlike RetrieveString, which returns an empty string.
		/// </summary>
		public string UserId
		{
			get
			{
				return prefs.GetString(userIdKey, null);
			}
		}

		public string Name
		{
			get
			{
				return prefs.GetString(nameKey, null);
			}
		}

		public string EmailAddress
		{
			get
			{
				return prefs.GetString(emailAddressKey, null);
			}
		}

		public string PhoneNumber
		{
			get
			{
				return prefs.GetString(phoneNumberKey, null);
			}
		}

		/// <summary>
		/// Reads 0 when nothing is stored; RemoveProfileData deletes the key, which brings it back
		/// to 0.
		/// </summary>
		public int SupportTicketsCount
		{
			get
			{
				return prefs.GetInt(supportTicketsCountKey, 0);
			}
			set
			{
				ISharedPreferencesEditor prefEditor = prefs.Edit();
				prefEditor.PutInt(supportTicketsCountKey, value);
				prefEditor.Commit();
			}
		}

		/// <summary>
		/// Stores the enum's integer value, which RetrieveTheme casts back.
		/// </summary>
		public void SaveTheme(ThemeColor themeColor)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.PutInt(ThemeVersion, (int)themeColor);
			prefEditor.Commit();
		}

		public ThemeColor RetrieveTheme()
		{
			// A missing theme, stored as -1 by default, maps to enum value 0.
			var intColor = prefs.GetInt(ThemeVersion, -1);
			if (intColor == -1)
			{
				intColor = 0;
			}
			return (ThemeColor)intColor;
		}

		/// <summary>
		/// Accepts any key name, including those outside _profileKeys; each call is its own commit.
		/// </summary>
		public void SaveString(string title, string value)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.PutString(title, value);
			prefEditor.Commit();
		}

		public string RetrieveString(int titleId)
		{
			// Throws when titleId is outside 0..8; missing keys give an empty string, not null.
			return prefs.GetString(_profileKeys[titleId], "");
		}

		public string RetrieveString(string title)
		{
			return prefs.GetString(title, "");
		}

		/// <summary>
		/// Commits only when the stored value is non-empty, so a missing key or an already empty
		/// string leaves the file untouched.
		/// </summary>
		public void RemoveString(string title)
		{
			var s = prefs.GetString(title, "");
			if (!string.IsNullOrEmpty(s))
			{
				ISharedPreferencesEditor prefEditor = prefs.Edit();
				prefEditor.Remove(title);
				prefEditor.Commit();
			}
		}

		/// <summary>
		/// Stores the string exactly as given, without parsing it; GetSubscriptions returns it
		/// unchanged or "" when absent.
		/// </summary>
		public void SaveSubscriptions(string subscriptions)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.PutString(subscriptionKey, subscriptions);
			prefEditor.Commit();
		}

		public string GetSubscriptions()
		{
			return prefs.GetString(subscriptionKey, "");
		}

		/// <summary>
		/// Also called by RemoveProfileData after its own commit.
		/// </summary>
		public void RemoveSubscriptions()
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.Remove(subscriptionKey);
			prefEditor.Commit();
		}

		/// <summary>
		/// Clears profile, password, user id, zone and ticket count in one commit; subscriptions
		/// are removed in a second commit.
		/// </summary>
		public void RemoveProfileData()
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			_profileKeys.ForEach(s => prefEditor.Remove(s));
			prefEditor.Remove(passwordKey);
			prefEditor.Remove(userIdKey);
			prefEditor.Remove(lastZoneIdKey);
			prefEditor.Remove(isZoneModeKey);
			prefEditor.Remove(supportTicketsCountKey);
			prefEditor.Commit();
			RemoveSubscriptions();
		}

		/// <summary>
		/// Reads through RetrieveString(string), so an absent key arrives as "" and fails the
		/// emptiness checks below; the port stays a string and is never parsed.
		/// </summary>
		public SipDevice GetSipDevice()
		{
			var deviceName = RetrieveString(SipDeviceNameKey);
			var deviceSecret = RetrieveString(SipDeviceSecretKey);
			var serverHost = RetrieveString(SipServerHostKey);
			var serverPort = RetrieveString(SipServerPortKey);
			// Falls back to Udp when the stored transport is empty or not a valid name.
			SipTransport transport = SipTransport.Udp;
			if (Enum.TryParse(RetrieveString(SipServerTransportKey), out SipTransport parsedTransport))
			{
				transport = parsedTransport;
			}

			// A device is returned only when all four strings are non-empty; otherwise null.
			if (!string.IsNullOrEmpty(deviceName) &&
				!string.IsNullOrEmpty(deviceSecret) &&
				!string.IsNullOrEmpty(serverHost) &&
				!string.IsNullOrEmpty(serverPort))
			{
				return new SipDevice(deviceName, deviceSecret, serverHost, serverPort, transport);
			}

			return null;
		}

		/// <summary>
		/// Passing null writes null values, which GetSipDevice reads back as empty, so no device is
		/// found.
		/// </summary>
		public void SaveSipDevice(SipDevice device)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.PutString(SipDeviceNameKey, device?.DeviceName);
			prefEditor.PutString(SipDeviceSecretKey, device?.DeviceSecret);
			prefEditor.PutString(SipServerHostKey, device?.SipServerHost);
			prefEditor.PutString(SipServerPortKey, device?.SipServerPort);
			// Stores the enum name, for example "Udp", which Enum.TryParse in GetSipDevice turns
			// back into the value; a null device makes the whole expression null.
			prefEditor.PutString(SipServerTransportKey, device?.Transport.ToString());
			prefEditor.Commit();
		}

		/// <summary>
		/// True exactly when GetSipDevice would build a device, which needs all four strings to be
		/// non-empty.
		/// </summary>
		public bool IsSipDeviceExists()
		{
			return GetSipDevice() != null;
		}

		/// <summary>
		/// Clears all five SIP keys in one commit, so no partial device can remain between
		/// removals.
		/// </summary>
		public void RemoveSipData()
		{
			var keys = new List<string>();
			keys.Add(SipDeviceNameKey);
			keys.Add(SipDeviceSecretKey);
			keys.Add(SipServerHostKey);
			keys.Add(SipServerPortKey);
			keys.Add(SipServerTransportKey);
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			keys.ForEach(s => prefEditor.Remove(s));
			prefEditor.Commit();
		}

		public List<Tile> GetFavoriteTiles(string projectPrefixKey)
		{
			// Favourites are stored per project under "FavoriteTiles:" plus the prefix.
			string favoriteTilesString = prefs.GetString($"{favoriteTilesKey}:{projectPrefixKey}", null);
			List<Tile> favoriteTiles = null;
			if (string.IsNullOrEmpty(favoriteTilesString))
			{
				// Without stored favourites the list defaults to a single MacroTile.
				favoriteTiles = new List<Tile>() { new MacroTile() };
			}
			else
			{
				// A stored "[]" deserializes to an empty list, not to the default MacroTile list,
				// because only a null or empty string takes the default path.
				favoriteTiles = JsonConvert.DeserializeObject<List<Tile>>(favoriteTilesString);
			}
			return favoriteTiles;
		}

		public void SaveFavoriteTiles(List<Tile> tiles, string projectPrefixKey)
		{
			// Ignore skips any property that would point back to an object already being written,
			// instead of throwing on the loop.
			string jsonstring = JsonConvert.SerializeObject(tiles, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.PutString($"{favoriteTilesKey}:{projectPrefixKey}", jsonstring);
			// Saving tiles marks them modified in the same commit, so the two values cannot
			// disagree.
			SaveIsFavoriteTilesModifiedInternal(prefEditor, true, projectPrefixKey);
			prefEditor.Commit();
		}

		public bool IsFavoriteTilesModified(string projectPrefixKey)
		{
			return prefs.GetBoolean($"{isFavoriteTilesModifiedKey}:{projectPrefixKey}", false);
		}

		private static void SaveIsFavoriteTilesModifiedInternal(ISharedPreferencesEditor prefEditor, bool value, string projectPrefixKey)
		{
			// False removes the key rather than storing false; reads default to false either way.
			if (value)
			{
				prefEditor.PutBoolean($"{isFavoriteTilesModifiedKey}:{projectPrefixKey}", value);
			}
			else
			{
				prefEditor.Remove($"{isFavoriteTilesModifiedKey}:{projectPrefixKey}");
			}
		}

		/// <summary>
		/// Standalone form of the internal helper; it opens its own editor and commits just this
		/// flag.
		/// </summary>
		public void SaveIsFavoriteTilesModified(bool value, string projectPrefixKey)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			SaveIsFavoriteTilesModifiedInternal(prefEditor, value, projectPrefixKey);
			prefEditor.Commit();
		}

		public bool IsShowUpdatedScreen(string projectPrefixKey)
		{
			return prefs.GetBoolean($"{isShowUpdatedScreenKey}:{projectPrefixKey}", false);
		}

		/// <summary>
		/// Same pattern as the modified flag: true is stored, and false removes the key, which
		/// reads back as false.
		/// </summary>
		public void SaveIsShowUpdatedScreen(bool value, string projectPrefixKey)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			if (value)
			{
				prefEditor.PutBoolean($"{isShowUpdatedScreenKey}:{projectPrefixKey}", value);
			}
			else
			{
				prefEditor.Remove($"{isShowUpdatedScreenKey}:{projectPrefixKey}");
			}
			prefEditor.Commit();
		}

		public bool IsAwaitingRehash(string projectPrefixKey)
		{
			return prefs.GetBoolean($"{isAwaitingRehashKey}:{projectPrefixKey}", false);
		}

		/// <summary>
		/// True stores the per-project flag and false deletes it; IsAwaitingRehash returns false in
		/// both the deleted and the never-set case.
		/// </summary>
		public void SaveIsAwaitingRehash(bool value, string projectPrefixKey)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			if (value)
			{
				prefEditor.PutBoolean($"{isAwaitingRehashKey}:{projectPrefixKey}", value);
			}
			else
			{
				prefEditor.Remove($"{isAwaitingRehashKey}:{projectPrefixKey}");
			}
			prefEditor.Commit();
		}

		/// <summary>
		/// Returns null when unset; RemoveLastZoneId and RemoveProfileData both delete this key.
		/// </summary>
		public string GetLastZoneId()
		{
			return prefs.GetString(lastZoneIdKey, null);
		}

		public void SaveLastZoneId(string value)
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.PutString(lastZoneIdKey, value);
			prefEditor.Commit();
		}

		public void RemoveLastZoneId()
		{
			ISharedPreferencesEditor prefEditor = prefs.Edit();
			prefEditor.Remove(lastZoneIdKey);
			prefEditor.Commit();
		}
	}
}
