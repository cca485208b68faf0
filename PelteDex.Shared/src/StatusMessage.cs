/*
 * A text message tagged with a display type and a multipart flag; ILogProvider has an overload
 * that accepts it directly.
 */
using System;

namespace PelteDex.Shared
{
	public class StatusMessage
	{
		public enum StatusMessageType
		{
			Error,
			Success,
			Status,
			Other,
			Style1,
			Style2,
			Warning
		}

		public string Message
		{
			get;
			set;
		}

		public StatusMessageType MessageType
		{
			get;
			set;
		}

		public Boolean Multipart
		{
			get;
			set;
		}

		public StatusMessage(String message, StatusMessageType type)
		{
			this.Message = message;
			this.MessageType = type;
			Multipart = false;
		}

		/// <summary>
		/// Chains to the two-argument constructor, which sets Multipart to false, and then
		/// overwrites it with the given value.
		/// </summary>
		public StatusMessage(String message, StatusMessageType type, Boolean multipart)
			: this(message, type)
		{
			this.Multipart = multipart;
		}
	}
}
