using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DalroTo.MMC.CoreUI.Types
{
	/// <summary>
	/// ErrorIcon Enum.
	/// </summary>
	public enum ErrorIcon
	{
		Error	= 0,
		Info	= 1,
	}

	/// <summary>
	/// ICustomProperties interface.
	/// </summary>
	public interface ICustomProperties
	{
		[Browsable(false)]
		IDictionary<string, object> CustomProperties { get; set; }
	}

	/// <summary>
	/// IValidateField interface.
	/// </summary>
	public interface IValidateField
	{
		/// <summary>
		/// The result is a flag set, so a change can both fail and ask for entity or group
		/// revalidation; errorText carries the message.
		/// </summary>
		ValidationResult Validate(object dataEntity, string propertyName, object futureValue, object dataSource, out string errorText);
	}

	/// <summary>
	/// ValidationResult Enum.
	/// </summary>
	[Flags]
	public enum ValidationResult
	{
		/// <summary>
		/// Ok is zero, so any set bit means more work or a failure.
		/// </summary>
		Ok						= 0,
		FieldInvalid			= 1,
		EntityNeedsValidation	= 2,
		GroupNeedsValidation	= 4,
	}
}
