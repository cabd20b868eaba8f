using System;

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// A resolver result for a method parameter.
	/// </summary>
	internal class ParameterResolverResult : ResolverResultBase, IParameterResolverResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterResolverResult"/> class.
		/// </summary>
		/// <param name="parameter">The parameter definition.</param>
		public ParameterResolverResult(IParameterDefinition parameter)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}
			// Parameter is never null after construction, which lets Name and Type read it without
			// checks.
			this.Parameter = parameter;
		}

		/// <summary>
		/// Gets the kind of resolver result.
		/// </summary>
		public override ResolverResultKind Kind
		{
			get
			{
				return ResolverResultKind.Parameter;
			}
		}

		/// <summary>
		/// Gets the name of the parameter.
		/// </summary>
		public override String Name
		{
			get
			{
				return this.Parameter.Name;
			}
		}

		/// <summary>
		/// Gets the parameter definition.
		/// </summary>
		public IParameterDefinition Parameter { get; private set; }

		/// <summary>
		/// Returns a string that describes this instance.
		/// </summary>
		/// <returns>The string that describes this instance.</returns>
		public override String ToString()
		{
			return "ParameterResolverResult[Name=" + this.Name + "]";
		}

		/// <summary>
		/// Gets the type of the parameter.
		/// </summary>
		public override ITypeReference Type
		{
			get
			{
				return this.Parameter.Type;
			}
		}

		/// <summary>
		/// Gets a value indicating if the result type refers to an instance value.
		/// </summary>
		public override Boolean TypeIsInstance
		{
			get
			{
				// A parameter always names a value, never a type, so the result always refers to
				// an instance.
				return true;
			}
		}
	}
}
