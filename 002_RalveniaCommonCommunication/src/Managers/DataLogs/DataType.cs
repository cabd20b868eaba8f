/*
 * Stores one column of samples as DataValue entries, together with its description and the minimum
 * and maximum values. Samples are added either from paired arrays in the constructor or one at a
 * time through Add. In the second case, Update must be called afterwards for Minimum and Maximum
 * to include them.
 */
using System.Collections.Generic;
using System.Linq;


namespace Ralvenia.Common.Communication.Managers.DataLogs
{
	public class DataType
	{
		#region public methods

		public DataType()
		{
			data = new List<DataValue>();
            CanOperate = true;
		}


		/// <summary>
		/// Each data[i] is paired with reference[i], so reference must be at least as long as data.
		/// Minimum and Maximum are computed at once.
		/// </summary>
		public DataType(double[] reference, double[] data)
		{
			this.data = new List<DataValue>();
			for (int index = 0; index < data.Length; index++)
			{
				DataValue value = new DataValue(reference[index], data[index]);
				this.data.Add(value);
			}

			CanOperate = true;
			Update();
		}


		internal void Add(double value, double samplingInterval)
		{
			// The reference is based on the current count: with an interval of 0.01, the third
			// value added gets 0.02.
			DataValue dataValue = new DataValue(data.Count * samplingInterval, value);
			data.Add(dataValue);
		}


		internal void Update()
		{
			// With no samples, Minimum and Maximum keep their previous values. The reference
			// values are ignored.
			if (data.Count > 0)
			{
				Minimum = data.Select(d => d.Value).Min();
				Maximum = data.Select(d => d.Value).Max();
			}
		}


		public string Description { get; set; }

		public DataValue[] Data
		{
			get
			{
				// Each read returns a new array, so changing it does not change the stored
				// samples.
				return data.ToArray();
			}
		}


		public double Minimum { get; private set; }


		public double Maximum { get; private set; }


        public bool CanOperate { get; set; }
		

		#endregion

		#region private data

		private readonly List<DataValue> data;
		#endregion
	}
}
