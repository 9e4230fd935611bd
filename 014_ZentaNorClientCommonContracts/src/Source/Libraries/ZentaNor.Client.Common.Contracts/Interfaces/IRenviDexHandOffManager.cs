using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	/// Handoff Manager
	/// </summary>
	public interface IRenviDexHandOffManager
	{
		/// <summary>
		/// Initializes the hand off extensions. This method is called
		/// by the INdCheckInOut implementations.
		/// </summary>
		void InitializeHandOffExtensions();

		/// <summary>
		/// Determines whether opened document should be closed on document CheckIn or not.
		/// </summary>
		/// <param name="extension">File extension.</param>
		/// <returns><b>true</b> if extension is registered and document should be closed, otherwise <b>false</b>.</returns> 
		bool ShouldBeClosedOnCheckIn(string extension);

		/// <summary>
		/// Gets the list with all registered for opening from ZentaNor with IDE extensions.
		/// Mainly used by Quick Save.
		/// </summary>
		/// <returns></returns>
		List<string> GetAllAvailableForOpeningExtensions();
	}
}
