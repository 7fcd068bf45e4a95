/*
 * ServiceException carries the parsed error body that BaseService throws on a failed HTTP status.
 * ServiceError is a plain pair of a status code and a message.
 */
using System;
namespace Lib.Entity
{
	[Serializable]
	public class ServiceException : Exception
	{
		public Response Response { get; set; }
	}

	public class ServiceError
	{

		public int StatusCode
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}
	}

 
}
