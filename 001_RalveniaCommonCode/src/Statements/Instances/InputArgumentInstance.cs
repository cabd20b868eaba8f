using System;
using System.ComponentModel;
using System.Reflection;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Instances
{
	/// <summary>
	/// Represents an instance of <see cref="InputArgumentDefinition" />.
	/// </summary>
	public class InputArgumentInstance : PropertyNotifierBase
	{

		#region Fields

		private readonly ILanguageService languageService;
		private readonly ILogService logService;

		private object value;

		#endregion


		#region Properties

		/// <summary>
		/// The identifier of the associated input argument definition.
		/// </summary>
		public string InputIdentifier { get; private set; }

		/// <summary>
		/// Whether the input is a reference to a named data structure in the code.
		/// </summary>
		public bool IsReference => value is LinkableTypeReference;

		/// <summary>
		/// True when the value points at an output of another statement instance instead of holding
		/// data. Such inputs show an empty string in GetValueString.
		/// </summary>
		public bool IsOutputLink => value is OutputArgumentReference;

		/// <summary>
		/// An undefined value counts as not an array.
		/// </summary>
		public bool IsArray => value?.GetType()?.IsArray ?? false;


		/// <summary>
		/// Whether the input is defined. If it is not a reference, it is defined when it has a non-null
		/// value. If it is a reference, it is defined when the referenced data structure is defined
		/// AND not null.
		/// </summary>
		public bool IsDefined
		{
			get
			{
				if (!IsReference)
				{
					return value != null;
				}
				else
				{
					var reference = value as LinkableTypeReference;
					return reference?.Data != null;
				}
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Used only by Load, which sets InputIdentifier and value from saved properties instead of
		/// from a definition.
		/// </summary>
		private InputArgumentInstance(ILanguageService languageService, ILogService logService) : base(languageService, logService)
		{
			this.languageService = languageService;
			this.logService = logService;
		}

		/// <summary>
		/// Creates a new instance using the arguments based on the given input definition.
		/// </summary>
		/// <param name="input">The input definition based on which the input argument needs to be created.</param>
		public InputArgumentInstance(ILanguageService languageService, ILogService logService, InputArgumentDefinition input) : this(languageService, logService)
		{
			InputIdentifier = input.Identifier;
			Reset(input.DataType);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Resets the inner value of the instance, so it can be initialized to a new value if a new data type is given or reset to the same data type.
		/// </summary>
		/// <param name="dataType">The type of the new instance as a class type or basic type.</param>
		public void Reset(Type dataType)
		{
			// The order of checks matters. Linkable types become references first, arrays come
			// before value types, and string comes before the constructor checks because it has no
			// parameterless constructor. If no branch matches, value keeps what it held before.
			if (typeof(LinkableType).IsAssignableFrom(dataType))
			{
				value = new LinkableTypeReference(languageService, logService, dataType);
			}
			else if (dataType.IsArray)
			{
				// Creates a one-element array. For example, int[] becomes new int[1] holding 0.
				value = Activator.CreateInstance(dataType, 1);
			}
			else if (dataType.IsEnum || dataType.IsValueType)
			{
				// Gives the default value, for example 0 for int, false for bool, or the enum
				// value 0.
				value = Activator.CreateInstance(dataType);
			}
			else if (dataType == typeof(string))
			{
				value = string.Empty;
			}
			else if (dataType.GetConstructor(new Type[0]) != null)
			{
				value = Activator.CreateInstance(dataType);
			}
			else if (dataType.GetConstructor(new Type[] { typeof(ILanguageService), typeof(ILogService) }) != null)
			{
				value = Activator.CreateInstance(dataType, languageService, logService);
			}

			// Forwards change notifications from mutable values so that listeners of Value also
			// see edits made inside them.
			INotifyPropertyChanged notifier = value as INotifyPropertyChanged;
			if (notifier != null)
			{
				notifier.PropertyChanged += Notifier_PropertyChanged;
			}

			// Raised even when the type stays the same, so bindings refresh after a reset.
			OnPropertyChanged("Value");
		}

		/// <summary>
		/// Checks whether the input can be assigned a new value of the given type.
		/// </summary>
		/// <typeparam name="T">The data type a new value needs to assume.</typeparam>
		/// <returns>True if the value can be assigned, false otherwise.</returns>
		public bool IsOfType<T>()
		{
			return IsOfType(typeof(T));
		}

		/// <summary>
		/// Checks whether the input can be assigned a new value of the given type.
		/// </summary>
		/// <param name="type">The data type as a class type or base type a new value needs to assume.</param>
		/// <returns>True if the value can be assigned, false otherwise.</returns>
		public bool IsOfType(Type type)
		{
			// An undefined value matches no type.
			if (value == null)
			{
				return false;
			}

			LinkableTypeReference reference = value as LinkableTypeReference;
			if (reference != null)
			{
				// This is an exact name comparison, so asking for a base class or interface of the
				// referenced type returns false.
				return reference.TypeName == type.FullName;
			}
			else
			{
				return type.IsAssignableFrom(value.GetType());
			}
		}

		/// <summary>
		/// Gets the value of the input argument. If the input is a type reference, it returns a data structure
		/// given by the name the input even if it is undefined.
		/// </summary>
		/// <typeparam name="T">The output type in which the value needs to be converted to.</typeparam>
		/// <returns>Returns an object of type T of requested name or value. If the type is not assignable, it returns
		/// the default value of T.</returns>
		public T GetValue<T>()
		{
			// A reference returns its Data even when it is undefined. A Data object that is not a
			// T makes the cast throw instead of returning default.
			if (IsReference)
			{
				var reference = value as LinkableTypeReference;
				return (T)(object)reference.Data;
			}
			else
			{
				// A mismatched type, or an undefined value, gives default(T) instead of throwing.
				if (!IsOfType<T>())
				{
					return default(T);
				}
				else
				{
					return (T)value;
				}
			}
		}

		/// <summary>
		/// Gets the value as a string for display purposes. If the input is a reference, an output link
		/// or has no value, it returns an empty string.
		/// </summary>
		/// <returns>The value converted to an invariant string.</returns>
		public string GetValueString()
		{
			if (IsReference || IsOutputLink || value == null)
			{
				return string.Empty;
			}

			// The type's converter produces an invariant string, so 1.5 is "1.5" in every locale.
			var converter = TypeDescriptor.GetConverter(value.GetType());
			return converter.ConvertToInvariantString(value);
		}
		
		/// <summary>
		/// Gets the reference of the given value, if the input is a reference. If not, null will be returned.
		/// </summary>
		/// <typeparam name="T">The type of the linkable.</typeparam>
		/// <returns>The linkable reference, or null if it is not a reference.</returns>
		public T GetReference<T>() where T : LinkableType
		{
			if (!IsReference)
			{
				return null;
			}
			else
			{
				return (T)((LinkableTypeReference)value).Data;
			}
		}

		/// <summary>
		/// Sets the value of the input argument.
		/// </summary>
		/// <typeparam name="T">The type of the value that will be set.</typeparam>
		/// <param name="newValue">The new value to which to set the input argument.</param>
		public void SetValue<T>(T newValue)
		{
			// A reference keeps its wrapper and only its Data changes. A value that is not a
			// LinkableType sets Data to null.
			if (IsReference)
			{
				((LinkableTypeReference)value).Data = newValue as LinkableType;
			}
			else
			{
				// Other values are replaced as given, with no type check and no subscription to
				// their change notifications.
				value = newValue;
			}

			OnPropertyChanged("Value");
		}

		private void Notifier_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Value");
		}

		/// <summary>
		/// The three flags are always written so that Load can choose its branch. Load checks
		/// IsReference, then IsOutputLink, then IsArray.
		/// </summary>
		public void Save(SerializationProperty property)
		{
			property.Add("InputIdentifier", InputIdentifier);
			property.Add("IsReference", StringUtils.ToString(IsReference));
			property.Add("IsOutputLink", StringUtils.ToString(IsOutputLink));
			property.Add("IsArray", StringUtils.ToString(IsArray));

			// Self-serializing values, such as OutputArgumentReference, write their own fields.
			// The type name lets Load recreate them.
			var serializableValue = value as ISerializableInputArgument;
			if (serializableValue != null)
			{
				property.Add("SerialzableType", serializableValue.GetType().FullName);
				serializableValue.Save(property);
			}
			else if (IsArray)
			{
				Array data = (Array)value;
				Type dataType = data.GetType().GetElementType();
				// Elements are saved under indexed names. For example, a three-element array gives
				// Count 3 and Value0 to Value2.
				int count = data.GetUpperBound(0) + 1;

				property.Add("ElementType", dataType.FullName);
				property.Add("Count", StringUtils.ToString(count));

				for (int i = 0; i < count; i++)
				{
					object elementData = data.GetValue(i);
					string elementValue = TypeDescriptor.GetConverter(dataType).ConvertToInvariantString(elementData);
					property.Add("Value" + StringUtils.ToString(i), elementValue);
				}
			}
			else
			{
				string inputValue = TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);

				property.Add("Type", value.GetType().FullName);
				property.Add("Value", inputValue);
			}
		}

		public static InputArgumentInstance Load(ILanguageService languageService, ILogService logService, SerializationProperty property)
		{
			string inputIdentifier = property.GetAttribute<string>("InputIdentifier");

			var instance = new InputArgumentInstance(languageService, logService);
			instance.InputIdentifier = inputIdentifier;

			// A reference takes precedence over the other flags, matching the order of the checks
			// in Save.
			bool isReference = property.GetAttribute<bool>("IsReference");
			if (isReference)
			{
				var linkableReference = new LinkableTypeReference(languageService, logService);
				linkableReference.Load(property);

				instance.value = linkableReference;
				linkableReference.PropertyChanged += instance.Notifier_PropertyChanged;
			}
			else if (property.GetAttribute<bool>("IsOutputLink"))
			{
				var outputArgumentReference = new OutputArgumentReference();
				outputArgumentReference.Load(property);
				instance.value = outputArgumentReference;
			}
			else if (property.GetAttribute<bool>("IsArray"))
			{
				var arrayElementType = property.GetAttribute<string>("ElementType");
				var arrayCount = property.GetAttribute<int>("Count");

				Type elementDataType = GetType(arrayElementType);
				Array data = Array.CreateInstance(elementDataType, arrayCount);

				TypeConverter converter = TypeDescriptor.GetConverter(elementDataType);
				for (int i = 0; i < arrayCount; i++)
				{
					var elementValue = property.GetAttribute<string>("Value" + StringUtils.ToString(i));
					data.SetValue(converter.ConvertFromInvariantString(elementValue), i);
				}

				instance.value = data;
			}
			else
			{
				string serializableType;
				// Only values saved through ISerializableInputArgument carry this attribute. Plain
				// values carry Type and Value instead.
				if (property.GetAttribute("SerialzableType", out serializableType))
				{
					Type dataType = GetType(serializableType);
					if (dataType == null || !typeof(ISerializableInputArgument).IsAssignableFrom(dataType))
					{
						throw new InvalidCastException("Type '" + serializableType + "' does not implement " + typeof(ISerializableInputArgument).FullName);
					}

					// Constructors are tried in the same order as in Reset: parameterless first,
					// then language and log services. If neither exists, the value stays null.
					if (dataType.GetConstructor(new Type[] { }) != null)
					{
						ISerializableInputArgument serializableValue = (ISerializableInputArgument)Activator.CreateInstance(dataType);
						serializableValue.Load(property);
						instance.value = serializableValue;
					}
					else if (dataType.GetConstructor(new Type[] { typeof(ILanguageService), typeof(ILogService) }) != null)
					{
						ISerializableInputArgument serializableValue = (ISerializableInputArgument)Activator.CreateInstance(dataType, languageService, logService);
						serializableValue.Load(property);
						instance.value = serializableValue;
					}

					INotifyPropertyChanged notifier = instance.value as INotifyPropertyChanged;
					if (notifier != null)
					{
						notifier.PropertyChanged += instance.Notifier_PropertyChanged;
					}
				}
				else
				{
					var inputValueType = property.GetAttribute<string>("Type");
					var inputValue = property.GetAttribute<string>("Value");

					Type dataType = GetType(inputValueType);
					// A type name that cannot be resolved leaves the value null, so the input
					// loads as undefined.
					if (dataType != null)
					{
						TypeConverter converter = TypeDescriptor.GetConverter(dataType);
						instance.value = converter.ConvertFromInvariantString(inputValue);
					}
				}
			}

			return instance;
		}

		/// <summary>
		/// The type resolver searches every assembly loaded in the current domain and returns the
		/// first match. Names without an assembly qualifier therefore still resolve.
		/// </summary>
		private static Type GetType(string name)
		{
			return Type.GetType(name, null,
				delegate (Assembly assembly, string typeName, bool ignoreCase)
				{
					foreach (Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						var type = loadedAssembly.GetType(typeName);
						if (type != null)
						{
							return type;
						}
					}
					return null;
				});
		}
		
		#endregion
	}
}
