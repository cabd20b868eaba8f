using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
    /// <summary>
    /// Represents a method defined within a type definition.
    /// </summary>
    [Serializable]
    internal class MethodDefinition : TypeMemberDefinitionBase
    {
        // Fields
        internal ParameterDefinitionCollection parameters;
        internal ITypeReference returnType;

        #region Parameters

        /// <summary>
        /// Gets a collection of 0 or more formal parameters associated with this member definition.
        /// </summary>
        /// <value></value>
        /// <returns>An ordered <see cref="IParameterDefinitionCollection"/> that represents this member's formal parameters;
        /// if there are no parameters, the collection is empty and <see cref="IParameterDefinitionCollection.Count"/> will
        /// return 0.</returns>
        public override IParameterDefinitionCollection Parameters
        {
            get
            {
                // A missing parameter list is reported as the shared empty collection, so callers
                // never receive null.
                if (parameters == null)
                    return ParameterDefinitionCollection.Empty;
                else
                    return parameters;
            }
        }

        #endregion

        #region ReturnType

        /// <summary>
        /// Gets the type associated with the member definition's return value.
        /// </summary>
        /// <value></value>
        /// <returns>An <see cref="ITypeReference"/> instance that represents the method return type;
        /// or <c>null</c> if this method definition has no return value or is defined in an assembly
        /// reference whose queryable elements are not yet known.</returns>
        /// <remarks>
        /// <para>If the method does not have a return value, the value is a <c>null</c> reference.</para>
        /// </remarks>
        public override ITypeReference ReturnType
        {
            get { return returnType; }
        }

        #endregion

    }
}
