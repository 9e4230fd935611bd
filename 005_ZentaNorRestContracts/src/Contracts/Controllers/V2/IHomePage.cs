using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// Home page reads in V2. SectionInfo takes the name of a section from the layout of the same
    /// homePageId. A null optionalAttributes returns every applicable attribute.
    /// </summary>
    public interface IHomePage
    {
        /// <summary>
        /// Returns information on the layout of a user's Home Page
        /// </summary>
        /// <param name="homePageId">This is the container ID for the Home Page used to build the Layout</param>
        OperationResult<HomePageLayoutResponse> Layout(string homePageId, System.Threading.CancellationToken token = default);

        /// <summary>
        /// This method returns the layout of the user's home page. 
        /// This information describes how to organize and display information returned by the developer.homepage.sectioninfo call.
        /// </summary>
        /// <param name="homePageId">This is the container ID for the Home Page whose Layout you'd like to view Section Info of</param>
        /// <param name="sectionName">Provides the Name of the Individual Section within the Home Page.</param>
        /// <param name="optionalAttributes">Will limit the section info values. If this isn’t passed in all applicable attributes are returned.</param>
        OperationResult<HomePageSectionInfoResponse> SectionInfo(string homePageId, string sectionName, List<OptionalAttributes> optionalAttributes = null, System.Threading.CancellationToken token = default);
    }
}
