/*
 * The result of one HTTP call. It holds a state that starts as Error, its zero value, the parsed
 * JSON body, and a fixed error message that exists only in the Error state.
 */
using UnityEngine;
using SC.Basic.Json;

namespace Assets.Target.App.Game.Systems.Net
{
	public class HttpResponse
	{	

		public enum StateType {
			Error = 0,
			OK,
		}

		internal HttpResponse() {			
		}		

		public StateType State {
			get; internal set;
		}

		public bool IsHttpError {
			get { return State == StateType.Error; }
		}

		public string ErrorMessage {
			get { return IsHttpError ? "The server could not be reached." : null; }
		}

		public JSONObject Data {
			get; internal set;
		}
	}
}
