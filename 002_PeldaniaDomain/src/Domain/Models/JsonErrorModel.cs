/*
 * Wraps an error message, numeric status and optional details in a nested Error object, so a
 * DataContract serializer emits them under one Error member. Both types set their values only
 * through their constructors.
 */
using System.Runtime.Serialization;

namespace PeldaNia.Domain.Models;

[DataContract]
public class JsonErrorModel {
  [DataMember]
  public JsonErrorDetails Error { get; private set; }

  public JsonErrorModel(string message, int status, string details = "") {
    Error = new JsonErrorDetails(message, status, details);
  }
}

[DataContract]
public class JsonErrorDetails {
  public JsonErrorDetails(string message, int status, string details = "") {
    Message = message;
    Details = details;
    Status = status;
  }

  [DataMember]
  public string Message { get; private set; }
  [DataMember]
  public int Status { get; private set; }
  [DataMember]
  public string Details { get; private set; }

}
