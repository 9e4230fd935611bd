/*
 * Reads and updates the policy name and rules stored for a document at a given version. Both
 * methods look up the record by document id and version together. The read converts the record
 * into a MipPolicyInfo model, while the update changes it in place. Each call opens its own unit
 * of work and reports through the shared trace decorator.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Dal
{
	/// <summary>
	/// The Mip Policy Data Adapter
	/// </summary>
	public class MipPoliciesDataAdapter : IMipPoliciesDataAdapter
	{
		private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator
			= new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

		private readonly IInjectionContainer container;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="MipPoliciesDataAdapter"/> class. 
		/// </summary>
		public MipPoliciesDataAdapter(IInjectionContainer container)
		{
			this.container = container;
		}

		#endregion Constructor

		/// <inheritdoc/>
		public MipPolicyInfo GetMipPolicyInfo(string documentId, int version)
		{
			MipPolicyInfo result = default;
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { documentId, version };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				MipPolicyInfo mipPolicyInfo = null;
				using var uow = container.Resolve<IUnitOfWork>();
				// Both fields must match, so the same document id with another version is a
				// different record.
				var mipPolicyInfoEntity = uow.MipPolicyInfoRepository.GetFirstOrDefault(i => i.DocumentId == documentId && i.Version == version);

				// A missing record yields null rather than an empty model, so callers must check
				// for null.
				if (mipPolicyInfoEntity != null)
				{
					// Only the name and the rules are copied; the document id and version are not
					// carried into the model.
					mipPolicyInfo = new MipPolicyInfo
					{
						MipPolicyName = mipPolicyInfoEntity.MipPolicyName,
						MipRules = mipPolicyInfoEntity.MipRules
					};
				}

				result = mipPolicyInfo;
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}
		/// <inheritdoc/>
		public void UpdateMipInformation(string documentId, int version, string mipPolicyName, int mipRules)
		{
			CallInformation callInformation = new CallInformation
			{
				Instance = this,
				Method = MethodBase.GetCurrentMethod()
			};
			try
			{
				callInformation.MethodArguments = new object[] { documentId, version, mipPolicyName, mipRules };
				ITraceLogCallDecorator.Value.OnEntry(callInformation);
				using var uow = container.Resolve<IUnitOfWork>();
				var mipPolicyInfoEntity = uow.MipPolicyInfoRepository.GetFirstOrDefault(i => i.DocumentId == documentId && i.Version == version);

				// An update for a missing document and version pair does nothing. Unlike the
				// upserts used in the other adapters, nothing is inserted and no error is raised.
				if (mipPolicyInfoEntity != null)
				{
					mipPolicyInfoEntity.MipPolicyName = mipPolicyName;
					mipPolicyInfoEntity.MipRules = mipRules;
					uow.MipPolicyInfoRepository.Update(mipPolicyInfoEntity);
				}
			}
			catch (Exception exception)
			{
				if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
				{
					throw;
				}
			}

			ITraceLogCallDecorator.Value.OnExit(callInformation, default);
		}
	}
}
