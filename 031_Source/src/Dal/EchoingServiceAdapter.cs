/*
 * Runs each remote operation of the adapter through a fixed chain of handlers that log, retry and
 * absorb failures before a result comes back. Every method puts itself and its arguments into a
 * CallInformation, then runs its client call through CallServiceWithResult inside nested layers.
 * Innermost, ITraceLogCallDecorator receives exceptions; a loop around that asks
 * IRestartHostDecorator whether to repeat; an outer loop asks IOperationUnauthenticatedDecorator
 * the same; and an outermost catch lets IOperationConnectionIssueDecorator absorb whatever is
 * left. GetVersionLabel uses only the trace and restart-host layers. OnEntry fires on every
 * attempt, while the OnExit calls run once, after a normal finish.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Decorators.Contract;
using DecoratorAddin.Decorators;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Fetches the user groups of a cabinet and returns whatever the last attempt left in
        /// __result. That value stays at its default if every attempt failed with an exception that
        /// a handler chose to absorb.
        /// </summary>
        public OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId)
        {
            // Starting at the default keeps the hooks and the return defined when the first
            // attempt throws and the exception is absorbed.
            var __result = default(OperationResult<List<UserGroup>>);
		// One CallInformation is shared by every hook and every attempt of this call, so the
		// handlers see the same object at entry, on each retry and at exit.
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    // Reflection yields the running method, which lets the shared handlers tell which
		    // adapter operation they are dealing with.
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    // The arguments are boxed once at entry, and every later attempt reports this same
		    // array.
		    __callInformation.MethodArguments   = new object[] { cabinetId };
		try
		{
			// excInner carries the exception of the latest attempt, if there was one, from the
			// inner try to the retry checks below.
			var excInner = default(Exception);
			var __repeatInner = default(bool);
			// Replaced at the start of each outer pass, so it only holds the state of the current
			// restart round.
			var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
			var __repeatOuter = default(bool);
			// Unlike the inner context, the outer context is created once and reused across all
			// passes of the outer loop.
			var __retryContextOuter = new DecoratorAddin.Decorators.RetryContext();
			// The outer loop repeats the whole inner retry cycle for as long as the
			// unauthenticated handler asks for it.
			do
			{
				try
				{
					// Reset here so an exception from an earlier outer pass is not reported again
					// for this pass.
					excInner = default(Exception);
					__retryContextInner = new DecoratorAddin.Decorators.RetryContext();
					// The inner loop repeats a single attempt for as long as the restart-host
					// handler asks for it.
					do
					{
						try
						{
							// Reset on each attempt, so a successful attempt reaches the retry
							// check with a null exception.
							excInner = default(Exception);
							try
							{
							    // OnEntry sits inside both loops, so it fires once per attempt.
							    // For example, a call that fails twice and then succeeds logs
							    // entry three times but exit only once.
							    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
							    {                    
                        // The lambda captures this local copy and is handed to
                        // CallServiceWithResult with a null second argument. The client call
                        // inside it runs only when that method invokes the lambda.
                        var cabinetId_ = cabinetId;
                        __result = this.CallServiceWithResult(client => client.GetCabinetUserGroups(cabinetId_), null);
						        }
							}
							catch (Exception exc)
							{ 
							    // Recorded before the handler is asked, so the restart-host check
							    // still receives this exception in its context even if the handler
							    // absorbs it.
							    excInner  = exc;
							    // A true return swallows the exception and falls through to the
							    // retry check with __result unchanged. A false return rethrows the
							    // exception, stack intact, to the restart-host catch.
							    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
							    {
							        
							    }
							    else
							    {
							        throw;
							    }
							}
						}
						catch (Exception exc)
						{
						    // Reached only when the trace handler declined the exception, or when
						    // OnEntry or OnException threw on its own.
						    excInner = exc;
						    __retryContextInner.Exception = excInner;
						    // The failing attempt never assigned __result, so this is the value
						    // from an earlier attempt or the default.
						    __retryContextInner.ExecutionResult = __result;
						    
						    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
						    if (__repeatInner == true)
						    {
						        // In a do-while, continue jumps to the loop condition, which is
						        // true here, so a new attempt begins.
						        continue;
						    } 
						    else
						    {
						        // A declined retry sends the exception on to the unauthenticated
						        // layer.
						        throw;
						    }
						}
						// The restart-host handler is also asked after a normal finish or an
						// absorbed exception, so it can request a repeat from the result alone. A
						// false answer ends the inner loop.
						__retryContextInner.Exception = excInner;
						__retryContextInner.ExecutionResult = __result;
					    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
					} while (__repeatInner == true);
				}
				catch (Exception exc)
				{ 
				    // Only exceptions rethrown by the inner loop arrive here.
				    excInner = exc;
				    __retryContextOuter.Exception = excInner;
				    __retryContextOuter.ExecutionResult = __result;
				    
				    // A true answer restarts the whole inner cycle with a fresh inner context. A
				    // false answer hands the exception to the connection-issue handler.
				    __repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
				    if (__repeatOuter == true)
				    {
				        // The continue goes to the outer condition, which is now true, so the
				        // outer pass runs again.
				        continue;
				    } 
				    else
				    {
				        throw;
				    }
				}
				
				// After a clean inner run, excInner is null unless the trace handler absorbed an
				// exception in the final attempt. In that case that exception is passed on here.
				__retryContextOuter.Exception = excInner;
				__retryContextOuter.ExecutionResult = __result;
				// Asked on success as well; the outer loop ends only when this returns false.
				__repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
			} while (__repeatOuter == true);
		}
		catch (Exception exc)
		{ 
		    // Outermost layer: true absorbs any exception that escaped and lets the method return
		    // the current __result. False rethrows to the caller, and then neither OnExit hook
		    // runs.
		    if(EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnException(__callInformation, exc))
		    {
		        
		    }
		    else
		    {
		        throw;
		    }
		}
		
		            
			// Runs only when no exception left the method: connection-issue first, then trace,
			// both given the same final result.
			EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnExit(__callInformation, __result);
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }

        /// <summary>
        /// Lists the members of one user group through the same four-layer chain used for cabinet
        /// user groups.
        /// </summary>
        public OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId)
        {
            var __result = default(OperationResult<List<NdUserInfo>>);
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    // Only the group id is recorded, so handlers see a one-element argument array.
		    __callInformation.MethodArguments   = new object[] { userGroupId };
		try
		{
			var excInner = default(Exception);
			var __repeatInner = default(bool);
			var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
			var __repeatOuter = default(bool);
			var __retryContextOuter = new DecoratorAddin.Decorators.RetryContext();
			do
			{
				try
				{
					excInner = default(Exception);
					// Each outer pass begins a new restart round with a blank inner context.
					__retryContextInner = new DecoratorAddin.Decorators.RetryContext();
					do
					{
						try
						{
							excInner = default(Exception);
							try
							{
							    // Fires again on each retry of this call.
							    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
							    {                    
                        var userGroupId_ = userGroupId;
                        // On each attempt the lambda reads the copied id and asks the client for
                        // the members.
                        __result = this.CallServiceWithResult(client => client.GetUserGroupMembers(userGroupId_), null);
						        }
							}
							catch (Exception exc)
							{ 
							    excInner  = exc;
							    // If this returns true, the attempt counts as finished and the
							    // restart-host check below still gets the exception.
							    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
							    {
							        
							    }
							    else
							    {
							        throw;
							    }
							}
						}
						catch (Exception exc)
						{
						    excInner = exc;
						    __retryContextInner.Exception = excInner;
						    __retryContextInner.ExecutionResult = __result;
						    
						    // Decides whether a failed member lookup is tried again inside the
						    // current outer pass.
						    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
						    if (__repeatInner == true)
						    {
						        continue;
						    } 
						    else
						    {
						        throw;
						    }
						}
						__retryContextInner.Exception = excInner;
						__retryContextInner.ExecutionResult = __result;
					    // Asked even when the lookup returned normally, with the result placed in
					    // the context.
					    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
					} while (__repeatInner == true);
				}
				catch (Exception exc)
				{ 
				    excInner = exc;
				    __retryContextOuter.Exception = excInner;
				    __retryContextOuter.ExecutionResult = __result;
				    
				    // A true answer reruns the full inner cycle, including a fresh OnEntry.
				    __repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
				    if (__repeatOuter == true)
				    {
				        continue;
				    } 
				    else
				    {
				        throw;
				    }
				}
				
				__retryContextOuter.Exception = excInner;
				__retryContextOuter.ExecutionResult = __result;
				// Ends the outer loop when it returns false.
				__repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
			} while (__repeatOuter == true);
		}
		catch (Exception exc)
		{ 
		    // When this returns true, the caller gets the last __result, which is the default if
		    // no attempt succeeded.
		    if(EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnException(__callInformation, exc))
		    {
		        
		    }
		    else
		    {
		        throw;
		    }
		}
		
		            
			// Not reached when the connection-issue handler rethrows.
			EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnExit(__callInformation, __result);
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }

        /// <summary>
        /// Fetches the default user-group rights of a cabinet, wrapped in the same logging and
        /// retry chain.
        /// </summary>
        public OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId)
        {
            var __result = default(OperationResult<List<UserGroupRights>>);
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    // The cabinet id is the only argument handlers can inspect.
		    __callInformation.MethodArguments   = new object[] { cabinetId };
		try
		{
			var excInner = default(Exception);
			var __repeatInner = default(bool);
			var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
			var __repeatOuter = default(bool);
			var __retryContextOuter = new DecoratorAddin.Decorators.RetryContext();
			do
			{
				try
				{
					excInner = default(Exception);
					// The restart round restarts with empty state on every outer pass.
					__retryContextInner = new DecoratorAddin.Decorators.RetryContext();
					do
					{
						try
						{
							excInner = default(Exception);
							try
							{
							    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
							    {                    
                        var cabinetId_ = cabinetId;
                        // The copied id is what each attempt sends.
                        __result = this.CallServiceWithResult(client => client.GetCabinetDefaultUserGroups(cabinetId_), null);
						        }
							}
							catch (Exception exc)
							{ 
							    excInner  = exc;
							    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
							    {
							        
							    }
							    else
							    {
							        throw;
							    }
							}
						}
						catch (Exception exc)
						{
						    excInner = exc;
						    __retryContextInner.Exception = excInner;
						    __retryContextInner.ExecutionResult = __result;
						    
						    // Only exceptions the trace handler declined, or failures thrown by
						    // its hooks, reach this check.
						    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
						    if (__repeatInner == true)
						    {
						        continue;
						    } 
						    else
						    {
						        throw;
						    }
						}
						__retryContextInner.Exception = excInner;
						__retryContextInner.ExecutionResult = __result;
					    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
					} while (__repeatInner == true);
				}
				catch (Exception exc)
				{ 
				    excInner = exc;
				    __retryContextOuter.Exception = excInner;
				    __retryContextOuter.ExecutionResult = __result;
				    
				    // Gets the outer context, which keeps its object across passes, with the
				    // latest exception and result written in.
				    __repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
				    if (__repeatOuter == true)
				    {
				        continue;
				    } 
				    else
				    {
				        throw;
				    }
				}
				
				__retryContextOuter.Exception = excInner;
				__retryContextOuter.ExecutionResult = __result;
				__repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
			} while (__repeatOuter == true);
		}
		catch (Exception exc)
		{ 
		    // Either absorbs the exception, leaving __result as last set, or lets it reach the
		    // caller.
		    if(EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnException(__callInformation, exc))
		    {
		        
		    }
		    else
		    {
		        throw;
		    }
		}
		
		            
			// Both exits receive the same final rights result.
			EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnExit(__callInformation, __result);
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }

        /// <summary>
        /// Fetches the default permissions for an item from its id, type, cabinet and profile
        /// values.
        /// </summary>
        public OperationResult<ItemPermissionsInfo> GetDefaultACL(string id, StorageItemType itemType, CabinetInfo cabinetInfo, IList<ProfileValue> profileAttributes)
        {
            var __result = default(OperationResult<ItemPermissionsInfo>);
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    // All four parameters are boxed here, including the list reference itself, so handlers
		    // see the same list object the caller passed.
		    __callInformation.MethodArguments   = new object[] { id, itemType, cabinetInfo, profileAttributes };
		try
		{
			var excInner = default(Exception);
			var __repeatInner = default(bool);
			var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
			var __repeatOuter = default(bool);
			var __retryContextOuter = new DecoratorAddin.Decorators.RetryContext();
			do
			{
				try
				{
					excInner = default(Exception);
					__retryContextInner = new DecoratorAddin.Decorators.RetryContext();
					do
					{
						try
						{
							excInner = default(Exception);
							try
							{
							    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
							    {                    
                        var id_ = id;
                        var itemType_ = itemType;
                        var cabinetInfo_ = cabinetInfo;
                        var profileAttributes_ = profileAttributes;
                        // ToList runs inside the lambda, so a new List is built on each attempt. A
                        // null profileAttributes makes ToList throw ArgumentNullException, which
                        // enters the trace handler like any service failure.
                        __result = this.CallServiceWithResult(client => client.GetDefaultACL(id_, itemType_, cabinetInfo_, profileAttributes_.ToList()), null);
						        }
							}
							catch (Exception exc)
							{ 
							    excInner  = exc;
							    // An absorbed ArgumentNullException from a null attribute list
							    // would still reach the restart-host check through excInner.
							    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
							    {
							        
							    }
							    else
							    {
							        throw;
							    }
							}
						}
						catch (Exception exc)
						{
						    excInner = exc;
						    __retryContextInner.Exception = excInner;
						    __retryContextInner.ExecutionResult = __result;
						    
						    // Whether to repeat the permission lookup after a declined exception.
						    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
						    if (__repeatInner == true)
						    {
						        continue;
						    } 
						    else
						    {
						        throw;
						    }
						}
						__retryContextInner.Exception = excInner;
						__retryContextInner.ExecutionResult = __result;
					    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
					} while (__repeatInner == true);
				}
				catch (Exception exc)
				{ 
				    excInner = exc;
				    __retryContextOuter.Exception = excInner;
				    __retryContextOuter.ExecutionResult = __result;
				    
				    // The outer handler receives the same CallInformation, with all four
				    // arguments, on every pass.
				    __repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
				    if (__repeatOuter == true)
				    {
				        continue;
				    } 
				    else
				    {
				        throw;
				    }
				}
				
				__retryContextOuter.Exception = excInner;
				__retryContextOuter.ExecutionResult = __result;
				__repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
			} while (__repeatOuter == true);
		}
		catch (Exception exc)
		{ 
		    // An exception absorbed here leaves the permissions result at whatever the last
		    // successful attempt set, or the default.
		    if(EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnException(__callInformation, exc))
		    {
		        
		    }
		    else
		    {
		        throw;
		    }
		}
		
		            
			EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnExit(__callInformation, __result);
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }

        /// <summary>
        /// Uploads a file as a document into a filing container. The optional email and copy flags
        /// default to null and false.
        /// </summary>
        public OperationResult<DocumentInfo> UploadFile(
            string filePath,
            string documentName,
            StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes,
            EmailMetadata emailMetadata = null,
            DateTime? emailSentDate = null,
            bool waitForFileCopyingToEchoFolder = false,
            bool deleteFileAfterCopyingToEchoFolder = false)
        {
            var __result = default(OperationResult<DocumentInfo>);
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    // Eight arguments in parameter order, defaults included, so handlers can read them by
		    // position.
		    __callInformation.MethodArguments   = new object[] { filePath, documentName, filingContainer, attributes, emailMetadata, emailSentDate, waitForFileCopyingToEchoFolder, deleteFileAfterCopyingToEchoFolder };
		try
		{
			var excInner = default(Exception);
			var __repeatInner = default(bool);
			var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
			var __repeatOuter = default(bool);
			var __retryContextOuter = new DecoratorAddin.Decorators.RetryContext();
			do
			{
				try
				{
					excInner = default(Exception);
					__retryContextInner = new DecoratorAddin.Decorators.RetryContext();
					do
					{
						try
						{
							excInner = default(Exception);
							try
							{
							    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
							    {                    
                        var filePath_ = filePath;
                        var documentName_ = documentName;
                        var filingContainer_ = filingContainer;
                        var attributes_ = attributes;
                        var emailMetadata_ = emailMetadata;
                        var emailSentDate_ = emailSentDate;
                        var waitForFileCopyingToEchoFolder_ = waitForFileCopyingToEchoFolder;
                        var deleteFileAfterCopyingToEchoFolder_ = deleteFileAfterCopyingToEchoFolder;
                        // Each attempt invokes the client upload again with the same path, name,
                        // container, attributes and flags.
                        __result = this.CallServiceWithResult(client => client.UploadFile(filePath_, documentName_, filingContainer_, attributes_, emailMetadata_, emailSentDate_, waitForFileCopyingToEchoFolder_, deleteFileAfterCopyingToEchoFolder_), null);
						        }
							}
							catch (Exception exc)
							{ 
							    excInner  = exc;
							    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
							    {
							        
							    }
							    else
							    {
							        throw;
							    }
							}
						}
						catch (Exception exc)
						{
						    excInner = exc;
						    __retryContextInner.Exception = excInner;
						    __retryContextInner.ExecutionResult = __result;
						    
						    // A true answer here repeats the whole upload call.
						    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
						    if (__repeatInner == true)
						    {
						        continue;
						    } 
						    else
						    {
						        throw;
						    }
						}
						__retryContextInner.Exception = excInner;
						__retryContextInner.ExecutionResult = __result;
					    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
					} while (__repeatInner == true);
				}
				catch (Exception exc)
				{ 
				    excInner = exc;
				    __retryContextOuter.Exception = excInner;
				    __retryContextOuter.ExecutionResult = __result;
				    
				    // A true answer reruns the inner cycle, which can upload again.
				    __repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
				    if (__repeatOuter == true)
				    {
				        continue;
				    } 
				    else
				    {
				        throw;
				    }
				}
				
				__retryContextOuter.Exception = excInner;
				__retryContextOuter.ExecutionResult = __result;
				__repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
			} while (__repeatOuter == true);
		}
		catch (Exception exc)
		{ 
		    // Absorbing here returns the current upload result instead of raising the exception.
		    if(EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnException(__callInformation, exc))
		    {
		        
		    }
		    else
		    {
		        throw;
		    }
		}
		
		            
			// Both exit hooks see the document result, or the default when it was never set.
			EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnExit(__callInformation, __result);
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }

        /// <summary>
        /// Links a list of documents to one document. It returns a plain OperationResult through
        /// the same chain.
        /// </summary>
        public OperationResult LinkDocuments(string documentId, List<string> documentsForLinking)
        {
            var __result = default(OperationResult);
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    __callInformation.MethodArguments   = new object[] { documentId, documentsForLinking };
		try
		{
			var excInner = default(Exception);
			var __repeatInner = default(bool);
			var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
			var __repeatOuter = default(bool);
			var __retryContextOuter = new DecoratorAddin.Decorators.RetryContext();
			do
			{
				try
				{
					excInner = default(Exception);
					__retryContextInner = new DecoratorAddin.Decorators.RetryContext();
					do
					{
						try
						{
							excInner = default(Exception);
							try
							{
							    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
							    {                    
                        var documentId_ = documentId;
                        var documentsForLinking_ = documentsForLinking;
                        // This layer passes the caller's list reference straight through, without
                        // copying it.
                        __result = this.CallServiceWithResult(client => client.LinkDocuments(documentId_, documentsForLinking_), null);
						        }
							}
							catch (Exception exc)
							{ 
							    excInner  = exc;
							    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
							    {
							        
							    }
							    else
							    {
							        throw;
							    }
							}
						}
						catch (Exception exc)
						{
						    excInner = exc;
						    __retryContextInner.Exception = excInner;
						    __retryContextInner.ExecutionResult = __result;
						    
						    // Decides whether to retry the link call after a declined exception.
						    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
						    if (__repeatInner == true)
						    {
						        continue;
						    } 
						    else
						    {
						        throw;
						    }
						}
						__retryContextInner.Exception = excInner;
						__retryContextInner.ExecutionResult = __result;
					    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
					} while (__repeatInner == true);
				}
				catch (Exception exc)
				{ 
				    excInner = exc;
				    __retryContextOuter.Exception = excInner;
				    __retryContextOuter.ExecutionResult = __result;
				    
				    // Unauthenticated retry for linking, reusing one outer context across passes.
				    __repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
				    if (__repeatOuter == true)
				    {
				        continue;
				    } 
				    else
				    {
				        throw;
				    }
				}
				
				__retryContextOuter.Exception = excInner;
				__retryContextOuter.ExecutionResult = __result;
				__repeatOuter = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(__callInformation, __retryContextOuter);
			} while (__repeatOuter == true);
		}
		catch (Exception exc)
		{ 
		    // Last chance to absorb a link failure before it reaches the caller.
		    if(EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnException(__callInformation, exc))
		    {
		        
		    }
		    else
		    {
		        throw;
		    }
		}
		
		            
			// The link result, or its default, goes to both exit hooks.
			EchoingServiceAdapter.IOperationConnectionIssueDecorator.Value.OnExit(__callInformation, __result);
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }

        /// <summary>
        /// Returns a version label as a plain string. It uses only the trace and restart-host
        /// layers: there is no unauthenticated loop and no connection-issue catch.
        /// </summary>
        public string GetVersionLabel(string documentId, int versionNumber, string userId)
        {
            // Stays null if the only attempt's exception was absorbed by the trace handler and the
            // restart-host handler did not repeat.
            var __result = default(string);
		var __callInformation = new DecoratorAddin.Decorators.CallInformation();
		    __callInformation.Instance            = this;
		    __callInformation.Method            = System.Reflection.MethodBase.GetCurrentMethod();
		    // versionNumber is boxed into the argument array along with the two ids.
		    __callInformation.MethodArguments   = new object[] { documentId, versionNumber, userId };
		    var excInner = default(Exception);
		    var __repeatInner = default(bool);
		    var __retryContextInner = new DecoratorAddin.Decorators.RetryContext();
		    // Single retry loop, so an exception the restart-host handler declines reaches the
		    // caller directly, with no outer handler in between.
		    do
		    {
		    	try
		    	{
		    		excInner = default(Exception);
		    		try
		    		{
		    		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(__callInformation);
		    		    {                    
                    var documentId_ = documentId;
                    var versionNumber_ = versionNumber;
                    var userId_ = userId;
                    __result = this.CallServiceWithResult(client => client.GetVersionLabel(documentId_, versionNumber_, userId_), null);
		    		    }
		    		}
		    		catch (Exception exc)
		    		{ 
		    		    excInner  = exc;
		    		    // True absorbs the failure, leaving __result as it was before the attempt.
		    		    if(EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnException(__callInformation, excInner))
		    		    {
		    		        
		    		    }
		    		    else
		    		    {
		    		        throw;
		    		    }
		    		}
		    	}
		    	catch (Exception exc)
		    	{
		    	    excInner = exc;
		    	    __retryContextInner.Exception = excInner;
		    	    __retryContextInner.ExecutionResult = __result;
		    	    
		    	    // A true answer repeats the label lookup; false rethrows straight to the
		    	    // caller.
		    	    __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
		    	    if (__repeatInner == true)
		    	    {
		    	        continue;
		    	    } 
		    	    else
		    	    {
		    	        throw;
		    	    }
		    	}
		    	__retryContextInner.Exception = excInner;
		    	__retryContextInner.ExecutionResult = __result;
		        // Asked after a normal finish as well, so the label result alone can trigger
		        // another attempt.
		        __repeatInner = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(__callInformation, __retryContextInner);
		    } while (__repeatInner == true);
		    
		            
		    // Only the trace exit runs here, because this method has no connection-issue layer.
		    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(__callInformation, __result);
		    return __result;
        }
    }
}
