/*
 * Adds Nancy pipeline hooks that check and unpack request headers before routing, enforce
 * local-session and user checks after the route handler, and stamp response headers. The before
 * hook, placed first in the pipeline, copies eId and browser-Agent into ctx.Items, URL-encodes the
 * path, lets OPTIONS through and validates the eId for the user. It then either fills placeholder
 * items for the extension path or requires the User, Api-Host and Access-Token headers, storing
 * the parsed host, scheme and token in ctx.Items for later code. The after hook can throw to
 * replace the handler's result when the session is locked or the user does not match; otherwise it
 * adds User-Agent and session headers. A separate hook adds a Strict-Transport-Security header.
 */
extern alias Nancy2;
using System;
using System.Linq;
using System.Web;
using Nancy2::Nancy;
using Nancy2::Nancy.Bootstrapper;
using Newtonsoft.Json;
using ZentaNor.NdClick.Contracts.Enums;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using Url = Nancy2::Nancy.Url;

namespace ZentaNor.NdClickServer
{
    public static class ServerExtensions
    {
        public static void EnableCORS(this IPipelines pipelines, INdClickFunctionality ndClickFunctionality, IHelperFunctions helperFunctions, IEnhancedSecurity enhancedSecurity, INdClickLogger Logger)
        {
            // Inserted at the start of the before pipeline, so it runs ahead of any before hooks
            // registered earlier. Returning null lets the request continue; returning a Response
            // ends it with that reply.
            pipelines.BeforeRequest.AddItemToStartOfPipeline((ctx) =>
                                                             {
                                                                 var keys = ctx.Request.Headers.Keys;
                                                                 var user = ctx.Request.Headers["User"].FirstOrDefault();
                                                                 var eId = ctx.Request.Headers["eId"].FirstOrDefault();
                                                                 // Stored before any check, so these items exist,
                                                                 // possibly null, even for OPTIONS and for rejected
                                                                 // requests.
                                                                 ctx.Items["eId"] = eId;
                                                                 var browserAgentHeader = ctx.Request.Headers["browser-Agent"].FirstOrDefault();
                                                                 ctx.Items["browser-Agent"] = browserAgentHeader;
                                                                 // Encoding turns separators into escapes (for
                                                                 // example "/api/running" becomes
                                                                 // "%2fapi%2frunning"). Letters are left unchanged,
                                                                 // so the later Contains checks on the path still
                                                                 // match.
                                                                 ctx.Request.Url.Path = HttpUtility.UrlEncode(ctx.Request.Url.Path);
                                                                 // Preflight requests skip every header check below.
                                                                 if(ctx.Request.Method.Equals("OPTIONS"))
                                                                     return null;

                                                                 // Paths containing "running" skip the eId check. A
                                                                 // failed check throws rather than returning a 400
                                                                 // response like the header checks further down.
                                                                 if (!ctx.Request.Path.Contains("running")
                                                                     && !enhancedSecurity.IsValidEIdByUserName(user, eId))
                                                                 {
                                                                     Logger.Debug("eId from web is not equal eId from renviDex");
                                                                     throw new AccessViolationException("eId from web is not equal eId from renviDex");
                                                                 }

                                                                 //Fix for Kofax. During canscan in renviDex we can have additional header, but actually we can`t do it. So just add fake token
                                                                 if(ctx.Request.Path.Contains("renvidexext"))
                                                                 {
                                                                     // Gives later code an Access-Token item on this path
                                                                     // even though no token header is required. Here
                                                                     // Api-Host is optional, and User and Access-Token
                                                                     // are not checked at all.
                                                                     ctx.Items["Access-Token"] = "Fake_Access_Token";

                                                                     var testApiHost = ctx.Request.Headers["Api-Host"].FirstOrDefault();
                                                                     if(!string.IsNullOrWhiteSpace(testApiHost))
                                                                     {
                                                                         // Only the host name and the secure flag are kept;
                                                                         // the port and path of the header value are dropped.
                                                                         var url = new Url(testApiHost);
                                                                         ctx.Items["Api-Host"] = url.HostName;
                                                                         ctx.Items["Api-Host-Schema"] = url.IsSecure ? Schema.https : Schema.http;
                                                                     }

                                                                     return null;
                                                                 }

                                                                 // The key names are compared with exact,
                                                                 // case-sensitive matching. All three must be
                                                                 // present, or the request gets the "Missing required
                                                                 // headers" reply.
                                                                 if(keys.Contains("User", StringComparer.Ordinal)
                                                                    && keys.Contains("Api-Host", StringComparer.Ordinal)
                                                                    && keys.Contains("Access-Token", StringComparer.Ordinal))
                                                                 {
                                                                     // The values are checked in order: User, then
                                                                     // Api-Host, then Access-Token. The first one that is
                                                                     // empty or whitespace ends the request with 400 and
                                                                     // its own reason phrase.
                                                                     if(string.IsNullOrWhiteSpace(user))
                                                                     {
                                                                         return new Response
                                                                                {
                                                                                    StatusCode = HttpStatusCode.BadRequest,
                                                                                    ReasonPhrase = "Invalid User header"
                                                                                };
                                                                     }

                                                                     var apiHost = ctx.Request.Headers["Api-Host"].FirstOrDefault();
                                                                     if(string.IsNullOrWhiteSpace(apiHost))
                                                                     {
                                                                         return new Response
                                                                                {
                                                                                    StatusCode = HttpStatusCode.BadRequest,
                                                                                    ReasonPhrase = "Invalid Api-Host header"
                                                                                };
                                                                     }

                                                                     var token = ctx.Request.Headers["Access-Token"].FirstOrDefault();
                                                                     if(string.IsNullOrWhiteSpace(token))
                                                                     {
                                                                         return new Response
                                                                                {
                                                                                    StatusCode = HttpStatusCode.BadRequest,
                                                                                    ReasonPhrase = "Invalid Access-Token header"
                                                                                };
                                                                     }

                                                                     var apiHostUrl = new Url(apiHost);
                                                                     ctx.Items["Api-Host"] = apiHostUrl.HostName;
                                                                     ctx.Items["Api-Host-Schema"] = apiHostUrl.IsSecure ? Schema.https : Schema.http;
                                                                     ctx.Items["Access-Token"] = token;
                                                                 }
                                                                 else
                                                                 {
                                                                     return new Response
                                                                            {
                                                                                StatusCode = HttpStatusCode.BadRequest,
                                                                                ReasonPhrase = "Missing required headers"
                                                                            };
                                                                 }

                                                                 return null;
                                                             });

            // Runs after the route handler has produced its response, so these checks decide what
            // the client receives, not whether the handler ran. Throwing here replaces the
            // handler's result.
            pipelines.AfterRequest.AddItemToEndOfPipeline((ctx) =>
                                                          {
                                                              string userHeader = null;
                                                              var headerKeys = ctx.Request.Headers.Keys;
                                                              // userHeader stays null unless the User header is
                                                              // present and non-empty. That null disables the user
                                                              // comparisons below.
                                                              if(headerKeys.Contains("User", StringComparer.Ordinal)
                                                                 && !string.IsNullOrEmpty(ctx.Request.Headers["User"].FirstOrDefault()))
                                                              {
                                                                 userHeader = ctx.Request.Headers["User"].FirstOrDefault();
                                                              }

                                                              // When the session is locked, every non-OPTIONS
                                                              // request throws; only the exception type varies.
                                                              // Trace for a non-running path: if availability is
                                                              // true, the header is X and the local user is X,
                                                              // SessionLockedByLocalUser is thrown. If the local
                                                              // user is Y, or the header is empty, execution falls
                                                              // through to AccessViolationException. If
                                                              // availability is false, SessionLockedByLocalUser is
                                                              // always thrown.
                                                              if(ndClickFunctionality.IsSessionLocked() && ctx.Request.Method != "OPTIONS")
                                                              {
                                                                  if (!ctx.Request.Path.Contains("running"))
                                                                  {
                                                                      if (ndClickFunctionality.IsRenviDexAvailable() && !string.IsNullOrEmpty(userHeader))
                                                                      {
                                                                          if (helperFunctions.GetUserName() == userHeader)
                                                                          {
                                                                              throw new SessionLockedByLocalUser("Server request failed. Local user`s windows session is locked.");
                                                                          }
                                                                      }
                                                                      else if (!ndClickFunctionality.IsRenviDexAvailable())
                                                                      {
                                                                          throw new SessionLockedByLocalUser("Server request failed. Local user`s windows session is locked.");
                                                                      }

                                                                      throw new AccessViolationException("Server request failed. User`s windows session is locked.");
                                                                  }
                                                                  else
                                                                  {
                                                                      // Paths containing "running" also fail while the
                                                                      // session is locked, but with
                                                                      // UnauthorizedAccessException.
                                                                      throw new UnauthorizedAccessException("Server request failed with UnauthorizedAccessException. User`s windows session is locked");
                                                                  }
                                                              }

                                                              // This is reached only when the session is not
                                                              // locked. A request without a User header, or to a
                                                              // running path, skips the comparison with the local
                                                              // user name.
                                                              if(!ctx.Request.Path.Contains("running")
                                                                 && !string.IsNullOrEmpty(userHeader)
                                                                 && ctx.Request.Method != "OPTIONS"
                                                                 && helperFunctions.GetUserName() != userHeader)
                                                              {
                                                                  throw new AccessViolationException("Server request failed. The name of the local user and the user from the server do not match " +
                                                                                                     "or cannot be retrieved.");
                                                              }

                                                              var userAgent = ndClickFunctionality.GetUserAgent();
                                                              // Always set, falling back to an empty string when
                                                              // no user agent is returned.
                                                              ctx.Response.Headers["User-Agent"] = userAgent ?? "";
                                                              var eId = ctx.Request.Headers["eId"].FirstOrDefault();
                                                              // Session headers are added only when the request
                                                              // carries a non-empty eId.
                                                              if (!string.IsNullOrEmpty(eId))
                                                              {
                                                                  var apiHost = ctx.Request.Headers["Api-Host"].FirstOrDefault();
                                                                  var url = string.IsNullOrWhiteSpace(apiHost) ? null : new Url(apiHost);
                                                                  var sessionValue = enhancedSecurity.GetSessionValueByEid(eId);
                                                                  // Exposing these headers lets browser scripts from
                                                                  // the allowed origins read them on cross-origin
                                                                  // responses.
                                                                  ctx.Response.Headers["Access-Control-Expose-Headers"] = "ndClickSession, User-Agent";
                                                                  // An unknown eId yields an empty ndClickSession
                                                                  // value rather than a missing header.
                                                                  ctx.Response.Headers["ndClickSession"] = sessionValue?.SessionValue ?? "";
                                                              }
                                                          });
        }

        public static void AddStrictTransportSecurity (this IPipelines pipelines)
        {
            pipelines.AfterRequest.AddItemToEndOfPipeline((context) =>
                                                          {
                                                              // 31536000 seconds is 365 days (31536000 / 86400).
                                                              // Added at the end of the after pipeline, so it runs
                                                              // after hooks registered before it.
                                                              context.Response.Headers["Strict-Transport-Security"] = "max-age=31536000";
                                                          });             
        }

        private static void AddPrivateNetworkHeader(NancyContext ctx)
        {
            var acrPrivateNetwork = ctx.Request.Headers["Access-Control-Request-Private-Network"].FirstOrDefault();
            // The comparison ignores case, so "TRUE" also matches. A missing header gives null,
            // and no header is added.
            if (acrPrivateNetwork?.ToLower() == "true")
            {
                ctx.Response.Headers["Access-Control-Allow-Private-Network"] = "true";
            }
        }
    }
}
