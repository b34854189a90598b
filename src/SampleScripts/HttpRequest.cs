/*
 * A single GET call to the client's endpoint. Params collects JSON fields. makeWebRequest fixes
 * the timeout, seals the request by writing Name as "cmd", wraps Params in a JSON array and packs
 * it with device fields into the query string. AsObservable opens a network critical event and
 * runs questCore as a coroutine. questCore sends the request, waits for it to finish, emits one
 * HttpResponse and completes, unless it is cancelled first.
 */
using UnityEngine;
using UnityEngine.Networking;

using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using System;
using System.Net;
using System.Net.Security;
using SFSLitJson;
using System.Linq;

using Assets.Target.App.Game.Systems.Device;

using UniRx;
using SC.Basic.Logging;

namespace Assets.Target.App.Game.Systems.Net
{
	public class HttpRequest
	{
		private HttpClient mHttpClient;
		protected JsonData mParams = new JsonData();

		/// <summary>
		/// Binds to HttpClient.singleton, so an HttpClient must already exist before makeWebRequest
		/// runs. Name starts null.
		/// </summary>
		public HttpRequest () : this (HttpClient.singleton, null) {
		}

		public Action<HttpResponse> OnResponse {
			get; set;
		}

		internal HttpRequest (HttpClient httpClient, string name) {
			mHttpClient = httpClient;
			Name = name;
		}

		public int? Timeout {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		protected string Act {		
			get;set;
		}

		public bool Sealed {
			get; protected set;
		}

		public JsonData Params {
			get { return mParams; }
		}

		/// <summary>
		/// Sealing happens once: the first call copies Name into Params["cmd"], and later changes
		/// to Name are not sent.
		/// </summary>
		internal void seal() {
			if (!Sealed) {
				mParams ["cmd"] = Name;
				Sealed = true;
			}
		}
			

		internal UnityWebRequest makeWebRequest()
		{
			// A null Timeout takes the client's default at send time, and the request keeps that
			// value.
			if (Timeout == null) {
				Timeout = mHttpClient.DefaultTimeout;			
			}

			seal ();

			Dictionary<string, string> parameters = new Dictionary<string, string> ();
			// Adding Params to a new node turns _cs into a one-element array; for example
			// {"cmd":"ul"} is sent as [{"cmd":"ul"}].
			JsonData paramRootNode = new JsonData ();
			paramRootNode.Add (Params);
			string cs = paramRootNode.ToJson ();
			parameters ["_cs"] = cs;
			parameters ["_cv"] = mHttpClient.NetSys.Manager.Acquire<DeviceInfoSystem> ().DeviceID;
			parameters ["_h"] =	string.Empty;
			parameters ["_hn"] = string.Empty;
			parameters ["_lt"] = string.Empty;
			parameters ["_sb"] = mHttpClient.NetSys.Manager.Acquire<DeviceInfoSystem> ().DeviceID;
			parameters ["_su"] = mHttpClient.NetSys.Manager.Acquire<DeviceInfoSystem> ().DeviceID;
			parameters ["_v"] = mHttpClient.NetSys.Manager.Acquire<DeviceInfoSystem> ().AppVersion;

			// Each value is URL-encoded, while the keys are written as they are.
			string args = string.Join("&", parameters.Select(pair => string.Format("{0}={1}", pair.Key, WebUtility.UrlEncode (pair.Value))).ToArray());
			string url = mHttpClient.Endpoint + "?" + args;

			UnityWebRequest request = UnityWebRequest.Get(url);
			request.timeout = Timeout.Value;

			return request;
		}  


		static IEnumerator questCore(HttpRequest request, UniRx.IObserver<HttpResponse> observer, CancellationToken cancellationToken) {
			UnityWebRequest webRequest = request.makeWebRequest ();
			// If the request is cancelled before sending, the web request is disposed and nothing
			// is emitted.
			if(cancellationToken.IsCancellationRequested) {
				webRequest.Dispose ();
				yield break;
			}

			using (webRequest) 
			{				
				webRequest.Send ();		

				HttpResponse response = new HttpResponse ();
				// The response starts as Error, so every exit reports failure unless parsing below
				// succeeds.
				response.State = HttpResponse.StateType.Error;

				while (!webRequest.isDone)
				{
					yield return null;
					// Cancellation while waiting exits without emitting anything, and the using
					// block disposes the web request.
					if(cancellationToken.IsCancellationRequested) {
						yield break;
					}

					// After each frame's wait, a network or HTTP error emits the Error response,
					// completes the observer and ends the critical event.
					if (webRequest.isNetworkError) {
						observer.OnNext (response);
						observer.OnCompleted ();
						CriticalEvent.End(CriticalEventType.Network, string.Format("HttpClient.send[{0}]", request.Name));
						yield break;
					}
					else if (webRequest.isHttpError) {
						observer.OnNext (response);
						observer.OnCompleted ();
						CriticalEvent.End(CriticalEventType.Network, string.Format("HttpClient.send[{0}]", request.Name));
						yield break;
					}						
				} 

				try {
					CriticalEvent.Trace(CriticalEventType.Network, "GetResponseAsync.begin");
					string responseText = webRequest.downloadHandler.text;
					response.Data = SC.Basic.Json.JSONObject.Create(responseText, -2, false, false);
					CriticalEvent.Trace(CriticalEventType.Network, "response.json.length:" + response.Data.Count);
					CriticalEvent.End(CriticalEventType.Network, string.Format("HttpClient.send[{0}]", request.Name));		
					// OK is set last, so an exception in parsing or tracing leaves the state as
					// Error, possibly with Data already set.
					response.State = HttpResponse.StateType.OK;
				}
				catch(Exception ex) {
					CriticalEvent.Trace(CriticalEventType.Network, string.Format("Error:[{0}]", ex.ToString()));
					SCLogger.LogError("HttpRequest.getResponse:Error{0}", ex.ToString());
				}

				// This is reached both on success and after a caught exception.
				observer.OnNext (response);
				observer.OnCompleted ();
			}		
		}

		public UniRx.IObservable<HttpResponse> AsObservable() {
			// The critical event begins when the observable is created, not when it is subscribed.
			CriticalEvent.Begin (CriticalEventType.Network, 
				string.Format ("HttpRequest.send[{0}]", Name));
			return Observable.FromCoroutine<HttpResponse> ((observer, cancellationToken) => questCore (this, observer, cancellationToken));
		}
	}
}
