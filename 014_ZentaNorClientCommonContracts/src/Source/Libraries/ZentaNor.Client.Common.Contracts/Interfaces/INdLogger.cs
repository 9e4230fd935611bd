namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	/// ND Logger. The logger instance is defined in IOC
	/// container
	/// </summary>
	public interface INdLogger
	{
		/// <summary>
		/// Write to log
		/// </summary>
		/// <param name="message">
		/// The message to send
		/// </param>
		/// <param name="logCategory">
		/// The log category.
		/// </param>
		void Write(string message, string logCategory);
	}
}
