/*
 * Lets the player rename themselves. OnBtnOKClick trims and checks the typed name, then ChangeName
 * sends it through HttpClient and the controls are disabled until OnResponse runs. OnResponse
 * either stores the returned nickname in the session, refreshes the lobby window and closes, or
 * passes an error text to OnChangeNameFail, whose alert re-enables the controls when its positive
 * button is pressed.
 */
using System;
using System.Text.RegularExpressions;
using Assets.Target.App.Game.Systems.Net;
using SFSLitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Target.App.Game.Views
{
    public partial class ChangeNicknameWindow 
    {
		private const string PROMPT_CONTENT = "Please enter your new name,up to {0} characters";
		/// <summary>
		/// Also applied as the InputField's characterLimit, so typing and validation share one cap.
		/// </summary>
		private const int NAME_LENGHT = 12;
		private const string REGEX_FORMAT = @"^[a-zA-Z0-9]*$";
		private const string ERROR_ALERT = "The name you entered contains an illegal character or exceeds the limit. Please enter again.";

		private InputField m_inptName;
		private Button m_btnOk;
		private Button m_btnCancel;

		protected override void OnInitializeComponent()
		{
            m_inptName = _input_name.GetComponent<InputField>();
			m_inptName.characterLimit = NAME_LENGHT;
			m_btnOk = ListenButtonClick(_btn_ok, OnBtnOKClick);
			m_btnCancel = ListenButtonClick(_btn_cancel, OnBtnCancelClick);
		}

		private void OnBtnCancelClick()
		{
			Close();
		}

		private void OnBtnOKClick()
		{
			var nickname = m_inptName.text.Trim();
			// Trimming comes first: "  ab1  " becomes "ab1", length 3, and passes, while an
			// all-space entry trims to length 0 and fails.
			if (nickname.Length <= 0 || nickname.Length > NAME_LENGHT)
			{
                OnChangeNameFail(ERROR_ALERT);
                return;
			}

			// Only ASCII letters and digits match, so "ab c" or "ab_1" fail here.
			var reg = new Regex(REGEX_FORMAT);
			if (!reg.IsMatch(nickname))
			{
                OnChangeNameFail(ERROR_ALERT);
                return;
			}

			ChangeName(HttpClient.singleton.Session.UserID, nickname);
			// The controls come back only when OnResponse closes the window or an alert's OK is
			// pressed.
			SetInteractable(false);
		}

		public void OnChangeNameFail(string alertTxt)
		{
			var alert = Create<AlertWindow>(null);
			alert.SetButtonText(AlertWindow.AlertButton.Positive, "OK");
			Action<AlertWindow.AlertButton> onAction = (button) =>
			{
				if (button == AlertWindow.AlertButton.Positive)
				{
					this.SetInteractable(true);
				}
			};
			alert.ShowAlert(alertTxt, onAction);
		}
        
		public void ChangeName(long uid, string nickname)
		{
			var cmd = new HttpRequest {Name = "mn"};
			cmd.Params["uid"] = uid;
            cmd.Params["nickname"] = nickname;
			cmd.OnResponse = OnResponse;
			HttpClient.singleton.SendCommand(cmd);
        }
        
		private void OnResponse(HttpResponse response)
		{
			// Equals(null) also catches a destroyed Unity object, so a reply that arrives after
			// the window is gone is dropped.
			if (null == Root || Root.Equals(null))
			{
				return;
			}
			if (response.IsHttpError)
			{
				OnChangeNameFail(response.ErrorMessage);
				return;
			}
            
			var hasCode = response.Data.HasField("code");
			var hasNickname = response.Data.HasField("nickname");
			// A code without a nickname is an error. Code 56 reuses ERROR_ALERT, and any other
			// number is shown raw, so 7 gives "server error code:7". A code that is not a number
			// falls through to "Unknown error".
			if (hasCode && !hasNickname)
			{
				var value = response.Data["code"];
				if (null != value && value.IsNumber)
				{
					var code = int.Parse(value.ToString());
					var txt = string.Empty;
					if (56 == code)
					{
						txt = ERROR_ALERT;
					}
					else
					{
						txt = string.Format("server error code:{0}", code);
					}

					OnChangeNameFail(txt);
					return;
				}
			}
            
			// A string nickname counts as success, even when a code is also present.
			if (hasNickname)
			{
				var value = response.Data["nickname"];
				if (null != value && value.IsString)
				{
					HttpClient.singleton.Session.Nickname = value.ValueAsString();
					var lobbySystem = SC.App.Module.FindModule<Assets.Target.App.Game.Systems.GameLobby.GameLobbySystem>();
					if (null != lobbySystem)
					{
						lobbySystem.targetWindow.RefreshUI();
					}
					SetInteractable(true);
					Close();
					return;
				}
			}
            
			OnChangeNameFail("Unknown error");
		}

		public void SetInteractable(bool active)
		{
			m_inptName.interactable = active;
			m_btnOk.interactable = active;
			m_btnCancel.interactable = active;
		}
    }
    
}
