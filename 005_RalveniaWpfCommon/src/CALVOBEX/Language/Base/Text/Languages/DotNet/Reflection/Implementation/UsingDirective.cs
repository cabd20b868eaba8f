using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Represents a using (import) directive.
	/// </summary>
	internal class UsingDirective : IUsingDirective {

		/// <summary>
		/// Initializes a new instance of the <see cref="UsingDirective"/> class.
		/// </summary>
		/// <param name="name">The <see cref="IQualifiedName"/>.</param>
		/// <exception cref="System.ArgumentNullException">
		///		<paramref name="name"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public UsingDirective(IQualifiedName name) {
			// A null name is rejected, so Name is never null for instances built here.
			if (name == null) throw new ArgumentNullException("name");

			this.Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UsingDirective"/> class.
		/// </summary>
		/// <param name="name">The <see cref="IQualifiedName"/>.</param>
		/// <param name="isStatic">Whether the directive is a static.</param>
		/// <exception cref="System.ArgumentNullException">
		///		<paramref name="name"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public UsingDirective(IQualifiedName name, bool isStatic) : this(name) {
			this.IsStatic = isStatic;
		}

		/// <summary>
		/// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Object"/>.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="Object"/> is equal to the current <see cref="Object"/>; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			UsingDirective directive = obj as UsingDirective;
			if (directive == null) return false;

			// A static and a non-static directive with the same name are different directives.
			if (this.IsStatic != directive.IsStatic) return false;

			return (this.Name != null ? this.Name.Equals(directive.Name) : directive.Name == null);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="Object"/>.
		/// </returns>
		public override int GetHashCode() {
			// IsStatic is left out of the hash, so directives differing only in it hash alike;
			// this stays consistent with Equals.
			if (this.Name != null)
				return this.Name.GetHashCode();
			return base.GetHashCode();
		}

		/// <summary>
		/// Gets a value indicating whether the directive is a static.
		/// </summary>
		/// <value>
		/// <c>true</c> if the directive is a static; otherwise, <c>false</c>.
		/// </value>
		public bool IsStatic { get; private set; }

		/// <summary>
		/// Gets the <see cref="IQualifiedName"/>.
		/// </summary>
		/// <value>The <see cref="IQualifiedName"/> instance.</value>
		public IQualifiedName Name { get; private set; }

		/// <summary>
		/// Returns a <see cref="String"/> representation of the <see cref="UsingDirective"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> representation of the <see cref="UsingDirective"/>.</returns>
		public override string ToString() {
			return "UsingDirective[Name=" + this.Name?.ToString() + "]";
		}

	}
}
