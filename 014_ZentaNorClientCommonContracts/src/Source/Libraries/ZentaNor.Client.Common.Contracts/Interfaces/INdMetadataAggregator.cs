using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	/// The ND metadata aggregator interface.
	/// </summary>
	public interface INdMetadataAggregator
	{
		/// <summary>
		/// Retrieve a Stamp from an input object
		/// </summary>
		/// <param name="documentEchoInfo">
		/// The Document Info which will be used to retrieve an equivalent Stamp
		/// </param>
		/// <returns>
		/// <see cref="StampInfo"/>
		/// </returns>
		StampInfo GetStamp(DocumentEchoInfo documentEchoInfo);
	}
}
