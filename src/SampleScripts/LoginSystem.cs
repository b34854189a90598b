/*
 * Drives the startup screen. ShowLoading resets the readiness flags, opens the loading window,
 * starts asset bundle preloading and sends the "ul" login request with device details. Bundle
 * callbacks report progress and set the preload flag at 100%. The login callback checks for forced
 * and suggested upgrades, then copies user fields, maps and roles into the session. OnUpdate pumps
 * the preloader and, once all three flags are true, shows the lobby and dismisses this system.
 */
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using Target.App.Game.SCGenerated;
using SC.Sync;
using SC.App;
using SC.Basic.Logging;
using SC.Basic.Json;
using SC.UnityExtention;
using Assets.Target.App.Game.Systems.Device;
using Assets.Target.App.Game.Systems.Net;
using Assets.Target.App.Game.Systems.Session;
using Assets.Target.App.Game.Systems.GameLobby;
using Target.App.Game.Views;
using Assets.Target.App.Game.Controllors;



namespace Assets.Target.App.Game.Systems.Login
{
	class LoginSystem : BaseSystem
	{
		/// <summary>
		/// OnUpdate polls these three flags, and the lobby opens only when all of them are true.
		/// </summary>
		private bool mPreloadPassed;
		private bool mUpgradeCheckPassed;
		private bool mLoginPassed;

		private LoadingWindow mLoadingWindow;

		public LoginSystem (SystemManager systemMgr) : base(systemMgr)
		{}

		/// <summary>
		/// Closes the loading window if one is open and clears the reference.
		/// </summary>
		protected override void OnUnloaded() {
			base.OnUnloaded ();

			if (mLoadingWindow != null) {
				mLoadingWindow.Close ();
				mLoadingWindow = null;
			}
		}

		protected override void OnUpdate(float delta) {
			base.OnUpdate (delta);

			// The preloader is advanced from here on each update of this system.
			AssetBundlePreloader.singleton.Update ();

			if (mLoginPassed && mPreloadPassed && mUpgradeCheckPassed) {
				var gameLobbySys = Manager.Acquire<GameLobbySystem> ();
				gameLobbySys.ShowLobby ();
				Dismiss ();
			}
		}


		public void ShowLoading() {
			mLoginPassed = false;
			mPreloadPassed = false;
			// The upgrade check does not gate the lobby: this flag starts true, and a forced
			// upgrade blocks through mLoginPassed instead.
			mUpgradeCheckPassed = true;

			mLoadingWindow = CreateView<LoadingWindow> ();

			// Bundle loading starts before the login request is built, so the two proceed side by
			// side.
			doLoadBundles ();

			NetSystem netSys = Manager.Acquire<NetSystem> ();
			DeviceInfoSystem deviceInfoSys = Manager.Acquire<DeviceInfoSystem> ();

			// The name "ul" becomes the "cmd" field when the request is sealed.
			HttpRequest request = netSys.HTTP.Request ("ul");
			mLoadingWindow.SetVersion (deviceInfoSys.AppVersion);
			request.Params ["deviceId"] = deviceInfoSys.DeviceID;
			request.Params ["blv"] = SyncConfig.SYNC_CLIENT_VERSION;

			// Device info pairs are written after deviceId and blv, so a pair with the same key
			// overwrites them.
			foreach (var pair in DeviceExtension.GetDeviceInfo()) {
				request.Params [pair.Key] = pair.Value;
			}

			// A failed or blocked login leaves mLoginPassed false and the loading screen up, and
			// nothing here retries.
			request.AsObservable ().Subscribe (response => {
				mLoginPassed = onHandleLoginResponse (response);
			});
		}

		private void doLoadBundles() {		
			AssetBundlePreloader.singleton.AssetBundleLoadedEvent += onAssetBundleLoaded;
			AssetBundlePreloader.singleton.BeginLoad ();
		}

		private void onAssetBundleLoaded(AssetBundlePreloader preloader, SC.Basic.BundleResource.ManifestType type, string bundleName) {
			// Float division gives the loaded fraction: 3 of 12 bundles gives 0.25, and preloading
			// passes only at 12 of 12.
			float progress = (float)preloader.LoadedCount / preloader.Count;

			if (progress >= 1f) {
				mPreloadPassed = true;
			}

			mLoadingWindow.SetProgressValue (progress);
		}

