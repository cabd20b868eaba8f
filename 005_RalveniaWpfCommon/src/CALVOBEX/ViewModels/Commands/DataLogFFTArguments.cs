/*
 * Carries a data log and its data type into a command; both inputs are fixed at construction,
 * while Result stays settable so the executing side can hand back a log.
 */
using Ralvenia.Common.Communication.Managers.DataLogs;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class DataLogFFTArguments
    {
        public DataLog DataLog { get; private set; }    
        public DataType DataType { get; private set; }
        public DataLog Result { get; set; }

        public DataLogFFTArguments(DataLog dataLog, DataType dataType)
        {
            DataLog = dataLog;
            DataType = dataType;
        }
    }
}
