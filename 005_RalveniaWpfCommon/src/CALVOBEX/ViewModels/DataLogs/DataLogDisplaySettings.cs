using Ralvenia.Common.Communication.Managers.DataLogs;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
    /// <summary>
    /// Object to contain relevant display data for a data log.
    /// </summary>
    /// <remarks>Assembled for data log display display persistence.</remarks>
    public class DataLogDisplaySettings
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the source of the data log.
        /// </summary>
        public DataLogSource Source
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the interaction mode.
        /// </summary>
        public DataLogInteractionMode InteractionMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the array of data names.
        /// </summary>
        public string[] DataNames
        {
            // Must line up index for index with DataDisplayedFlag.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the flags indicating whether the data type should be displayed or not.
        /// </summary>
        public bool[] DataDisplayedFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the minimum value on the X Axis.
        /// </summary>
        public double XAxisMinimum
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximum value on the X Axis.
        /// </summary>
        public double XAxisMaximum
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the absolute minimum value of the X Axis.
        /// </summary>
        public double XAxisAbsoluteMinimum
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the absolute maximum value of the X Axis.
        /// </summary>
        public double XAxisAbsoluteMaximum
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the data log is normalized.
        /// </summary>
        public bool IsNormalized
        {
            get;
            set;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Returns whether or not the specified data type name should be displayed.
        /// </summary>
        /// <param name="dataName">Name of the data type.</param>
        /// <returns>True if this should be displayed; else False.</returns>
        public bool IsDisplayed(string dataName)
        {
            // Names are matched exactly, and only the first occurrence counts, so a duplicated
            // name always takes the flag at the first position.
            int idx = System.Array.IndexOf<string>(DataNames, dataName);
            if (idx == -1)
            {
                return false;
            }
            // The two arrays are parallel by index; a flag array shorter than the name array hides
            // the unmatched names rather than throwing.
            if (idx >= DataDisplayedFlag.Length)
            {
                return false;
            }

            return DataDisplayedFlag[idx];
        }
        #endregion
    }  
}
