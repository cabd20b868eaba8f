/*
 * Presents a tuple type whose Item members carry the element names given at construction. Members
 * is built once on first read from the wrapped type's members, with each named ItemN member
 * replaced in place by a renamed copy, and then locked read-only; later changes to the wrapped
 * members are not picked up.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	internal class TupleType : WrappedTypeDefinitionBase {
		private IList<string> elementNames;
		private TypeMemberDefinitionCollection members;

		public TupleType(ITypeDefinition wrappedTypeDef, IList<string> elementNames)
			: base(wrappedTypeDef) {
			this.elementNames = elementNames;
		}

		public override ITypeMemberDefinitionCollection Members {
			get {
				if (members == null) {
					members = new TypeMemberDefinitionCollection();
					List<ITypeMemberDefinition> memberList = base.Members.ToList();
					if (memberList != null) {
						if (elementNames != null) {
							// Element i maps to member Item(i+1); with names x and null, Item1
							// appears as x and Item2 keeps its name. Empty names and missing Item
							// members are skipped.
							for (int i = elementNames.Count - 1; i >= 0; i--) {
								string elementName = elementNames[i];
								if (!string.IsNullOrEmpty(elementName)) {
									string itemName = string.Format("Item{0}", i + 1);
									int index = memberList.FindIndex(m => m.Name == itemName);
									if (index != -1) {
										RenamedTypeMemberDefinition memberDef = new RenamedTypeMemberDefinition(memberList[index], elementName);
										memberList.RemoveAt(index);
										memberList.Insert(index, memberDef);
									}
								}
							}
						}
						foreach (ITypeMemberDefinition memberDef in memberList)
							members.Add(memberDef);
					}
					members.IsReadOnlyCore = true;
				}
				return members;
			}
		}
	}
}
