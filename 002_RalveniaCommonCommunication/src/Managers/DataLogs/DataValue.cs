/*
 * Holds one sample: a value and the reference it was recorded at.
 */
namespace Ralvenia.Common.Communication.Managers.DataLogs
{
	public class DataValue
	{
		public DataValue(double reference, double value)
		{
			Value = value;
			Reference = reference;
		}


		public double Value { get; private set; }


		public double Reference { get; private set; }
	}
}
