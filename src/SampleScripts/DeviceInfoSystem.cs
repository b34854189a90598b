/*
 * Holds the device identifier and the app version, both read from Unity when the system is
 * created. Each setter stores the new value and logs a warning that contains it.
 */
using UnityEngine;
using SC.App;
using SC.Basic.Logging;

namespace Assets.Target.App.Game.Systems.Device
{
	class DeviceInfoSystem : BaseSystem
	{
		private string mDeviceID = SystemInfo.deviceUniqueIdentifier;
		private string mAppVersion = Application.version;

		public DeviceInfoSystem (SystemManager systemMgr) : base(systemMgr)
		{
		}

		public string DeviceID {
			get { return mDeviceID; }
			set {
				mDeviceID = value;
				// The warning does not block the change, because the value has already been
				// stored.
				SCLogger.LogWarning("User token cannot be set in production mode:{0}", value);

			}
		}

		public string AppVersion {
			get { return mAppVersion; }
			set { 
				mAppVersion = value;
				SCLogger.LogWarning("App version cannot be set in production mode:{0}", value);
			}
		}
	}
}
