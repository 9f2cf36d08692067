namespace Evmera.Communication.Models
{
  /// <summary>
  /// Serializable request model signed with the access token of the session
  /// </summary>
  internal class SignedRequestModel : RequestModel
  {
    /// <summary>
    /// Access token of the active session
    /// </summary>
    public string accessToken { get; set; }

    public SignedRequestModel()
    {
      accessToken = Session.AccessToken;
    }
  }
}
