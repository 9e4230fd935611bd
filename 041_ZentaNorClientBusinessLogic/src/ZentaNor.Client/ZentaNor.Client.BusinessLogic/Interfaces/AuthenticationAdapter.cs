/*
 * Handles OAuth tokens for the client: it obtains tokens through the utilities, stores them per
 * client id in the storage adapter, refreshes and revokes them, and reads the current user. Every
 * write to stored tokens runs inside oAuthLocker.ExecuteLocked, keyed by client id, so save,
 * refresh and revoke for one client follow whatever exclusion that locker gives. Authenticate
 * stops the echoing process, saves the tokens and loads the current user, and only then restarts
 * echoing. A logout event raised by the echoing process revokes the client's tokens through the
 * same locked path.
 */
using System;
using System.Security.Cryptography;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.BusinessLogic
{
	public class AuthenticationAdapter : IAuthenticationAdapter
	{
		private readonly IOAuthUtilities utilities;
		private readonly IOAuthLocker oAuthLocker;
		private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
		private readonly IUserAdapter userAdapter;
		private readonly IExceptionLogger exceptionlogger;
		private readonly IClientData clientData;

		public AuthenticationAdapter(IOAuthUtilities utilities, IAuthenticationStorageAdapter authenticationStorageAdapter,
			IUserAdapter userAdapter, IEchoingProcess echoing, IExceptionLogger exceptionLogger, IClientData clientData, IOAuthLocker oAuthLocker)
		{
			this.utilities = utilities;
			this.authenticationStorageAdapter = authenticationStorageAdapter;
			this.userAdapter = userAdapter;
			exceptionlogger = exceptionLogger;
			this.clientData = clientData;
			this.oAuthLocker = oAuthLocker;
			Echoing = echoing;

			// This subscription ties the instance to the echoing process: each RevokeTokensHandler
			// event ends in TryRevokeAccessAndRefreshToken through OnLogout.
			Echoing.RevokeTokensHandler += OnLogout;
		}

		protected IEchoingProcess Echoing { get; private set; }

		public DateTime? SuppressLoginDueTime { get; set; }

		public AuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null) =>
			utilities.GetAuthenticationConfiguration(clientId, clientSecret);

		public bool SaveAccessToken(Uri redirectUri)
		{
			var clientId = clientData.GetClientId();
			// The tokens are saved even when none were obtained, which is the same null save
			// RemoveAccessTokens uses to clear stored data, and the caller then gets false.
			return oAuthLocker.ExecuteLocked(clientId,
				() =>
				{
					var tokens = utilities.ObtainAccessToken(redirectUri);
					authenticationStorageAdapter.SaveTokens(tokens, clientId);
					return tokens != null;
				});
		}

		public bool SaveAccessToken(PkceAuthorizationData authorizationData)
		{
			var clientId = clientData.GetClientId();
			return oAuthLocker.ExecuteLocked(clientId,
				() =>
				{
					var token = utilities.ObtainAccessToken(authorizationData);
					authenticationStorageAdapter.SaveTokens(token, clientId);
					return token != null;
				});
		}

		public void SaveAccessToken(Uri redirectUri, string clientId, string clientSecret)
		{
			oAuthLocker.ExecuteLocked(clientId,
				() =>
				{
					var tokens = utilities.ObtainAccessToken(redirectUri, clientId, clientSecret);
					authenticationStorageAdapter.SaveTokens(tokens, clientId);
					// Uploads start only after the tokens are stored, and still inside the lock.
					Echoing.StartExtensibilityClientUploads(clientId);
				});
		}

		public void SaveAccessToken(NdRefreshTokenResponse ndTokens, string clientId, string clientSecret)
		{
			oAuthLocker.ExecuteLocked(clientId, () =>
			{
				// No network exchange happens here: tokens the caller already obtained are stored
				// as given.
				authenticationStorageAdapter.SaveTokens(ndTokens, clientId);
				Echoing.StartExtensibilityClientUploads(clientId);
			});
		}

		public virtual string GetAuthenticatedUserName()
		{
			var operationResult = userAdapter.GetCurrentUserInfo();
			var userInfo = operationResult.ToResult();

			// PlatformConnectionStateProvider treats a null result from this method as not
			// authenticated.
			return userInfo.NullCheck(info => userInfo.DisplayName);
		}

		public virtual bool IsAuthenticationEnabled()
		{
			// This always returns true here; because it is virtual, a subclass can return false,
			// and PlatformConnectionStateProvider reads that as integration disabled.
			return true;
		}

		public virtual void DisableAuthentication()
		{ }

		public bool IsClientAuthenticated(string clientId)
		{
			// Only presence is checked, so an access token that has expired but is still stored
			// counts as authenticated.
			var accessToken = authenticationStorageAdapter.GetAccessToken(clientId);
			return !string.IsNullOrEmpty(accessToken);
		}

		public UserInfo GetAuthenticatedUserInfo()
		{
			var operationResult = userAdapter.GetCurrentUserInfo();
			return operationResult.ToResult<UserInfo>();
		}

		public string GetAccessToken(string key)
		{
			return authenticationStorageAdapter.GetAccessToken(key);
		}

		public string GetRefreshToken(string key)
		{
			return authenticationStorageAdapter.RetrieveRefreshToken(key);
		}

		public DateTime GetAccessTokenExpirationDate(string key)
		{
			return authenticationStorageAdapter.GetAccessTokenExpirationDate(key);
		}

		public NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret)
		{
			return utilities.GetUserInfo(redirectUri, clientId, clientSecret);
		}

		public NdUserInfo GetUserInfo(string accessToken)
		{
			return utilities.GetUserInfo(accessToken);
		}

		/// <summary>
		/// Warning!
		/// Makes local-only token data removal
		/// No API "revoke" call is performed
		/// </summary>
		public void RemoveAccessTokens(string clientId)
		{
			authenticationStorageAdapter.SaveTokens(null, clientId);
		}

		public bool TryObtainTokenByRefreshToken(string clientId, string clientSecret)
		{
			return oAuthLocker.ExecuteLocked(clientId,
				() =>
				{
					try
					{
						var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientId);
						var result = utilities.ObtainTokenByRefreshToken(refreshToken, clientId, clientSecret);
						if (result != null)
						{
							// The refreshed token is kept only if its user info has the same id as
							// the current user. A token for another user, or missing user info,
							// leaves the stored tokens unchanged and returns false.
							var renviDexUserId = userAdapter.GetCurrentUserId().ToResult();
							if (utilities
								.GetUserInfo(result.AccessToken)
								.NullCheck(info => renviDexUserId.NullCheck(id => id.Equals(info.Id)), false))
							{
								authenticationStorageAdapter.SaveTokens(result, clientId);
								return true;
							}
						}

						return false;
					}
					catch (CryptographicException)
					{
						// A CryptographicException from any step inside the try gives false; other
						// exceptions leave the lock and reach the caller.
						return false;
					}
				});
		}

		private Tuple<string, string> GetAccessAndRefreshTokens(string clientId)
		{
			var rToken = authenticationStorageAdapter.GetRefreshToken(clientId);
			var aToken = authenticationStorageAdapter.GetAccessToken(clientId);
			// Item1 is the refresh token and Item2 is the access token, the order
			// TryRevokeAccessAndRefreshToken reads them in.
			return Tuple.Create(rToken, aToken);
		}

		public bool TryRevokeAccessAndRefreshToken(string clientId, string clientSecret, string host)
		{
			return oAuthLocker.ExecuteLocked(clientId, () =>
			{
				try
				{
					var tokens = GetAccessAndRefreshTokens(clientId);
					var response = utilities.RevokeToken(tokens.Item2, tokens.Item1, true, host);
					var revokeAccessTokenResult = utilities.RevokeToken(tokens.Item2, tokens.Item2,
						false, host);

					// Only an explicit Revoked == false fails, so a null response passes. For
					// example, a null first response and a second response with Revoked true still
					// clear the local tokens and return true.
					if (response?.Revoked == false
						|| revokeAccessTokenResult?.Revoked == false)
					{
						return false;
					}

					// Local tokens are cleared only after both revoke calls returned without an
					// explicit refusal.
					authenticationStorageAdapter.SaveTokens(null, clientId);
					return true;
				}
				catch (CryptographicException)
				{
					return false;
				}
			});
		}

		public bool Authenticate(Uri redirectUri)
		{
			return AuthenticateImpl(() =>
			{
				return SaveAccessToken(redirectUri);
			});
		}

		public bool Authenticate(PkceAuthorizationData authorizationData)
		{
			return AuthenticateImpl(() =>
			{
				return SaveAccessToken(authorizationData);
			});
		}

		public NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret)
		{
			return utilities.ObtainAccessToken(authorizationData, clientId, clientSecret);
		}

		private bool AuthenticateImpl(Func<bool> saveTokenAction)
		{
			try
			{
				Echoing.Stop(true);
				// Echoing stays stopped unless both the token save and the user-info load succeed.
				// The && skips the user-info load when the save returns false, and .Result blocks
				// until the load finishes.
				if (saveTokenAction() && Echoing.ObtainAndSaveCurrentUserInfo().Result)
				{
					Echoing.Start();
					return true;
				}

				return false;
			}
			catch (Exception e)
			{
				// Any exception, including one from Stop or Start, is logged and reported as
				// false, and echoing is left in whatever state it had reached.
				exceptionlogger.Log(e);
				return false;
			}
		}

		private void OnLogout(object sender, OnLogoutEventArgs e)
		{
			// The revoke outcome is discarded, so a failed revoke leaves the stored tokens in
			// place.
			TryRevokeAccessAndRefreshToken(e.ClientId, e.ClientSecret, e.Host);
		}
	}
}
