/*
 * Returns a fresh GplJointPositionTypeConverter from each GetConverter call; this is how the
 * provider attaches the converter.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using System;
	using System.ComponentModel;

	public class GplJointPositionTypeDescriptor : CustomTypeDescriptor
	{
		private Type objectType;

		public GplJointPositionTypeDescriptor(Type objectType)
		{
			this.objectType = objectType;
		}

		public override TypeConverter GetConverter()
		{
			return new GplJointPositionTypeConverter();
		}
	}
}
