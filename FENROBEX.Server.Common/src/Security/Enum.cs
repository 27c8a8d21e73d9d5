namespace FENROBEX.Server.Common.Security
{
  /// <summary>
  /// Members have no explicit values, so each code is its declaration position starting at OK = 0;
  /// inserting a member renumbers every later one.
  /// </summary>
  public enum AuthenticationCode 
  { 
    OK, 
    LoginError, 
    AuthorizationError, 
    NetworkError, 
    DatabaseError, 
    UserNotExists, 
    PasswordIncorrect, 
    UserDeleted, 
    // Names the server and other parts use.
    Success,
    NoError,
    OtherLoginAttemptWrong,
    CommunicationError,
    UserNotExist,
    PasswordWrong,
    InsufficientAccessRights,
    Successful,
    ServerError
  }
  public enum SecurityMode { Low, Medium, High, 
  // Names the server and other parts use.
  NoSecurity,
  RemoteSecurityServer,
  LocalSecurityServer,
  SRTP_SECURITY,
  TRTP_SECURITY,
  UNSECURED};

	/// <summary>
	/// Values cross the service boundary through the data contract serializer, so renaming a member
	/// breaks peers still using the old name.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
  public enum UserTypes 
  {
    [System.Runtime.Serialization.EnumMember]
    Admin,
    [System.Runtime.Serialization.EnumMember]
    Administrator, 
    [System.Runtime.Serialization.EnumMember]
    Viewer,
    // Names the server and other parts use.
    SOURCE,
    RootAdmin
  }
}
