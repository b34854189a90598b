/*
 * Holds the HTTP endpoint and the default timeout, and builds named requests against them. The
 * constructor stores the owning NetSystem and makes this instance the static singleton, which the
 * parameterless HttpRequest constructor uses.
 */
using UnityEngine;
using Assets.Target.App.Game.Systems.Session;
using UniRx;

namespace Assets.Target.App.Game.Systems.Net
{
	public class HttpClient
	{
		/// <summary>
		/// The timeout is in seconds, because it ends up in UnityWebRequest.timeout.
		/// </summary>
		protected int mDefaultTimeout = 15;
		protected string mEndpoint = "http://game-server.example/www/json.php";

		public HttpClient (NetSystem netSystem)
		{
			NetSys = netSystem;
			singleton = this;
		}

		public static HttpClient singleton {
			get; private set;
		}

		public UserSession Session {
			get { return NetSys.Manager.Acquire<SessionSystem> ().User; }
		}

		public void SendCommand(HttpRequest cmd) {
			// Subscribes to the request's observable and passes each response to OnResponse, if
			// that callback is set.
			cmd.AsObservable ().Subscribe (response => cmd.OnResponse?.Invoke (response));
		}
			
		public string Endpoint {
			get { return mEndpoint; }
		}


		public int DefaultTimeout {
			get { return mDefaultTimeout; }
			set { mDefaultTimeout = value; }
		}

		public HttpRequest Request(string name) {
			return new HttpRequest (this, name);
		}

		public NetSystem NetSys {			
			get; private set;
		}		
	}
}
