/*
 * Routes TypeDescriptor converter lookups to GplTransformTypeConverter: each request builds a
 * descriptor, whose converter getter returns a new converter.
 */
namespace Ralvenia.Common.Communication.Controllers;

using System;
using System.ComponentModel;

public class GplTransformProvider : TypeDescriptionProvider {
    public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) {
        // The instance argument is ignored; only the type is passed on.
        return new GplTransformTypeDescriptor(objectType);
    }
}

public class GplTransformTypeDescriptor : CustomTypeDescriptor {
    private Type objectType;

    public GplTransformTypeDescriptor(Type objectType) {
        this.objectType = objectType;
    }

    public override TypeConverter GetConverter() {
        return new GplTransformTypeConverter();
    }
}
