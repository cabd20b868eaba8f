using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers;

namespace Ralvenia.Common.Communication.VisionEngineComm.Vision.Results
{
    /// <summary>
    /// Represents a factory that produces the appropriate result
    /// converters for local analysis and presentation.
    /// </summary>
    public interface IResultConverterFactory
    {
        /// <summary>
        /// Gets the appropriate result converter and asks it to decode the returned
        /// result as a marker.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <param name="result">The vision execution result.</param>        
        /// <returns>One or more markers representing the result.</returns>
        MarkerBase[] GetMarkers(VisionToolInstance toolInstance, VisionExecutionResult result);

        /// <summary>
        /// Gets the appropriate result converter and asks it for the ROI it 
        /// should use in modification.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <returns>The roi marker.</returns>
        RoiMarkerBase GetRoiMarker(VisionToolInstance toolInstance);

        /// <summary>
        /// Gets the appropriate result converter and asks it for additional marker entities
        /// to edit, if it has any.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <returns>The additional markers.</returns>
        MarkerBase[] GetAdditionalEditMarkers(VisionToolInstance toolInstance);

        /// <summary>
        /// Gets the appropriate result converter and asks it for its column
        /// names.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <returns>An array of column names.</returns>
        string[] GetResultColumnNames(VisionToolInstance toolInstance);

        /// <summary>
        /// Gets the appropriate result converter and returns its computed
        /// result as a string.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <param name="result">The vision tool execution result.</param>
        /// <param name="resultName">the name of the result.</param>
        /// <returns>
        /// The result as a string. Arrays are returned as a list delimited by
        /// commas.
        /// </returns>
        string GetResultValue(VisionToolInstance toolInstance, VisionExecutionResult result, string resultName);
        
        /// <summary>
        /// Gets the appropriate result converter and returns its description
        /// of a particular result.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <param name="resultName">The name of the result.</param>
        /// <returns>
        /// A detailed description of the result and its general use.
        /// </returns>
        string GetResultDescription(VisionToolInstance toolInstance, string resultName);

        /// <summary>
        /// Gets an appropriate result converter and returns its access information
        /// for the specified result.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <param name="resultName">The result name.</param>
        /// <returns>
        /// Information to help developers access this result in a controller.
        /// </returns>
        string GetAPIAccessInformation(VisionToolInstance toolInstance, string resultName);

        /// <summary>
        /// Gets the appropriate converter and asks it if a property update
        /// warrants a reset of the ROI.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <param name="property">The property that must be updated.</param>
        /// <returns>
        /// True if this property update requires a ROI reset. (This means
        /// that the ROI will have a new location and/or shape.) False otherwise.
        /// </returns>
        bool CheckRoiReset(VisionToolInstance toolInstance, 
                                  VisionToolInstanceProperty property);

        /// <summary>
        /// Gets the appropriate result converter and asks it for all of its column
        /// names, even those not displayed as a result.
        /// </summary>
        /// <param name="toolInstance">The vision tool instance.</param>
        /// <returns>
        /// An array of all the columns supported in this result.
        /// </returns>
        string[] GetAllResultsColumnsAvailable(VisionToolInstance toolInstance);

        /// <summary>
        /// Appropriate result converter will then indicate which results are to be displayed based on its type.
        /// There's isn't a need to return anything because it can only save these results.
        /// </summary>
        /// <param name="names">The names of the results to display.</param>
        /// <param name="toolInstance">The vision tool instance.</param>
        void SetResultsDisplay(string[] names, VisionToolInstance toolInstance);
    }
}
