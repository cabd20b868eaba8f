/*
 * Builds an in-memory reflection model of a built-in assembly named "Gpl.System" that describes
 * the GPL language's base types, library types, their members and its keyword functions. The
 * constructor makes two namespace definitions. The global one is added to the assembly's namespace
 * collection, and the keyword one is kept out of it. One GplTypeBuilder then fills them in a fixed
 * order: base types and GPL types go into the global namespace, then keyword functions go into the
 * keyword namespace. Each Initialize method starts a type with CreateType or CreateBaseType and
 * then adds members to it, so the order of calls decides which type each member belongs to.
 * Lookups of a namespace named "System" are redirected to the global namespace.
 */
using System;
using System.Text;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation.Utils;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation
{
	/// <summary>
	/// An IAssembly whose whole content is built inside the constructor. The namespace properties
	/// have private setters, so only this class can replace them. Documentation is the one property
	/// with a public setter.
	/// </summary>
	public class GplSystemAssembly : IAssembly
	{
		#region Fields
		/// <summary>
		/// Name of the base type that holds every keyword function. InitializeKeywords creates it
		/// in KeywordNamespace. Because it is a public const, any caller that uses it compiles the
		/// literal value in.
		/// </summary>
		public const string KeywordType = "Keyword";

		/// <summary>
		/// Passed to the AssemblyName built in the constructor, so Name and ToTreeString both
		/// report this text through assemblyName.
		/// </summary>
		public const string GplAssemblyName = "Gpl.System";

		/// <summary>
		/// Created once in the constructor and handed to GplTypeBuilder as well. The builder and
		/// this assembly therefore hold the same name object, and it is returned as is by
		/// GetAssemblyName.
		/// </summary>
		IAssemblyName assemblyName;
		#endregion

		#region Constructor
		public GplSystemAssembly(ILanguageService languageService)
		{
			// This must run before GplTypeBuilder is created further down, because the builder
			// takes assemblyName as an argument.
			this.assemblyName = new Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation.AssemblyName(GplSystemAssembly.GplAssemblyName);
			// Starts with a fresh ProjectAssemblyDocumentation. Callers may replace it through the
			// public setter.
			this.Documentation = new ProjectAssemblyDocumentation();

			// The collection must exist before the two Create*Namespace calls, since both pass it
			// to NamespaceDefinition and the global one is added to it. The redirector is bound to
			// this instance and reads GlobalNamespace only when it is called. A "System" lookup
			// before the next line runs would therefore get null.
			this.Namespaces = new NamespaceDefinitionCollection(true, this.SystemNamespaceRedirector);
			// The global namespace has to exist before SetNamespace(GlobalNamespace) below;
			// otherwise the builder would be handed a null namespace.
			this.CreateGlobalNamespace();
			// Must run before the builder is switched to KeywordNamespace, for the same reason as
			// the global namespace.
			this.CreateKeywordNamespace();

			// One builder serves the whole assembly. It carries the current namespace and the
			// current type from one call to the next, so the Initialize methods below must run in
			// sequence on this instance.
			GplTypeBuilder typeBuilder = new GplTypeBuilder(languageService, this.assemblyName);

			// Every type created from here until the next SetNamespace call lands in the global
			// namespace. That covers both the base types and the GPL library types.
			typeBuilder.SetNamespace(GlobalNamespace);
			// Base types come first. InitializeString and InitializeArray end this step, so the
			// last type open when InitializeGplTypes starts is Array, and InitializeGplTypes
			// immediately opens a new type.
			this.InitializeSystemTypes(typeBuilder);
			this.InitializeGplTypes(typeBuilder);

			// The namespace is switched only after all global types are done. Moving this call
			// earlier would place some library types in the keyword namespace.
			typeBuilder.SetNamespace(KeywordNamespace);
			// Only the Keyword type is created after the switch, so it is the single type in
			// KeywordNamespace.
			this.InitializeKeywords(typeBuilder);
		}
		#endregion

		#region Public Properties
		public IAssemblyDocumentation Documentation { get; set; }

		/// <summary>
		/// Holds the empty-named namespace built by CreateGlobalNamespace.
		/// SystemNamespaceRedirector also returns it.
		/// </summary>
		public INamespaceDefinition GlobalNamespace { get; private set; }

		/// <summary>
		/// Holds the keyword namespace. Its only way out of this class is this property, since it
		/// is never added to Namespaces.
		/// </summary>
		public INamespaceDefinition KeywordNamespace { get; private set; }

		/// <summary>
		/// The collection passed as parent to both namespace definitions. Only the global namespace
		/// is added to it.
		/// </summary>
		public INamespaceDefinitionCollection Namespaces { get; private set; }

		/// <summary>
		/// Read through assemblyName rather than returning GplAssemblyName directly. It therefore
		/// reports whatever the AssemblyName object exposes as Name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.assemblyName.Name;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns the protected assemblyName variable.
		/// </summary>
		/// <returns>Assembly name.</returns>
		public IAssemblyName GetAssemblyName()
		{
			return this.assemblyName;
		}

		/// <summary>
		/// Returns a string representing the tree.
		/// </summary>
		/// <example>
		/// Gpl.System Assembly: Gpl.System
		/// </example>
		/// <returns>A string representing the tree.</returns>
		public string ToTreeString()
		{
			// index is fixed at 0, so the String built on the next line is empty and no tab is
			// written. The result is a single line: "Gpl.System Assembly: " followed by
			// assemblyName.FullName and a line break.
			StringBuilder stringBuilder = new StringBuilder();
			int index = 0;
			stringBuilder.Append(new String('\t', index));
			stringBuilder.Append("Gpl.System Assembly: ");
			stringBuilder.AppendLine(this.assemblyName.FullName);

			return stringBuilder.ToString();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Creates a namespace for the global namespace definitions ("" or no namespace). Also, adds it to the built-in namespaces.
		/// </summary>
		private void CreateGlobalNamespace()
		{
			// Each namespace gets its own empty type collection, which the builder later fills
			// through SetNamespace and CreateType.
			TypeDefinitionCollection typeDefinitionCollection = new TypeDefinitionCollection();

			// The name and the second string argument are both empty, which is how the global ("no
			// namespace") scope is represented here. The assembly's collection is given as parent.
			this.GlobalNamespace = new Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation.NamespaceDefinition("", "", this.Namespaces, typeDefinitionCollection);

			// Add to the built-in namespaces
			this.Namespaces.Add(this.GlobalNamespace);
		}

		/// <summary>
		/// Creates the keyword namespace.
		/// </summary>
		private void CreateKeywordNamespace()
		{
			// A separate collection from the global one. Keyword types never mix with the types in
			// the global namespace.
			TypeDefinitionCollection typeDefinitionCollection = new TypeDefinitionCollection();
			// It uses the same empty strings and the same parent collection as the global
			// namespace. The two are told apart only by which property refers to them.
			this.KeywordNamespace = new Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation.NamespaceDefinition("", "", this.Namespaces, typeDefinitionCollection);

			// we do not add the keyword namespace to the built-in namespaces so it doesn't get appended to the parser context
		}

		/// <summary>
		/// Initializes system types to match Gpl language requirements
		/// </summary>
		/// <param name="typeBuilder">Builder used to generate the type definitions</param>
		private void InitializeSystemTypes(GplTypeBuilder typeBuilder)
		{
			typeBuilder.CreateBaseType("Boolean");
			typeBuilder.CreateBaseType("Byte");
			typeBuilder.CreateBaseType("Double");
			// The only base type created with a second name, "Integer", next to "Int32".
			typeBuilder.CreateBaseType("Int32", "Integer");
			typeBuilder.CreateBaseType("Short");
			typeBuilder.CreateBaseType("Single");
			typeBuilder.CreateBaseType("GPL_CR");
			typeBuilder.CreateBaseType("GPL_LF");
			typeBuilder.CreateBaseType("GPL_Righty");
			typeBuilder.CreateBaseType("GPL_Lefty");
			typeBuilder.CreateBaseType("GPL_Above");
			typeBuilder.CreateBaseType("GPL_Below");
			typeBuilder.CreateBaseType("GPL_NoFlip");
			typeBuilder.CreateBaseType("GPL_Single");
			// String is created after the plain base types because the member calls that follow
			// must attach to it. Any base type inserted between its CreateBaseType and its members
			// would steal them.
			this.InitializeString(typeBuilder);
			// Array follows String for the same reason. Its properties must come straight after
			// its own CreateBaseType call.
			this.InitializeArray(typeBuilder);
		}

		/// <summary>
		/// Initializes system string methods to match Gpl language requirements
		/// </summary>
		/// <param name="typeBuilder">Builder used to generate the type definitions</param>
		private void InitializeString(GplTypeBuilder typeBuilder)
		{
			// Opens the String type. Every AddProperty and AddMethod up to the end of
			// InitializeString attaches to it.
			typeBuilder.CreateBaseType("String");
			// Length is a read/write-flagged instance property here (Flags.None), not a method.
			typeBuilder.AddProperty<int>("Length", false, TypeMemberDefinitionBase.Flags.None);
			// Each AddMethodParameter in a chain adds to the method just returned by AddMethod.
			// Split therefore takes one string parameter, and Substring on the next line takes two
			// int parameters in the order given.
			typeBuilder.AddMethod<string[]>("Split", false).AddMethodParameter<string>("separator_string", false, false);
			typeBuilder.AddMethod<string>("Substring", false).AddMethodParameter<int>("first_pos", false, false).AddMethodParameter<int>("length", false, false);
			typeBuilder.AddMethod<string>("ToLower", false);
			typeBuilder.AddMethod<string>("ToUpper", false);
			// Trim, TrimEnd and TrimStart each take a single string named trim_chars, not a
			// character array.
			typeBuilder.AddMethod<string>("Trim", false).AddMethodParameter<string>("trim_chars", false, false);
			typeBuilder.AddMethod<string>("TrimEnd", false).AddMethodParameter<string>("trim_chars", false, false);
			typeBuilder.AddMethod<string>("TrimStart", false).AddMethodParameter<string>("trim_chars", false, false);
			// Compare and IndexOf are registered twice, first as static, then as instance members
			// of String. GPL code can call them either way.
			this.InitializeStringMethods(typeBuilder, true);
			this.InitializeStringMethods(typeBuilder, false);
		}

		/// <summary>
		/// Initializes system array methods to match Gpl language requirements
		/// </summary>
		/// <param name="typeBuilder">Builder used to generate the type definitions</param>
		private void InitializeArray(GplTypeBuilder typeBuilder)
		{
			// Opens Array; the three properties below attach to it.
			typeBuilder.CreateBaseType("Array");
			typeBuilder.AddProperty<int>("Length", false, TypeMemberDefinitionBase.Flags.None);
			// GetUpperBound is modelled as an indexed property that takes a dimension parameter,
			// added with AddPropertyParameter rather than AddMethodParameter.
			typeBuilder.AddProperty<int>("GetUpperBound", false, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("dimension", false, false);
			typeBuilder.AddProperty<int>("Rank", false, TypeMemberDefinitionBase.Flags.None);
		}

		/// <summary>
		/// Initializes system string static and non-static methods to match Gpl language requirements
		/// </summary>
		/// <param name="typeBuilder">Builder used to generate the type definitions</param>
		private void InitializeStringMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// The isStatic flag from the caller is the only thing that differs between the two
			// registrations, so both copies have identical parameter lists.
			typeBuilder.AddMethod<string>("Compare", isStatic).AddMethodParameter<string>("string_a", false, false).AddMethodParameter<string>("string_b", false, false).AddMethodParameter<bool>("ignore_case", false, false);
			typeBuilder.AddMethod<int>("IndexOf", isStatic).AddMethodParameter<string>("string_s", false, false).AddMethodParameter<bool>("start", false, false);
		}

		/// <summary>
		/// Initializes the Gpl types to match Gpl language requirements.
		/// </summary>
		/// <param name="typeBuilder">Builder used to generate the type definitions</param>
		private void InitializeGplTypes(GplTypeBuilder typeBuilder)
		{
			// Each call below opens its own type before adding members, so they may run in any
			// order as far as member placement goes. Types refer to each other by name strings,
			// and some names are used before the type is created: Latch uses "Location" before
			// InitializeLocation, and Move uses "Profile" and "Thread" before those types exist.
			this.InitializeConsole(typeBuilder);
			this.InitializeController(typeBuilder);
			this.InitializeException(typeBuilder);
			this.InitializeFile(typeBuilder);
			this.InitializeIPEndPoint(typeBuilder);
			this.InitializeLatch(typeBuilder);
			this.InitializeLocation(typeBuilder);
			this.InitializeMath(typeBuilder);
			this.InitializeModbus(typeBuilder);
			this.InitializeMove(typeBuilder);
			this.InitializeProfile(typeBuilder);
			this.InitializeRefFrame(typeBuilder);
			this.InitializeRobot(typeBuilder);
			this.InitializeSignal(typeBuilder);
			this.InitializeSocket(typeBuilder);
			this.InitializeStreamReader(typeBuilder);
			this.InitializeStreamWriter(typeBuilder);
			this.InitializeTcpClient(typeBuilder);
			this.InitializeTcpListener(typeBuilder);
			this.InitializeThread(typeBuilder);
			this.InitializeUdpClient(typeBuilder);
			this.InitializeVision(typeBuilder);
			this.InitializeVisResult(typeBuilder);
			this.InitializeXmlDoc(typeBuilder);
			this.InitializeXmlNode(typeBuilder);
		}

		/// <summary>
		/// Console has no constructor. Its members are produced by running InitializeConsoleMethods
		/// once as static and once as instance.
		/// </summary>
		private void InitializeConsole(GplTypeBuilder typeBuilder)
		{
			typeBuilder.CreateType("Console");
			this.InitializeConsoleMethods(typeBuilder, true); // static methods
			this.InitializeConsoleMethods(typeBuilder, false); // Instance/non-static methods
		}

		/// <summary>
		/// The non-generic AddMethod is used where no result type is given. The single Value
		/// parameter is typed object, so the model accepts an argument of any type.
		/// </summary>
		private void InitializeConsoleMethods(GplTypeBuilder builder, bool isStatic)
		{
			builder.AddMethod("Write", isStatic).AddMethodParameter<object>("Value", false, false);
			builder.AddMethod("WriteLine", isStatic).AddMethodParameter<object>("Value", false, false);
		}

		/// <summary>
		/// Controller's members all come from InitializeControllerMethods, run once with isStatic
		/// true and once with false.
		/// </summary>
		private void InitializeController(GplTypeBuilder typeBuilder)
		{
			typeBuilder.CreateType("Controller");
			this.InitializeControllerMethods(typeBuilder, true); // static methods
			this.InitializeControllerMethods(typeBuilder, false); // Instance/non-static methods
		}

		/// <summary>
		/// The AddConstructor call sits inside the method that runs for both passes, so it executes
		/// on each of the two calls.
		/// </summary>
		private void InitializeControllerMethods(GplTypeBuilder builder, bool isStatic)
		{
			builder.AddConstructor(false);
			builder.AddMethod("Command", isStatic).AddMethodParameter<string>("command_string", false, false);
			builder.AddMethod("Format", isStatic).AddMethodParameter<string>("expression", false, false).AddMethodParameter<string>("format_s", false, false);
			builder.AddMethod("Load", isStatic).AddMethodParameter<string>("project_folder_path", false, false);
			// ShowDialog has two overloads: this one ends with text_field, and the next one stops
			// after button_index. ShowDialogMCP below follows the same four- and three-parameter
			// pattern.
			builder.AddMethod("ShowDialog", isStatic).AddMethodParameter<string>("button_labels", false, false).AddMethodParameter<string>("message", false, false).AddMethodParameter<int>("button_index", false, false).AddMethodParameter<string>("text_field", false, false);
			builder.AddMethod("ShowDialog", isStatic).AddMethodParameter<string>("button_labels", false, false).AddMethodParameter<string>("message", false, false).AddMethodParameter<int>("button_index", false, false);
			builder.AddMethod("ShowDialogMCP", isStatic).AddMethodParameter<string>("button_mask", false, false).AddMethodParameter<string>("message", false, false).AddMethodParameter<int>("button_return", false, false).AddMethodParameter<string>("text_field", false, false);
			builder.AddMethod("ShowDialogMCP", isStatic).AddMethodParameter<string>("button_mask", false, false).AddMethodParameter<string>("message", false, false).AddMethodParameter<int>("button_return", false, false);
			builder.AddMethod("SleepTick", isStatic).AddMethodParameter<int>("ticks", true, false);
			builder.AddMethod("SystemMessage", isStatic).AddMethodParameter<string>("message", true, false);
			builder.AddMethod("Unload", isStatic).AddMethodParameter<string>("project_name", true, false);
			// ErrorLog exists both as a property and as a method that takes an entry index.
			// Property and method share the same name.
			builder.AddProperty<string>("ErrorLog", isStatic, TypeMemberDefinitionBase.Flags.None);
			builder.AddMethod("ErrorLog", isStatic).AddMethodParameter<int>("entry", false, false);
			// PDb and PDbNum each have two indexed forms: four int parameters, or the same four
			// plus key. PDb returns string and PDbNum returns double.
			builder.AddProperty<string>("PDb", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("dataid", false, false).AddPropertyParameter<int>("unit", false, false).AddPropertyParameter<int>("unit2", false, false).AddPropertyParameter<int>("array_index", false, false);
			builder.AddProperty<string>("PDb", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("dataid", false, false).AddPropertyParameter<int>("unit", false, false).AddPropertyParameter<int>("unit2", false, false).AddPropertyParameter<int>("array_index", false, false).AddPropertyParameter<int>("key", false, false);
			builder.AddProperty<double>("PDbNum", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("dataid", false, false).AddPropertyParameter<int>("unit", false, false).AddPropertyParameter<int>("unit2", false, false).AddPropertyParameter<int>("array_index", false, false);
			builder.AddProperty<double>("PDbNum", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("dataid", false, false).AddPropertyParameter<int>("unit", false, false).AddPropertyParameter<int>("unit2", false, false).AddPropertyParameter<int>("array_index", false, false).AddPropertyParameter<int>("key", false, false);
			// PowerEnabled is registered once without parameters and once with a timeout
			// parameter.
			builder.AddProperty<bool>("PowerEnabled", isStatic, TypeMemberDefinitionBase.Flags.None);
			builder.AddProperty<bool>("PowerEnabled", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("timeout", true, false);
			builder.AddProperty<double>("SystemSpeed", isStatic, TypeMemberDefinitionBase.Flags.None);
			builder.AddProperty<bool>("PowerState", isStatic, TypeMemberDefinitionBase.Flags.None);
			builder.AddProperty<bool>("RecordButton", isStatic, TypeMemberDefinitionBase.Flags.None);
			builder.AddProperty<bool>("SoftEStop", isStatic, TypeMemberDefinitionBase.Flags.None);
			// Tick and Timer are the only Controller properties flagged IsReadOnly.
			builder.AddProperty<double>("Tick", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly);
			builder.AddProperty<double>("Timer", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly);
		}

		private void InitializeException(GplTypeBuilder typeBuilder)
		{
			// Exception gets one constructor with no parameters. Its members are all instance
			// members, with no static pass.
			typeBuilder.CreateType("Exception");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<int>("Axis", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<string>("Details", false, TypeMemberDefinitionBase.Flags.IsWriteOnly);
			typeBuilder.AddProperty<int>("ErrorCode", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<string>("Message", false, TypeMemberDefinitionBase.Flags.IsWriteOnly);
			typeBuilder.AddProperty<int>("Qualifier", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<bool>("RobotError", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("RobotNum", false, TypeMemberDefinitionBase.Flags.None);
			// A return type that is one of the GPL types built here is passed by name as a third
			// string argument. A generic argument is not used, because no CLR type is passed for
			// it.
			typeBuilder.AddMethod("Clone", false, "Exception");
			typeBuilder.AddMethod("UpdateErrorCode", false);
		}

		private void InitializeFile(GplTypeBuilder typeBuilder)
		{
			// File has no constructor; its members come from InitializeFileMethods, run once as
			// static and once as instance.
			typeBuilder.CreateType("File");
			this.InitializeFileMethods(typeBuilder, true); // static methods
			this.InitializeFileMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeFileMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			typeBuilder.AddMethod<int>("ComputeCRC", isStatic).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddMethod<int>("ComputeLength", isStatic).AddMethodParameter<string>("path", false, false);
			// Copy takes source_file, destination_file and overwrite, with overwrite typed string
			// in this model.
			typeBuilder.AddMethod("Copy", isStatic).AddMethodParameter<string>("source_file", false, false).AddMethodParameter<string>("destination_file", false, false).AddMethodParameter<string>("overwrite", true, false);
			typeBuilder.AddMethod("CreateDirectory", isStatic).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddMethod("DeleteDirectory", isStatic).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddMethod("DeleteFile", isStatic).AddMethodParameter<string>("path", false, false);
			// GetDirectories and GetFiles return string arrays through the generic form
			// AddMethod<string[]>.
			typeBuilder.AddMethod<string[]>("GetDirectories", isStatic).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddMethod<string[]>("GetFiles", isStatic).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddMethod<int>("Length", isStatic).AddMethodParameter<string>("path", false, false);
		}

		private void InitializeIPEndPoint(GplTypeBuilder typeBuilder)
		{
			// IPEndPoint is the type named by the "IPEndPoint" strings used in the Modbus, Socket,
			// TcpClient, TcpListener and UdpClient parameters.
			typeBuilder.CreateType("IPEndPoint");
			// AddConstructor returns something that accepts AddMethodParameter, so constructor
			// parameters are chained the same way as method parameters. Here they are IP_address
			// then port_number.
			typeBuilder.AddConstructor(true).AddMethodParameter<string>("IP_address", true, false).AddMethodParameter<int>("port_number", true, false);
			typeBuilder.AddProperty<string>("IPAddress", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<string>("Port", false, TypeMemberDefinitionBase.Flags.IsWriteOnly);
		}

		private void InitializeLatch(GplTypeBuilder typeBuilder)
		{
			// Latch gets one constructor before the two member passes, so the constructor is added
			// only once.
			typeBuilder.CreateType("Latch");
			typeBuilder.AddConstructor(false);
			this.InitializeLatchMethods(typeBuilder, true); // static methods
			this.InitializeLatchMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeLatchMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// Latch properties are all indexed by an optional-looking robot or axis parameter, or
			// take none. ErrorCode, Signal and the others flagged IsReadOnly cannot be assigned in
			// the model.
			typeBuilder.AddProperty<int>("Angle", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("axis", true, false);
			typeBuilder.AddProperty<int>("Count", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty<int>("ErrorCode", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("Signal", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("ThreadEvent", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty<double>("Timestamp", isStatic, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddMethod("Flush", isStatic).AddMethodParameter<int>("robot", false, false);
			// Location returns the GPL Location type by name, and Result returns "Latch". Latch
			// exists at this point, but Location is created only later, in InitializeLocation.
			typeBuilder.AddMethod("Location", isStatic, "Location").AddMethodParameter<int>("type", false, false);
			typeBuilder.AddMethod("Result", isStatic, "Latch").AddMethodParameter<int>("robot", false, false).AddMethodParameter<int>("no_exception", false, false);
		}

		private void InitializeLocation(GplTypeBuilder typeBuilder)
		{
			// Location is the type most other types refer to by name. Its constructor takes no
			// parameters.
			typeBuilder.CreateType("Location");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<double>("Angle", false, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("axis", false, false);
			// Angles is added with no parameters in the chain. The loop below then adds its
			// parameters through the builder itself, which relies on the builder remembering the
			// last method added.
			typeBuilder.AddMethod("Angles", false);
			
			// robot axes
			//axis_1, axis_2, ..., axis_12
			for(int i = 0; i < 12; i++)
			{
				// i runs from 0 to 11, so the names are "axis_1" for i = 0 up to "axis_12" for i =
				// 11, giving Angles 12 double parameters. Any call placed between
				// AddMethod("Angles") and this loop that adds another method would receive these
				// parameters instead.
				typeBuilder.AddMethodParameter<double>("axis_" + (i+1), true, false);
			}

			typeBuilder.AddMethod("Clone", false, "Location");
			typeBuilder.AddProperty<int>("Config", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("ConveyorLimit", false, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("mode", true, false);
			typeBuilder.AddMethod("Here", false);
			// The four-argument AddMethodParameter names a GPL type as its last argument. Here
			// Here3 takes three parameters of type "Location".
			typeBuilder.AddMethod("Here3", false).AddMethodParameter("location_0", false, false, "Location").AddMethodParameter("location_x", false, false, "Location").AddMethodParameter("location_y", false, false, "Location");
			typeBuilder.AddMethod("Inverse", false, "Location");
			typeBuilder.AddMethod("KineSol", false).AddMethodParameter<int>("mode", false, false).AddMethodParameter("location", false, false, "Location");
			// Mul both returns a Location and takes one Location parameter.
			typeBuilder.AddMethod("Mul", false, "Location").AddMethodParameter("location_0", false, false, "Location");
			typeBuilder.AddMethod("Normalize", false);
			typeBuilder.AddProperty<double>("Pitch", false, TypeMemberDefinitionBase.Flags.None);
			// Pos and PosWrtRef are properties of type Location, and RefFrame is a property of
			// type RefFrame. These use the AddProperty overload that takes a type name string
			// before the flags.
			typeBuilder.AddProperty("Pos", false, "Location", TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty("PosWrtRef", false, "Location", TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty("RefFrame", false, "RefFrame", TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("Roll", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<string>("Text", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("Type", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("X", false, TypeMemberDefinitionBase.Flags.None);
			// XYZ takes six doubles in the order x, y, z, yaw, pitch, roll. XYZInc takes only the
			// first three.
			typeBuilder.AddMethod("XYZ", false).AddMethodParameter<double>("x", true, false).AddMethodParameter<double>("y", true, false).AddMethodParameter<double>("z", true, false).AddMethodParameter<double>("yaw", true, false).AddMethodParameter<double>("pitch", true, false).AddMethodParameter<double>("roll", true, false);
			typeBuilder.AddMethod("XYZInc", false).AddMethodParameter<double>("x", true, false).AddMethodParameter<double>("y", true, false).AddMethodParameter<double>("z", true, false);
			typeBuilder.AddProperty<double>("Y", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("Yaw", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("Z", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("ZClearance", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<bool>("ZWorld", false, TypeMemberDefinitionBase.Flags.None);
			// Distance and XYZValue are added after all instance members, and so come last in
			// Location's member order. They are registered in both a static and an instance form.
			this.InitializeLocationMethods(typeBuilder, true); // static methods
			this.InitializeLocationMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeLocationMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// Distance returns double and takes two Location objects.
			typeBuilder.AddMethod<double>("Distance", isStatic).AddMethodParameter("location_object1", false, false, "Location").AddMethodParameter("location_object2", false, false, "Location");
			typeBuilder.AddMethod("XYZValue", isStatic).AddMethodParameter<double>("x", true, false).AddMethodParameter<double>("y", true, false).AddMethodParameter<double>("z", true, false).AddMethodParameter<double>("yaw", true, false).AddMethodParameter<double>("pitch", true, false).AddMethodParameter<double>("roll", true, false);
		}

		private void InitializeMath(GplTypeBuilder typeBuilder)
		{
			// Math has no constructor; all of its functions come from InitializeMathMethods run as
			// static and as instance.
			typeBuilder.CreateType("Math");
			this.InitializeMathMethods(typeBuilder, true); // static methods
			this.InitializeMathMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeMathMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			typeBuilder.AddMethod<double>("Abs", isStatic).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<double>("Acos", isStatic).AddMethodParameter<double>("cosine", false, false);
			typeBuilder.AddMethod<double>("Asin", isStatic).AddMethodParameter<double>("sine", false, false);
			typeBuilder.AddMethod<double>("Atan", isStatic).AddMethodParameter<double>("tangent", false, false);
			// Atan2 takes sine_factor before cosine_factor, and the model keeps that order.
			typeBuilder.AddMethod<double>("Atan2", isStatic).AddMethodParameter<double>("sine_factor", false, false).AddMethodParameter<double>("cosine_factor", false, false);
			typeBuilder.AddMethod<double>("Ceiling", isStatic).AddMethodParameter<double>("value", false, false);
			typeBuilder.AddMethod<double>("Cos", isStatic).AddMethodParameter<double>("angle", false, false);
			typeBuilder.AddMethod<double>("Cosh", isStatic).AddMethodParameter<double>("angle", false, false);
			// E is a read-only property, while PI below is registered as a parameterless method.
			typeBuilder.AddProperty<double>("E", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddMethod<double>("Exp", isStatic).AddMethodParameter<double>("exponent", false, false);
			typeBuilder.AddMethod<double>("Floor", isStatic).AddMethodParameter<double>("value", false, false);
			typeBuilder.AddMethod<double>("Log", isStatic).AddMethodParameter<double>("value", false, false);
			typeBuilder.AddMethod<double>("Log10", isStatic).AddMethodParameter<double>("value", false, false);
			typeBuilder.AddMethod<double>("Max", isStatic).AddMethodParameter<double>("value_1", false, false).AddMethodParameter<double>("value_2", false, false);
			typeBuilder.AddMethod<double>("Min", isStatic).AddMethodParameter<double>("value_1", false, false).AddMethodParameter<double>("value_2", false, false);
			typeBuilder.AddMethod<double>("PI", isStatic);
			// Pow takes base then exponent, both doubles, and returns double.
			typeBuilder.AddMethod<double>("Pow", isStatic).AddMethodParameter<double>("base", false, false).AddMethodParameter<double>("exponent", false, false);
			typeBuilder.AddMethod<double>("Sign", isStatic).AddMethodParameter<double>("value", false, false);
			typeBuilder.AddMethod<double>("Sin", isStatic).AddMethodParameter<double>("angle", false, false);
			typeBuilder.AddMethod<double>("Sinh", isStatic).AddMethodParameter<double>("angle", false, false);
			typeBuilder.AddMethod<double>("Sqrt", isStatic).AddMethodParameter<double>("angle", false, false);
			typeBuilder.AddMethod<double>("Tan", isStatic).AddMethodParameter<double>("angle", false, false);
			typeBuilder.AddMethod<double>("Tanh", isStatic).AddMethodParameter<double>("angle", false, false);
		}
		
		private void InitializeModbus(GplTypeBuilder typeBuilder)
		{
			// Modbus has one constructor that takes an "IPEndPoint". All members are instance
			// members.
			typeBuilder.CreateType("Modbus");
			typeBuilder.AddConstructor(false).AddMethodParameter("remote_endpoint", false, false, "IPEndPoint");
			typeBuilder.AddMethod("Close", false);
			// Every Modbus parameter passes true as the last flag, unlike most parameters
			// elsewhere. The read methods take start as string, number as int and an array for the
			// results.
			typeBuilder.AddMethod("ReadCoils", false).AddMethodParameter<string>("start", false, true).AddMethodParameter<int>("number", false, true).AddMethodParameter<bool[]>("value_array", false, true);
			typeBuilder.AddMethod<int>("ReadDeviceID", false).AddMethodParameter<int>("object_id", false, true);
			typeBuilder.AddMethod("ReadDiscreteInputs", false).AddMethodParameter<string>("start", false, true).AddMethodParameter<int>("number", false, true).AddMethodParameter<bool[]>("value_array", false, true);
			typeBuilder.AddMethod("ReadHoldingRegisters", false).AddMethodParameter<string>("start", false, true).AddMethodParameter<int>("number", false, true).AddMethodParameter<int[]>("value_array", false, true);
			typeBuilder.AddMethod("ReadInputRegisters", false).AddMethodParameter<string>("start", false, true).AddMethodParameter<int>("number", false, true).AddMethodParameter<int[]>("value_array", false, true);
			typeBuilder.AddProperty<int>("Timeout", false, TypeMemberDefinitionBase.Flags.None);
			// The write methods take start plus a bool or int array. The single-write variants
			// below take a coil or register name and one value.
			typeBuilder.AddMethod("WriteMultipleCoils", false).AddMethodParameter<string>("start", false, true).AddMethodParameter<bool[]>("value_array", false, true);
			typeBuilder.AddMethod("WriteMultipleRegisters", false).AddMethodParameter<string>("start", false, true).AddMethodParameter<int[]>("value_array", false, true);
			typeBuilder.AddMethod("WriteSingleCoil", false).AddMethodParameter<string>("coil", false, true).AddMethodParameter<bool>("value", false, true);
			typeBuilder.AddMethod("WriteSingleRegister", false).AddMethodParameter<string>("register", false, true).AddMethodParameter<int>("value", false, true);
		}

		private void InitializeMove(GplTypeBuilder typeBuilder)
		{
			// Move has one constructor added before the two member passes, so the constructor is
			// not duplicated.
			typeBuilder.CreateType("Move");
			typeBuilder.AddConstructor(false);
			this.InitializeMoveMethods(typeBuilder, true); // static methods
			this.InitializeMoveMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeMoveMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// Approach, Arc, Circle, Loc and Rel take Location and Profile parameters by type
			// name. Profile is created later, in InitializeProfile.
			typeBuilder.AddMethod("Approach", isStatic).AddMethodParameter("location_1", false, false, "Location").AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("Arc", isStatic).AddMethodParameter("location_1", false, false, "Location").AddMethodParameter("location_2", false, false, "Location").AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("Circle", isStatic).AddMethodParameter("location_1", false, false, "Location").AddMethodParameter("location_2", false, false, "Location").AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("Delay", isStatic).AddMethodParameter<double>("seconds", false, false);
			// Extra takes exactly four double axis positions.
			typeBuilder.AddMethod("Extra", isStatic).AddMethodParameter<double>("axis_1_position", false, false).AddMethodParameter<double>("axis_2_position", false, false).AddMethodParameter<double>("axis_3_position", false,false).AddMethodParameter<double>("axis_4_position", false, false);
			typeBuilder.AddMethod("ForceOverlap", isStatic).AddMethodParameter<int>("mode", false, false).AddMethodParameter<double>("criterion", false, false);
			typeBuilder.AddMethod("Loc", isStatic).AddMethodParameter("location_1", false, false, "Location").AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("OneAxis", isStatic).AddMethodParameter<int>("axis", false, false).AddMethodParameter<double>("axis_position", false, false).AddMethodParameter<bool>("relative_flag", false, false).AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("Rel", isStatic).AddMethodParameter("location_1", false, false, "Location").AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("SetJogCommand", isStatic).AddMethodParameter<int>("jog_mode", false, false).AddMethodParameter<int>("jog_axis", false, false).AddMethodParameter<double>("jog_speed", false, false);
			typeBuilder.AddMethod("SetRealTimeMod", isStatic).AddMethodParameter<double[]>("changes_array", false, false);
			typeBuilder.AddMethod("SetSpeeds", isStatic).AddMethodParameter<double[]>("speeds_array", false, false).AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("SetTorques", isStatic).AddMethodParameter<double[]>("torques_array", false, false);
			typeBuilder.AddMethod("StartJogMode", isStatic);
			typeBuilder.AddMethod("StartRealTimeMod", isStatic).AddMethodParameter<double[]>("coordinates", false, false).AddMethodParameter<double>("change_type", false, false);
			// StartSpeedDAC, StartTorqueCntrl and StartVelocityCntrl end with array parameters
			// whose first flag is true, unlike the leading int parameters.
			typeBuilder.AddMethod("StartSpeedDAC", isStatic).AddMethodParameter<int>("mode", false, false).AddMethodParameter<int>("n_segments", false, false).AddMethodParameter<double[]>("speed_array", true, false).AddMethodParameter<double[]>("dac_array", true, false);
			typeBuilder.AddMethod("StartTorqueCntrl", isStatic).AddMethodParameter<int>("motor_mask", false, false).AddMethodParameter<int>("adc_mask", false, false).AddMethodParameter<double[]>("torques_array", true, false);
			typeBuilder.AddMethod("StartVelocityCntrl", isStatic).AddMethodParameter<int>("mode", false, false).AddMethodParameter<int>("adc_mask", false, false).AddMethodParameter<double[]>("speeds_array", true, false).AddMethodParameter("profile_1", false, false, "Profile");
			typeBuilder.AddMethod("StopSpecialModes", isStatic);
			// Trigger has two overloads. One ends with an int channel; the other takes a "Thread"
			// object and an event_mask instead.
			typeBuilder.AddMethod("Trigger", isStatic).AddMethodParameter<int>("mode", false, false).AddMethodParameter<double>("trigger_pt", false, false).AddMethodParameter<int>("channel", false, false);
			typeBuilder.AddMethod("Trigger", isStatic).AddMethodParameter<int>("mode", false, false).AddMethodParameter<double>("trigger_pt", false, false).AddMethodParameter("thread_object", false, false, "Thread").AddMethodParameter<int>("event_mask", true, false);
			typeBuilder.AddMethod("WaitForEOM", isStatic);
		}
		
		private void InitializeProfile(GplTypeBuilder typeBuilder)
		{
			// Profile has only instance members. Its properties are motion settings stored as
			// doubles, apart from Straight (bool) and Text (string).
			typeBuilder.CreateType("Profile");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<double>("Speed", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("Speed2", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("Accel", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("Decel", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("AccelRamp", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("DecelRamp", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<bool>("Straight", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<double>("InRange", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<string>("Text", false, TypeMemberDefinitionBase.Flags.None);
			// Clone returns a Profile by type name, following the same pattern as Location.Clone
			// and Exception.Clone.
			typeBuilder.AddMethod("Clone", false, "Profile");
		}

		private void InitializeRefFrame(GplTypeBuilder typeBuilder)
		{
			// RefFrame is the type named by Location's RefFrame property.
			typeBuilder.CreateType("RefFrame");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<int>("Type", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty("Loc", false, "Location", TypeMemberDefinitionBase.Flags.None);
			// Pos and PosWrtRef here are methods that take a Location and return a Location, while
			// on Location they are properties.
			typeBuilder.AddMethod("Pos", false, "Location").AddMethodParameter("location_object", true, false, "Location");
			typeBuilder.AddMethod("PosWrtRef", false, "Location").AddMethodParameter("location_object", true, false, "Location");
			typeBuilder.AddProperty<string>("Text", false, TypeMemberDefinitionBase.Flags.None);
			// PalletIndex, PalletMaxIndex and PalletPitch are indexed by a row_col_lay int
			// parameter.
			typeBuilder.AddProperty<int>("PalletIndex", false, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("row_col_lay", false, false);
			typeBuilder.AddProperty<int>("PalletMaxIndex", false, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("row_col_lay", false, false);
			typeBuilder.AddMethod("PalletNextPos", false);
			typeBuilder.AddProperty<int>("PalletOrder", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("PalletPitch", false, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("row_col_lay", false, false);
			typeBuilder.AddMethod("PalletRowColLay", false).AddMethodParameter<int>("row", false, false).AddMethodParameter<int>("column", false, false).AddMethodParameter<int>("layer", false, false);
			typeBuilder.AddProperty<double>("ConveyorOffset", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("ConveyorRobot", false, TypeMemberDefinitionBase.Flags.None);
		}

		private void InitializeRobot(GplTypeBuilder typeBuilder)
		{
			// Robot has no constructor; its members come from InitializeRobotMethods run as static
			// and as instance.
			typeBuilder.CreateType("Robot");
			this.InitializeRobotMethods(typeBuilder, true); // static methods
			this.InitializeRobotMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeRobotMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			typeBuilder.AddProperty<int>("Attached", isStatic, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty("Base", isStatic, "Location", TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("CartMode", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly);
			// Custom, Payload and Tool each appear twice: once flagged IsWriteOnly and once
			// flagged IsReadOnly. The read-only forms take a robot parameter, and Custom's
			// read-only form also takes index.
			typeBuilder.AddProperty<double>("Custom", isStatic, TypeMemberDefinitionBase.Flags.IsWriteOnly).AddPropertyParameter<int>("index", false, false);
			typeBuilder.AddProperty<double>("Custom", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false).AddPropertyParameter<int>("index", false, false);
			// DefLinComp is an indexed read-only property with six parameters, the last one a
			// double array.
			typeBuilder.AddProperty<double>("DefLinComp", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false).AddPropertyParameter<int>("index", false, false).AddPropertyParameter<double>("enc_start", false, false).AddPropertyParameter<double>("enc_step", false, false).AddPropertyParameter<double>("num_cor", false, false).AddPropertyParameter<double[]>("cor", false, false);
			typeBuilder.AddProperty("Dest", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false);
			typeBuilder.AddProperty("DestAngles", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false);
			// ForceAngles and ForceVector take an optional-flagged robot parameter and an array
			// whose last flag is true.
			typeBuilder.AddMethod("ForceAngles", isStatic).AddMethodParameter<int>("robot", true, false).AddMethodParameter<double[]>("angles_array", false, true);
			typeBuilder.AddProperty<bool>("ForceControl", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddMethod("ForceVector", isStatic).AddMethodParameter<int>("robot", true, false).AddMethodParameter<double[]>("cart_force", false, true);
			typeBuilder.AddMethod("Home", isStatic);
			typeBuilder.AddMethod("HomeAll", isStatic);
			typeBuilder.AddMethod("JointToMotor", isStatic).AddMethodParameter<int>("robot", false, false).AddMethodParameter<double[]>("joint_pos", false, false).AddMethodParameter<double[]>("motor_pos", false, false);
			// LastProfile is the only Robot member typed as Profile; most of the other named-type
			// members are Locations.
			typeBuilder.AddProperty("LastProfile", isStatic, "Profile", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false);
			typeBuilder.AddProperty<double>("MotorTempStatus", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false).AddPropertyParameter<int>("motor", true, false);
			typeBuilder.AddMethod("MotorToJoint", isStatic).AddMethodParameter<int>("robot", false, false).AddMethodParameter<double[]>("motor_pos", false, false).AddMethodParameter<double[]>("joint_pos", false, false);
			typeBuilder.AddProperty<double>("Payload", isStatic, TypeMemberDefinitionBase.Flags.IsWriteOnly);
			typeBuilder.AddProperty<double>("Payload", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false);
			typeBuilder.AddProperty<double>("RapidDecel", isStatic, TypeMemberDefinitionBase.Flags.IsWriteOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty("RealTimeModAcm", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty("RestartBase", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty("RestartTool", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty<int>("Selected", isStatic, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty("Source", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty("SourceAngles", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty("SpeedAngles", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			// The write-only Tool is typed Location, while the read-only Tool below is typed
			// double.
			typeBuilder.AddProperty("Tool", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsWriteOnly);
			typeBuilder.AddProperty<double>("Tool", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", false, false);
			typeBuilder.AddProperty<double>("TrajState", isStatic, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false).AddPropertyParameter<int>("mode", true, false);
			typeBuilder.AddProperty("Where", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
			typeBuilder.AddProperty("WhereAngles", isStatic, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<int>("robot", true, false);
		}

		private void InitializeSignal(GplTypeBuilder typeBuilder)
		{
			// Signal has no constructor; its two indexed properties come from
			// InitializeSignalMethods run as static and as instance.
			typeBuilder.CreateType("Signal");
			this.InitializeSignalMethods(typeBuilder, true); // static methods
			this.InitializeSignalMethods(typeBuilder, false); // Instance/non-static methods
		}

		private void InitializeSignalMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// AIO is typed float through AddProperty<float>. DIO is bool and takes a channel plus
			// a count parameter flagged true.
			typeBuilder.AddProperty<float>("AIO", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("channel", false, false);
			typeBuilder.AddProperty<bool>("DIO", isStatic, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<int>("channel", false, false).AddPropertyParameter<int>("count", true, false);
		}

		private void InitializeSocket(GplTypeBuilder typeBuilder)
		{
			// Socket has one constructor with no parameters, and every member is an instance
			// member.
			typeBuilder.CreateType("Socket");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<int>("Available", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<bool>("Blocking", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<bool>("KeepAlive", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("ReceiveTimeout", false, TypeMemberDefinitionBase.Flags.None);
			// RemoteEndPoint is modelled as a read-only int, not as an IPEndPoint.
			typeBuilder.AddProperty<int>("RemoteEndPoint", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("SendTimeout", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddMethod("Close", false);
			// Connect, ReceiveFrom and SendTo take an "IPEndPoint" by type name. The other methods
			// use only string and int parameters.
			typeBuilder.AddMethod<int>("Connect", false).AddMethodParameter("remote_endpoint", false, false, "IPEndPoint");
			// Receive marks both parameters with true as the last flag. ReceiveFrom marks
			// input_buffer and remote_endpoint that way, but not max_length.
			typeBuilder.AddMethod<int>("Receive", false).AddMethodParameter<string>("input_buffer", false, true).AddMethodParameter<int>("max_length", false, true); 
			typeBuilder.AddMethod<int>("ReceiveFrom", false).AddMethodParameter<string>("input_buffer", false, true).AddMethodParameter<int>("max_length", false, false).AddMethodParameter("remote_endpoint", false, true, "IPEndPoint");
			typeBuilder.AddMethod<int>("Send", false).AddMethodParameter<string>("output_buffer", false, false).AddMethodParameter<int>("max_length", true, false);
			typeBuilder.AddMethod<int>("SendTo", false).AddMethodParameter<string>("output_buffer", false, false).AddMethodParameter<int>("max_length", false, false).AddMethodParameter("remote_endpoint", false,true, "IPEndPoint");
		}

		private void InitializeStreamReader(GplTypeBuilder typeBuilder)
		{
			// StreamReader's only constructor takes a path. The reading methods return int (Peek,
			// Read) or string (ReadLine).
			typeBuilder.CreateType("StreamReader");
			typeBuilder.AddConstructor(true).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddMethod("Close", false);
			typeBuilder.AddMethod<int>("Peek", false);
			typeBuilder.AddMethod<int>("Read", false);
			typeBuilder.AddMethod<string>("ReadLine", false);
		}

		private void InitializeStreamWriter(GplTypeBuilder typeBuilder)
		{
			typeBuilder.CreateType("StreamWriter");
			// StreamWriter has two constructors: path alone, or path plus an append flag.
			typeBuilder.AddConstructor(true).AddMethodParameter<string>("path", false, false);
			typeBuilder.AddConstructor(true).AddMethodParameter<string>("path", false, false).AddMethodParameter<bool>("append", false, false);
			typeBuilder.AddMethod("Close", false);
			typeBuilder.AddMethod("Flush", false);
			// Write and WriteLine each have an int overload and a string overload, separated only
			// by the type of their single parameter.
			typeBuilder.AddMethod("Write", false).AddMethodParameter<int>("number", false, false);
			typeBuilder.AddMethod("Write", false).AddMethodParameter<string>("string_value", false, false);
			typeBuilder.AddMethod("WriteLine", false).AddMethodParameter<int>("number", false, false);
			typeBuilder.AddMethod("WriteLine", false).AddMethodParameter<string>("string_value", false, false);
			typeBuilder.AddProperty<bool>("AutoFlush", false, TypeMemberDefinitionBase.Flags.None);
			// NewLine is typed char through AddProperty<char>.
			typeBuilder.AddProperty<char>("NewLine", false, TypeMemberDefinitionBase.Flags.None);
		}

		private void InitializeTcpClient(GplTypeBuilder typeBuilder)
		{
			// TcpClient takes an optional-flagged "IPEndPoint". Client returns a "Socket" by name,
			// and Socket already exists at this point.
			typeBuilder.CreateType("TcpClient");
			typeBuilder.AddConstructor(true).AddMethodParameter("endpoint", true, false, "IPEndPoint");
			typeBuilder.AddMethod("Client", false, "Socket");
			typeBuilder.AddMethod("Close", false);
		}

		private void InitializeTcpListener(GplTypeBuilder typeBuilder)
		{
			typeBuilder.CreateType("TcpListener");
			// TcpListener uses the same constructor shape as TcpClient. AcceptSocket is added with
			// no return type.
			typeBuilder.AddConstructor(true).AddMethodParameter("endpoint", true, false, "IPEndPoint");
			typeBuilder.AddProperty<bool>("Pending", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddMethod("AcceptSocket", false);
			typeBuilder.AddMethod("Close", false);
			typeBuilder.AddMethod("Start", false);
			typeBuilder.AddMethod("Stop", false);
		}

		private void InitializeThread(GplTypeBuilder typeBuilder)
		{
			// Thread is created after Move, which already named "Thread" as a parameter type.
			typeBuilder.CreateType("Thread");
			// The constructor takes procedure_name, then three parameters flagged true as the
			// first flag: project_name, thread_name and stack_size.
			typeBuilder.AddConstructor(true).AddMethodParameter<string>("procedure_name", false, false).AddMethodParameter<string>("project_name", true, false).AddMethodParameter<string>("thread_name", true, false).AddMethodParameter<int>("stack_size", true, false);
			typeBuilder.AddMethod("Abort", false);
			typeBuilder.AddProperty<double>("Argument", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddMethod<int>("Join", false).AddMethodParameter<int>("millisecond_timeout", false, false);
			typeBuilder.AddProperty<string>("Name", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<string>("Project", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddMethod("Start", false);
			typeBuilder.AddMethod("Resume", false);
			typeBuilder.AddMethod("SendEvent", false).AddMethodParameter<int>("event_mask", false, false);
			typeBuilder.AddProperty<string>("StartProcedure", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddMethod("Suspend", false);
			typeBuilder.AddProperty<int>("ThreadState", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			// Unlike the other types, Thread runs the instance pass before the static pass.
			// CurrentThread, Schedule, Sleep, TestAndSet and WaitEvent therefore appear first as
			// instance members.
			this.InitializeThreadMethods(typeBuilder, false);
			this.InitializeThreadMethods(typeBuilder, true);
		}

		private void InitializeThreadMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// CurrentThread returns a "Thread" by name, which refers back to the type being built.
			typeBuilder.AddProperty("CurrentThread", isStatic, "Thread", TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddMethod("Schedule", isStatic).AddMethodParameter<int>("priority", false, false).AddMethodParameter<double>("period", false, false).AddMethodParameter<double>("high_priority_time", false, false).AddMethodParameter<double>("phase", false, false);
			typeBuilder.AddMethod("Sleep", isStatic).AddMethodParameter<int>("milliseconds", false, false);
			// TestAndSet's variable parameter has true as its last flag, as the Modbus array
			// parameters do.
			typeBuilder.AddMethod("TestAndSet", isStatic).AddMethodParameter<double>("variable", false, true).AddMethodParameter<int>("new_value", false, false);
			// WaitEvent's event_mask is typed object, while SendEvent above takes an int
			// event_mask.
			typeBuilder.AddMethod("WaitEvent", isStatic).AddMethodParameter<object>("event_mask", false, false).AddMethodParameter<int>("time_out", false, false);
		}

		private void InitializeUdpClient(GplTypeBuilder typeBuilder)
		{
			// UdpClient mirrors TcpClient: one constructor taking an "IPEndPoint", a Client method
			// returning "Socket", and Close.
			typeBuilder.CreateType("UdpClient");
			typeBuilder.AddConstructor(true).AddMethodParameter("endpoint", true, false, "IPEndPoint");
			typeBuilder.AddMethod("Client", false, "Socket");
			typeBuilder.AddMethod("Close", false);
		}

		private void InitializeVision(GplTypeBuilder typeBuilder)
		{
			// Vision has one parameterless constructor and only instance members.
			typeBuilder.CreateType("Vision");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<int>("ErrorCode", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("Instance", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<string>("IPAddress", false, TypeMemberDefinitionBase.Flags.None);
			typeBuilder.AddProperty<int>("Status", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("ResultCount", false, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<string>("vision_tool_name", true, false);
			// ToolProperty is a read/write indexed property keyed by a property name string.
			typeBuilder.AddProperty<string>("ToolProperty", false, TypeMemberDefinitionBase.Flags.None).AddPropertyParameter<string>("property_name_string", false, false);
			typeBuilder.AddMethod("Disconnect", false);
			typeBuilder.AddMethod("Process", false).AddMethodParameter<string>("vision_process_name", false, false).AddMethodParameter<string>("vision_process_id", true, false);
			// Result returns a "VisResult" by name, but VisResult is created by the next
			// Initialize call, InitializeVisResult.
			typeBuilder.AddMethod("Result", false, "VisResult").AddMethodParameter<string>("vision_tool_name", true, false).AddMethodParameter<string>("index", true, false).AddMethodParameter<string>("location_object", true, false);
		}

		private void InitializeVisResult(GplTypeBuilder typeBuilder)
		{
			// Every VisResult property is flagged IsReadOnly. Loc is typed Location by name.
			typeBuilder.CreateType("VisResult");
			typeBuilder.AddConstructor(false);
			typeBuilder.AddProperty<int>("ErrorCode", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("Id", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			// Info is indexed by a string index and returns double.
			typeBuilder.AddProperty<double>("Info", false, TypeMemberDefinitionBase.Flags.IsReadOnly).AddPropertyParameter<string>("index", false, false);
			typeBuilder.AddProperty<int>("InfoCount", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<string>("InfoString", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<double>("InspectActual", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<bool>("InspectPassed", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty("Loc", false, "Location", TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("ProcessID", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<int>("Type", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
		}

		private void InitializeXmlDoc(GplTypeBuilder typeBuilder)
		{
			// XmlDoc's constructor takes a document_name. CreateNode and DocumentElement return
			// "XmlNode", which is created only in InitializeXmlNode.
			typeBuilder.CreateType("XmlDoc");
			typeBuilder.AddConstructor(true).AddMethodParameter<string>("document_name", false, false);
			typeBuilder.AddMethod("CreateNode", false, "XmlNode").AddMethodParameter<string>("type", false, false).AddMethodParameter<string>("name", false, false);
			typeBuilder.AddMethod("DocumentElement", false, "XmlNode");
			// SaveFile and SaveString take an options int flagged true as the first flag, as
			// LoadFile and LoadString do below.
			typeBuilder.AddMethod("SaveFile", false).AddMethodParameter<string>("output_file", false, false).AddMethodParameter<int>("options", true, false);
			typeBuilder.AddMethod("SaveString", false).AddMethodParameter<string>("output_string", false, false).AddMethodParameter<int>("options", true, false);
			typeBuilder.AddProperty<string>("Message", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			// Like Thread, XmlDoc runs the instance pass before the static pass. DecodeEntities
			// and the others therefore appear first as instance members.
			this.InitializeXmlDocMethods(typeBuilder, false);
			this.InitializeXmlDocMethods(typeBuilder, true);
		}

		private void InitializeXmlDocMethods(GplTypeBuilder typeBuilder, bool isStatic)
		{
			// DecodeEntities returns an "XmlNode", while EncodeEntities returns string through the
			// generic form.
			typeBuilder.AddMethod("DecodeEntities", isStatic, "XmlNode").AddMethodParameter<string>("input_string", false, false);
			typeBuilder.AddMethod<string>("EncodeEntities", isStatic).AddMethodParameter<string>("input_string", false, false);
			typeBuilder.AddMethod("LoadFile", isStatic).AddMethodParameter<string>("input_file", false, false).AddMethodParameter<int>("options", true, false);
			typeBuilder.AddMethod("LoadString", isStatic).AddMethodParameter<string>("output_string", false, false).AddMethodParameter<int>("options", true, false);
		}

		private void InitializeXmlNode(GplTypeBuilder typeBuilder)
		{
			// XmlNode is the last GPL type created. Its navigation members (FirstChild,
			// NextSibling, ParentNode and the others) are parameterless methods returning
			// "XmlNode", not properties.
			typeBuilder.CreateType("XmlNode");
			typeBuilder.AddConstructor(false);
			// AddAttribute, AddElement, AddElementNode, SetAttribute and SetElement all take a
			// name and a value flagged true as the first flag.
			typeBuilder.AddMethod("AddAttribute", false).AddMethodParameter<string>("attribute", false, false).AddMethodParameter<string>("value", true, false);
			typeBuilder.AddMethod("AddElement", false).AddMethodParameter<string>("element", false, false).AddMethodParameter<string>("value", true, false);
			typeBuilder.AddMethod("AddElementNode", false).AddMethodParameter<string>("element", false, false).AddMethodParameter<string>("value", true, false);
			typeBuilder.AddMethod("AppendChild", false).AddMethodParameter("new_node", false, false, "XmlNode");
			typeBuilder.AddProperty<int>("ChildNodeCount", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			// Clone takes a bool deep flag and an "XmlDoc" object, and returns an XmlNode.
			typeBuilder.AddMethod("Clone", false, "XmlNode").AddMethodParameter<bool>("deep", false, false).AddMethodParameter("xmldoc_object", false, false, "XmlDoc");
			typeBuilder.AddMethod("FirstChild", false, "XmlNode");
			typeBuilder.AddMethod<string>("GetAttribute", false).AddMethodParameter<string>("attribute", false, false);
			typeBuilder.AddMethod("GetAttributeNode", false, "XmlNode").AddMethodParameter<string>("attribute", false, false);
			typeBuilder.AddMethod<string>("GetElement", false).AddMethodParameter<string>("attribute", false, false);
			typeBuilder.AddMethod("GetElementNode", false, "XmlNode").AddMethodParameter<string>("attribute", false, false);
			typeBuilder.AddMethod<bool>("HasAttribute", false).AddMethodParameter<string>("attribute", false, false);
			typeBuilder.AddMethod<bool>("HasChildNodes", false);
			typeBuilder.AddMethod<bool>("HasElement", false).AddMethodParameter<string>("element", false, false);
			// InsertAfter and InsertBefore return bool. Their ref_child parameter has the first
			// flag set to true, unlike new_child.
			typeBuilder.AddMethod<bool>("InsertAfter", false).AddMethodParameter("new_child", false, false, "XmlNode").AddMethodParameter("ref_child", true, false, "XmlNode");
			typeBuilder.AddMethod<bool>("InsertBefore", false).AddMethodParameter("new_child", false, false, "XmlNode").AddMethodParameter("ref_child", true, false, "XmlNode");
			typeBuilder.AddMethod("LastChild", false, "XmlNode");
			typeBuilder.AddProperty<string>("Name", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddMethod("NextSibling", false, "XmlNode");
			typeBuilder.AddMethod("OwnerDocument", false, "XmlNode");
			typeBuilder.AddMethod("ParentNode", false, "XmlNode");
			typeBuilder.AddMethod("PreviousSibling", false, "XmlNode");
			typeBuilder.AddMethod("RemoveAttribute", false, "XmlNode").AddMethodParameter<string>("attribute", false, false);
			typeBuilder.AddMethod("RemoveChild", false).AddMethodParameter("old_child", false, false, "XmlNode");
			// RemoveElement takes its element as an "XmlNode", while HasElement and SetElement use
			// a string element name.
			typeBuilder.AddMethod("RemoveElement", false).AddMethodParameter("element", false, false, "XmlNode");
			typeBuilder.AddMethod<bool>("ReplaceChild", false).AddMethodParameter("new_child", false, false, "XmlNode").AddMethodParameter("old_child", false, false, "XmlNode");
			typeBuilder.AddMethod("SetAttribute", false).AddMethodParameter<string>("attribute", false, false).AddMethodParameter<string>("value", true, false);
			typeBuilder.AddMethod("SetElement", false).AddMethodParameter<string>("element", false, false).AddMethodParameter<string>("value", true, false);
			typeBuilder.AddProperty<string>("Type", false, TypeMemberDefinitionBase.Flags.IsReadOnly);
			typeBuilder.AddProperty<string>("Value", false, TypeMemberDefinitionBase.Flags.None);
		}
		/// <summary>
		/// Initializes keywords to match Gpl language requirements
		/// </summary>
		/// <param name="typeBuilder">Builder used to generate the type definitions</param>
		private void InitializeKeywords(GplTypeBuilder typeBuilder)
		{
			// Runs while the builder's namespace is KeywordNamespace, so the Keyword type and all
			// of its functions sit outside Namespaces. Every function here passes true for
			// isStatic, and none is registered as instance.
			typeBuilder.CreateBaseType(KeywordType);
			typeBuilder.AddMethod<int>("Len", true).AddMethodParameter<string>("text", false, false);
			// ToBitString and FromBitString take the same type and big_endian parameters, with
			// big_endian typed double.
			typeBuilder.AddMethod<string>("ToBitString", true).AddMethodParameter<double>("expression", false, false).AddMethodParameter<string>("type", false, false).AddMethodParameter<double>("big_endian", false, false);
			typeBuilder.AddMethod<int>("FromBitString", true).AddMethodParameter<string>("text", false, false).AddMethodParameter<string>("type", false, false).AddMethodParameter<double>("big_endian", false, false);
			typeBuilder.AddMethod<string>("CStr", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<double>("Fix", true).AddMethodParameter<double>("number", false, false);
			// The conversion keywords CBool, CByte, CDbl, CInt, CShort and CSng each have two
			// overloads: one takes a double expression and one takes a string. The return type
			// comes from the generic argument, e.g. CShort returns short.
			typeBuilder.AddMethod<bool>("CBool", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<bool>("CBool", true).AddMethodParameter<string>("expression", false, false);
			typeBuilder.AddMethod<byte>("CByte", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<byte>("CByte", true).AddMethodParameter<string>("expression", false, false);
			typeBuilder.AddMethod<double>("CDbl", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<double>("CDbl", true).AddMethodParameter<string>("expression", false, false);
			typeBuilder.AddMethod<int>("CInt", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<int>("CInt", true).AddMethodParameter<string>("expression", false, false);
			typeBuilder.AddMethod<short>("CShort", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<short>("CShort", true).AddMethodParameter<string>("expression", false, false);
			typeBuilder.AddMethod<float>("CSng", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<float>("CSng", true).AddMethodParameter<string>("expression", false, false);
			typeBuilder.AddMethod<string>("Hex", true).AddMethodParameter<double>("expression", false, false);
			typeBuilder.AddMethod<int>("Int", true).AddMethodParameter<double>("expression", false, false);
			// Rnd both takes and returns float.
			typeBuilder.AddMethod<float>("Rnd", true).AddMethodParameter<float>("seed", false, false);
			// Mid takes string_exp, first_pos and length, matching the parameter shape of
			// String.Substring plus the source string.
			typeBuilder.AddMethod<string>("Mid", true).AddMethodParameter<string>("string_exp", false, false).AddMethodParameter<int>("first_pos", false, false).AddMethodParameter<int>("length", false, false);
			// Instr takes start first, then the string to search and the string to find.
			typeBuilder.AddMethod<int>("Instr", true).AddMethodParameter<int>("start", false, false).AddMethodParameter<string>("string_t", false, false).AddMethodParameter<string>("string_s", false, false);
			typeBuilder.AddMethod<int>("Asc", true).AddMethodParameter<string>("string", false, false);
			typeBuilder.AddMethod<int>("Asc", true).AddMethodParameter<string>("string", false, false);
			typeBuilder.AddMethod<string>("Chr", true).AddMethodParameter<int>("expression", false, false);
			// Format's second parameter, string_s, has the first flag set to true, unlike the
			// expression parameter before it.
			typeBuilder.AddMethod<string>("Format", true).AddMethodParameter<double>("expression", false, false).AddMethodParameter<string>("string_s", true, false);
			typeBuilder.AddMethod<string>("LCase", true).AddMethodParameter<string>("string_exp", false, false);
			typeBuilder.AddMethod<string>("UCase", true).AddMethodParameter<string>("string_exp", false, false);
		}

		/// <summary>
		/// Helper method used to redirect creating the System namespace to GlobalNamespace
		/// </summary>
		/// <param name="namespaceName">Namespace name</param>
		/// <param name="caseSensitive">Case sensitive</param>
		/// <returns>INamespaceDefinition object</returns>
		private INamespaceDefinition SystemNamespaceRedirector(string namespaceName, bool caseSensitive)
		{
			// Passed to NamespaceDefinitionCollection as the redirect callback. The check is C#
			// string inequality, which is ordinal and case-sensitive. "System" maps to the global
			// namespace, while "system" or "System.IO" return null, regardless of caseSensitive.
			if (namespaceName != "System")
				return null;

			// Returns the current GlobalNamespace property, which is set by CreateGlobalNamespace.
			// A call made before that method has run returns null.
			return this.GlobalNamespace;
		}
		#endregion
	}
}
