/*
 * Pairs a message text with a type (error, success, status, other or a user style) and a Multipart
 * flag that stays false unless the three-argument constructor sets it.
 */
namespace PelteDex
{
  public class StatusMessage
  {
    public enum StatusMessageType {
      Error,
      Success,
      Status,
      Other,      // For debugging purposes
      Style1,   // User style #1
      Style2    // User style #2
    };

    public string Message { get; set; }
    public StatusMessageType MessageType { get; set; }
    public bool Multipart { get; set; }

    public StatusMessage(string message, StatusMessageType type)
    {
      Message = message;
      MessageType = type;
      Multipart = false;
    }

    public StatusMessage(string message, StatusMessageType type, bool multipart) : this(message, type)
    {
      Multipart = multipart;
    }
  }
}
