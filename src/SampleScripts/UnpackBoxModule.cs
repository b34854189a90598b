/*
 * A window module that sends the "l" request for a user id and turns the reply into hit and add
 * results for a callback. A transport error shows an alert and never calls back. Server codes 400
 * and 404 show their own alert strings. On success, the absolute "cost" is subtracted from the
 * session score, and "hit" and "add" are parsed into HitData and AddData.
 */
using UnityEngine;
using SC.Basic.Json;
using Target.App.Game.SCGenerated;
using Target.App.Game.Views;
using Assets.Target.App.Game.Systems.Login;
using Assets.Target.App.Game.Systems.Net;

namespace UT_Modules {
	[SC.App.Window(typeof(UT_Windows.UnpackBoxWindow), true)]
	public class UnpackBoxModule : SC.App.Module {		
		public UnpackBoxModule() {	
		}

		public void RequestUnpackBox(System.Action<HitData, AddData> onResponse) {
			HttpRequestUnpackBox (HttpClient.singleton.Session.UserID, onResponse);
		}

		public static void HttpRequestUnpackBox(long uid, System.Action<HitData, AddData> onResponse) {
			// The parameterless constructor binds to HttpClient.singleton, which is set when
			// NetSystem creates its HTTP client.
			HttpRequest cmd = new HttpRequest ();
			cmd.Name = "l";
			cmd.Params ["uid"] = uid;
			cmd.OnResponse = (response) => {
				if (response.IsHttpError) {
					OnHttpFail (response.ErrorMessage);
					return;
				}

				int code = 0;
				JSONObject codeObj = response.Data["code"];
				if(codeObj != null) {
					code = (int)codeObj.ValueAsFloat();
				}

				// A missing code counts as 0, meaning success. Any positive code ends processing
				// and calls back with two nulls, and codes other than 400 and 404 do so without an
				// alert.
				if(code > 0) {
					switch(code) {
					case 400:
						OnHttpFail(Strings.ID_34);
						break;
					case 404:
						OnHttpFail(Strings.ID_38);
						break;
					}

					if(onResponse != null) {
						onResponse(null, null);
					}
					return;
				}					

				JSONObject costObj = response.Data["cost"];
				if(costObj != null) {
					// Abs makes the deduction the same whether cost arrives as 5 or -5: a score of
					// 100 becomes 95 in both cases.
					HttpClient.singleton.Session.Score -= Mathf.Abs (costObj.ValueAsFloat());
				}

				HitData hitData = new HitData ();
				JSONObject hitObj = response.Data["hit"];
				if (hitObj != null) {
					JSONObject itemIdObj = hitObj["item_id"];
					if(itemIdObj != null) {
						hitData.item_id = (int)itemIdObj.ValueAsFloat();
					}

					JSONObject itemCountObj = hitObj["item_count"];
					if(itemCountObj != null) {
						hitData.item_count = (int)itemCountObj.ValueAsFloat();
					}
				}

				AddData addData = new AddData ();
				JSONObject addObj = response.Data ["add"];
				if (addObj != null) {
					JSONObject typeObj = addObj ["type"];
					JSONObject valueObj = addObj ["value"];
					if (typeObj != null && valueObj != null) {						
						addData.type = UT_Data.DItem.String2ItemType (typeObj.ValueAsString());		

						// A role reward is parsed as a UserRole with count 0. Any other type
						// stores its value as count and no role.
						if(addData.type == UT_Data.DItem.ItemType.role) {
							addData.userRole = LoginSystem.handleUserRole(valueObj);
							addData.count = 0f;
						}
						else {
							addData.userRole = null;
							addData.count = valueObj.ValueAsFloat();
						}
					}
				}

				// hitData and addData are never null here, and their fields stay at defaults when
				// "hit" or "add" is absent.
				if(onResponse != null) {
					onResponse(hitData, addData);
				}

				return;
			};

			HttpClient.singleton.SendCommand (cmd);
		}

		static void OnHttpFail(string alertTxt) {
			AlertWindow alert = SC.View.UIView.Create<AlertWindow> ();
			alert.SetButtonText (AlertWindow.AlertButton.Positive, "OK");
			alert.ShowAlert (alertTxt, null);
		}

		public class HitData {
			public int item_id;
			public int item_count;
		}

		public class AddData {			
			public UT_Data.DItem.ItemType type;
			public float count;
			public Assets.Target.App.Game.Systems.Session.UserSession.UserRole userRole;
		}
	}
}
