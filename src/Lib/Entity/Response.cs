/*
 * Envelope for every service reply: a success flag and a message, with Response<T> adding the
 * payload under the JSON key "T".
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
	public class Response<T> : Response
	{
        [JsonProperty("T")]
        public T Data { get; set; }
	}


	public class Response
	{
        [JsonProperty("Response")]
		public bool Success { get; set; }
        [JsonProperty("Message")]
		public string Message { get; set; }
	}
}
