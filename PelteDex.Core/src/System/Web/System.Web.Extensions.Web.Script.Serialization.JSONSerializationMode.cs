/*
 * Defines three serialization modes with distinct power-of-two values: 1, 2 and 4.
 */
namespace System.Web
{
  public enum JSONSerializationMode
  {
    UseReflection = 1,

    NoReflection = 2,

    JavascriptObject = 4
  }
}
