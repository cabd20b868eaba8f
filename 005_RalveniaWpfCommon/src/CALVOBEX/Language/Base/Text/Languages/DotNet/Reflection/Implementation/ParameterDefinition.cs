using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {

	/// <summary>
	/// Represents a parameter definition.
	/// </summary>
	internal class ParameterDefinition : IParameterDefinition, IReflectionDefinition {
		
		/// <summary>
		/// A bitfield of flags.
		/// </summary>
		[Flags]
		internal enum Flags {
			/// <summary>
			/// Each flag is its own bit, so any mix fits in one value; None is zero.
			/// </summary>
			None = 0,
			IsByReference = 1,
			IsOutput = 2,
			IsParameterArray = 4,
			IsOptional = 8,
			IsExtension = 16,
			IsDynamicType = 32
		}

		// Fields
		internal ITypeMemberDefinition declaringMember;
		internal ParameterDefinition.Flags flags;
		internal string name;
		internal ISourceFileLocation sourceFileLocation;
		internal ITypeReference type;

		/// <summary>
		/// Creates a deep copy of this instance, substituting a new type reference.
		/// </summary>
		/// <param name="templateParameterDef">The template parameter def.</param>
		/// <param name="typeRef">The type ref.</param>
		/// <returns>A deep copy of <paramref name="templateParameterDef"/>, substituting a new type reference.</returns>
		internal static ParameterDefinition Clone(IParameterDefinition templateParameterDef, ITypeReference typeRef) {
			if (templateParameterDef == null) throw new ArgumentNullException("templateParameterDef");
			if (typeRef == null) throw new ArgumentNullException("typeRef");

			// Every boolean of the template is turned back into its flag bit. For example,
			// by-reference plus optional gives 1 | 8 = 9.
			ParameterDefinition result = new ParameterDefinition() {
				declaringMember = templateParameterDef.DeclaringMember,
				flags = (templateParameterDef.IsByReference ? ParameterDefinition.Flags.IsByReference : ParameterDefinition.Flags.None) | (templateParameterDef.IsDynamicType ? ParameterDefinition.Flags.IsDynamicType : ParameterDefinition.Flags.None) | (templateParameterDef.IsExtension ? ParameterDefinition.Flags.IsExtension : ParameterDefinition.Flags.None) | (templateParameterDef.IsOptional ? ParameterDefinition.Flags.IsOptional : ParameterDefinition.Flags.None) | (templateParameterDef.IsOutput ? ParameterDefinition.Flags.IsOutput : ParameterDefinition.Flags.None) | (templateParameterDef.IsParameterArray ? ParameterDefinition.Flags.IsParameterArray : ParameterDefinition.Flags.None),
				name = templateParameterDef.Name,
				sourceFileLocation = templateParameterDef.SourceFileLocation,
				type = typeRef,
			};

			return result;
		}

		#region IParameterDefinition Members

		/// <summary>
		/// Gets the member that declared the parameter.
		/// </summary>
		/// <value>The <see cref="ITypeMemberDefinition"/> that declared the parameter.</value>
		public ITypeMemberDefinition DeclaringMember {
			get {
				return this.declaringMember;
			}
		}

		/// <summary>
		/// Gets whether the parameter is passed by reference.
		/// </summary>
		/// <value><b>True</b> if the parameter is passed by reference; otherwise, <b>false</b>.</value>
		public bool IsByReference {
			get {
				// A bit test against this one flag, so other bits set alongside it do not matter.
				return (this.flags & ParameterDefinition.Flags.IsByReference) == ParameterDefinition.Flags.IsByReference;
			}
		}

		/// <summary>
		/// Gets whether the parameter has the dynamic type attribute applied.
		/// </summary>
		/// <value><b>True</b> if the parameter has the dynamic type attribute applied; otherwise, <b>false</b>.</value>
		public bool IsDynamicType {
			get {
				return (this.flags & ParameterDefinition.Flags.IsDynamicType) == ParameterDefinition.Flags.IsDynamicType;
			}
		}

		/// <summary>
		/// Gets whether the parameter is marked as an extension (may be used on the first parameter of extension methods).
		/// </summary>
		/// <value><b>True</b> if the parameter is marked as an extension; otherwise, <b>false</b>.</value>
		public bool IsExtension {
			get {
				return (this.flags & ParameterDefinition.Flags.IsExtension) == ParameterDefinition.Flags.IsExtension;
			}
		}

		/// <summary>
		/// Gets whether the parameter is optional.
		/// </summary>
		/// <value><b>True</b> if the parameter is optional; otherwise, <b>false</b>.</value>
		public bool IsOptional {
			get {
				return (this.flags & ParameterDefinition.Flags.IsOptional) == ParameterDefinition.Flags.IsOptional;
			}
		}

		/// <summary>
		/// Gets whether the parameter is output only.
		/// </summary>
		/// <value><b>True</b> if the parameter is output only; otherwise, <b>false</b>.</value>
		public bool IsOutput {
			get {
				return (this.flags & ParameterDefinition.Flags.IsOutput) == ParameterDefinition.Flags.IsOutput;
			}
		}

		/// <summary>
		/// Gets whether the parameter is a parameter array.
		/// </summary>
		/// <value><b>True</b> if the parameter is a parameter array; otherwise, <b>false</b>.</value>
		public bool IsParameterArray {
			get {
				return (this.flags & ParameterDefinition.Flags.IsParameterArray) == ParameterDefinition.Flags.IsParameterArray;
			}
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name {
			get {
				return this.name;
			}
		}

		/// <summary>
		/// Gets the source file location.
		/// </summary>
		/// <value>An <see cref="ISourceFileLocation"/> instance that represents the source location of the definition element.</value>
		/// <remarks>
		/// This will be a null reference (<b>Nothing</b> in Visual Basic) if there is no source location available for the element.
		/// </remarks>
		public ISourceFileLocation SourceFileLocation {
			get {
				return this.sourceFileLocation;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString() {
			return "ParameterDefinition[Name=" + this.name + "]";
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The type.</value>
		public ITypeReference Type {
			get {
				return this.type;
			}
		}
		
		#endregion

	}

}