		private void onBlockWithForceUpgrade(string url) {
			showAlert (string.Format ("A new version is required to play. Please upgrade: {0}", url));
		}

		private void onSuggestUpgrade(string url) {
			showAlert (string.Format ("A new version is available: {0}", url));
		}

		/// <summary>
		/// Alerts have a single positive "OK" button and a null callback.
		/// </summary>
		private void showAlert(string text) {
			AlertWindow alert = CreateView<AlertWindow> ();
			alert.SetButtonText (AlertWindow.AlertButton.Positive, "OK");
			alert.ShowAlert (text, null);
		}

		/// <summary>
		/// Looks only at the first element of the "rs" array and returns its "url" when its
		/// "force_update" is true and the url is non-empty. For example, rs = [{force_update: true,
		/// url: "u"}] yields "u", while a missing or empty rs yields null.
		/// </summary>
		private string handleForceUpgrade(JSONObject data) {
			JSONObject info = data.GetField ("rs");
			if (info != null && info.IsArray && info.list.Count > 0) {
				JSONObject first = info [0];
				if(first == null) {
					return null;
				}

				bool shouldUpgrade = first ["force_update"].ValueAsBool ();
				if (shouldUpgrade == false) {
					return null;
				}

				string upgradeUrl = first ["url"].ValueAsString ();
				if (!string.IsNullOrEmpty (upgradeUrl)) {
					return upgradeUrl;
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike the forced check, this reads "tip_update" and "url" from the top level of the
		/// response.
		/// </summary>
		private string handleTipsUpgrade(JSONObject data) {
			JSONObject field = data.GetField ("tip_update");
			JSONObject urlField = data.GetField ("url");
			if (field != null && urlField != null && field.ValueAsBool ()) {
				string upgradeUrl = urlField.ValueAsString ();
				if (!string.IsNullOrEmpty (upgradeUrl) ) {
					return upgradeUrl;
				}
			}

			return null;
		}

		private bool onHandleLoginResponse(HttpResponse response) {
			// An error state, a missing body or an empty body fails the login without showing any
			// alert.
			if (response.State == HttpResponse.StateType.Error || response.Data == null || response.Data.Count == 0) {
				return false;
			}

			string url = handleForceUpgrade (response.Data);
			// A forced upgrade shows an alert and fails the login, which keeps the lobby closed.
			if (! string.IsNullOrEmpty (url)) {
				onBlockWithForceUpgrade (url);
				return false;
			}
				
			url = handleTipsUpgrade (response.Data);
			// A suggested upgrade only shows an alert, and the login goes on.
			if(! string.IsNullOrEmpty (url)) {
				onSuggestUpgrade (url);
			}

			onHandleUserData (response);

			return true;
		}

		private static UserSession.UserMap handleUserMap (JSONObject itemData) {
			UserSession.UserMap m = new UserSession.UserMap ();			

			// Each field is optional, so an absent key keeps the UserMap default. Numbers are read
			// as float and cast, so 2.9 becomes 2.
			JSONObject uidObj = itemData ["uid"];
			if (uidObj != null) {
				m.Uid = (int)uidObj.ValueAsFloat ();
			}

			JSONObject posObj = itemData ["pos"];
			if (posObj != null) {
				m.Pos = (short)posObj.ValueAsFloat ();
			}

			JSONObject mapidObj = itemData ["mapid"];
			if (mapidObj != null) {
				m.Mapid = (int)mapidObj.ValueAsFloat ();
			}

			JSONObject endTimeObj = itemData ["end_time"];
			if (endTimeObj != null) {
				m.EndTime = endTimeObj.ValueAsLong ();
			}

			JSONObject maxScoreObj = itemData ["max_score"];
			if (maxScoreObj != null) {
				m.MaxScore = maxScoreObj.ValueAsFloat ();
			}

			JSONObject scoreObj = itemData ["score"];
			if (scoreObj != null) {
				m.Score = scoreObj.ValueAsFloat ();
			}

			return m;
		}

		/// <summary>
		/// This is internal static so that UnpackBoxModule parses role rewards the same way.
		/// </summary>
		internal static UserSession.UserRole handleUserRole(JSONObject data) {
			UserSession.UserRole r = new UserSession.UserRole ();

			JSONObject idObj = data ["id"];
			if (idObj != null) {
				r.Id = (int)idObj.ValueAsFloat ();
			}

			JSONObject uidObj = data ["uid"];
			if (uidObj != null) {
				r.Uid = (int)uidObj.ValueAsFloat ();
			}

			JSONObject roleidObj = data ["roleid"];
			if (roleidObj != null) {
				r.Roleid = (int)roleidObj.ValueAsFloat ();
			}	

			JSONObject attackLevelObj = data ["attack_level"];
			if (attackLevelObj != null) {
				r.AttackLevel = (int)attackLevelObj.ValueAsFloat ();
			}	

			JSONObject lifeLevelObj = data ["life_level"];
			if (lifeLevelObj != null) {
				r.LifeLevel = (int)lifeLevelObj.ValueAsFloat ();
			}	

			JSONObject powerLevelObj = data ["power_level"];
			if (powerLevelObj != null) {
				r.PowerLevel = (int)powerLevelObj.ValueAsFloat ();
			}	

			JSONObject createTimeObj = data ["create_time"];
			if (createTimeObj != null) {
				r.CreateTime = createTimeObj.ValueAsLong ();
			}	

			JSONObject updateTimeObj = data ["update_time"];
			if (updateTimeObj != null) {
				r.UpdateTime = updateTimeObj.ValueAsLong ();
			}	

			return r;
		}

		private void onHandleUserData(HttpResponse response) {
			SessionSystem sessionSys = Manager.Acquire<SessionSystem> ();

			JSONObject uidObj = response.Data.GetField ("uid");
			// Top-level fields are copied only when present and typed as JSON strings; numeric
			// JSON values for these keys are ignored.
			if (uidObj != null && uidObj.IsString) {
				sessionSys.User.UserID = uidObj.ValueAsLong ();
			}			

			JSONObject nicknameObj = response.Data.GetField ("nickname");
			if (nicknameObj != null && nicknameObj.IsString) {
				sessionSys.User.Nickname = nicknameObj.ValueAsString ();
			}

			JSONObject pointsObj = response.Data.GetField ("points");
			if (pointsObj != null && pointsObj.IsString) {
				sessionSys.User.Points = pointsObj.ValueAsLong ();
			}

			JSONObject tutorialStageObj = response.Data.GetField ("tutorialstage");
			if (tutorialStageObj != null && tutorialStageObj.IsString) {
				sessionSys.User.TutorialStage = (int)tutorialStageObj.ValueAsFloat ();
			}

			JSONObject regtimeObj = response.Data.GetField ("reg_time");
			if (regtimeObj != null && regtimeObj.IsString) {
				sessionSys.User.Regtime = regtimeObj.ValueAsLong ();
			}

			JSONObject scoreObj = response.Data.GetField ("score");
			if (scoreObj != null && scoreObj.IsString) {
				sessionSys.User.Score = scoreObj.ValueAsFloat ();
			}

			JSONObject rainbowObj = response.Data.GetField ("rainbow");
			if (rainbowObj != null && rainbowObj.IsString) {
				sessionSys.User.Rainbow = rainbowObj.ValueAsFloat ();
			}
				
			JSONObject userMaps = response.Data.GetField ("user_maps");
			// Maps are cleared and rebuilt keyed by Mapid, so a later entry with the same Mapid
			// replaces an earlier one.
			sessionSys.User.UserMaps.Clear ();
			for (int i = 0; i < userMaps.Count; i++) {
				UserSession.UserMap m = handleUserMap (userMaps [i]);
				sessionSys.User.UserMaps [m.Mapid] = m;
			}

			JSONObject userRoles = response.Data.GetField ("user_roles");
			// Roles are keyed by Id, and the same last-one-wins rule applies to duplicates.
			sessionSys.User.UserRoles.Clear ();
			for (int i = 0; i < userRoles.Count; i++) {
				UserSession.UserRole m = handleUserRole (userRoles [i]);
				sessionSys.User.UserRoles [m.Id] = m;
			}
		}
	}
}
