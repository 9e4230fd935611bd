/*
 * Validates profile attributes with the validator that Enterprise Library builds for
 * ProfileAttribute.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Helpers
{
	public static class ValidationHelper
	{
		public static bool ValidateProfileAttributes(List<ProfileAttribute> attributes)
		{
			// The validator is created anew on each call.
			var validator = EnterpriseLibraryContainer.Current.GetInstance<ValidatorFactory>().CreateValidator<ProfileAttribute>();
			// An empty list passes; validation stops at the first invalid attribute.
			foreach (var attribute in attributes)
			{
				if (!validator.Validate(attribute).IsValid)
				{
					return false;
				}
			}

			return true;
		}
	}
}
