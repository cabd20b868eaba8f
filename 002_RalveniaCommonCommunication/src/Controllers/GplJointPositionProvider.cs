/*
 * Supplies a GplJointPositionTypeDescriptor for any requested type, ignoring the instance, so the
 * joint position converter is found.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using System;
	using System.ComponentModel;

	public class GplJointPositionProvider : TypeDescriptionProvider
	{
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new GplJointPositionTypeDescriptor(objectType);
		}
	}
}
