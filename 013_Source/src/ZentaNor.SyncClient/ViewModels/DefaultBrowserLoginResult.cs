/*
 * Holds the outcome of one browser sign-in attempt: either the authorization response, or HasError
 * together with the caught exception.
 */
using ZentaNor.Authorization.PKCE.Models.PkceResponseModels;
using System;

namespace ZentaNor.SyncClient.ViewModels
{
  public class DefaultBrowserLoginResult
  {
    public AuthorizationResponse AuthorizationResponse { get; set; }
    public bool HasError { get; set; }
    public Exception Error { get; set; }
  }
}
