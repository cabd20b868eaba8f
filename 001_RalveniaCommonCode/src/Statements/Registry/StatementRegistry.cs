using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Registry
{
	/// <summary>
	/// Stores all statements registered within an instance of the editor. These statements
	/// will be added to the toolbox and new statements such as <see cref="StatementAssignment">Assignment</see> or
	/// <see cref="StatementIf">If</see> can be created. Furthermore, through the statement registry
	/// validators and generators can be assigned and accessed.
	/// </summary>

	public class StatementRegistry : PropertyNotifierBase, IStatementRegistry
	{
		private readonly ILogService logService;
		private readonly ILanguageService languageService;

		#region Fields

		/// <summary>
		/// Guards items and resources. The public getters return copies, so callers can enumerate
		/// without holding the lock.
		/// </summary>
		private readonly Object lockObject;
		private readonly List<StatementRegistryItem> items;
		private readonly List<StatementResource> resources;

		#endregion

		#region Properties
		/// <summary>
		/// Returns a snapshot. Later registrations do not change an array that was already
		/// returned.
		/// </summary>
		public StatementDefinitionBase[] Statements
		{
			get { lock (lockObject) { return items.Select(i => i.Statement).ToArray(); } }
		}
		
		public StatementResource[] Resources
		{
			get { lock (lockObject) { return resources.ToArray(); } }
		}
		#endregion

		#region Constructor

		public StatementRegistry(ILanguageService languageService, ILogService logService) : base(languageService, logService)
		{
			this.languageService = languageService;
			this.logService = logService;

			lockObject = new Object();
			items = new List<StatementRegistryItem>();
			resources = new List<StatementResource>();
		}

		#endregion

		#region Registration
		
		/// <summary>
		/// Registers a new statement to the editor.
		/// </summary>
		/// <typeparam name="S">The type of the statement.</typeparam>
		/// <typeparam name="G">The type of the generator assigned to the statement.</typeparam>
		public void RegisterStatement<S, G>() where S : StatementDefinitionBase where G : StatementGeneratorBase
		{
			// Uses the base validator type, which the three-type overload creates with the
			// language service.
			RegisterStatement<S, G, StatementValidatorBase>();
		}

		/// <summary>
		/// Registers a new statement to the editor.
		/// </summary>
		/// <param name="statement">The statement instance.</param>
		/// <param name="generator">The generator instance.</param>
		public void RegisterStatement(StatementDefinitionBase statement, StatementGeneratorBase generator)
		{
			// Uses the base validator and the base argument initializer as defaults.
			RegisterStatement(statement, generator, 
				new StatementValidatorBase(languageService), new StatementArgumentInitializerBase(languageService, logService));
		}

		/// <summary>
		/// Registers a new statement to the editor.
		/// </summary>
		/// <typeparam name="S">The type of the statement.</typeparam>
		/// <typeparam name="G">The type of the generator assigned to the statement.</typeparam>
		/// <typeparam name="V">The type of the validator assigned to the statement.</typeparam>
		public void RegisterStatement<S, G, V>() where S : StatementDefinitionBase where G : StatementGeneratorBase where V : StatementValidatorBase
		{
			// Each type needs a public constructor that takes only the language service. Activator
			// throws if none exists.
			var statement = (S)Activator.CreateInstance(typeof(S), languageService);
			var generator = (G)Activator.CreateInstance(typeof(G), languageService);
			var validator = (V)Activator.CreateInstance(typeof(V), languageService);
			RegisterStatement(statement, generator, validator, new StatementArgumentInitializerBase(languageService, logService));
		}

		/// <summary>
		/// Registers a new statement to the editor.
		/// </summary>
		/// <typeparam name="S">The type of the statement.</typeparam>
		/// <typeparam name="G">The type of the generator assigned to the statement.</typeparam>
		/// <typeparam name="V">The type of the validator assigned to the statement.</typeparam>
		/// <typeparam name="I">The type of the initializer assigned to the statement.</typeparam>
		public void RegisterStatement<S, G, V, I>() where S : StatementDefinitionBase where G : StatementGeneratorBase 
			where V : StatementValidatorBase where I : StatementArgumentInitializerBase
		{
			var statement = (S)Activator.CreateInstance(typeof(S), languageService);
			var generator = (G)Activator.CreateInstance(typeof(G), languageService);
			var validator = (V)Activator.CreateInstance(typeof(V), languageService);
			// Initializer types need both the language and log services, unlike the other three
			// types.
			var initializer = (I)Activator.CreateInstance(typeof(I), languageService, logService);
			RegisterStatement(statement, generator, validator, initializer);
		}

		/// <summary>
		/// Registers a new statement to the editor.
		/// </summary>
		/// <param name="statement">The statement instance.</param>
		/// <param name="generator">The generator instance.</param>
		/// <param name="validator">The validator instance.</param>
		public void RegisterStatement(StatementDefinitionBase statement, StatementGeneratorBase generator,
			StatementValidatorBase validator)
		{
			RegisterStatement(statement, generator, validator, new StatementArgumentInitializerBase(languageService, logService));
		}

		/// <summary>
		/// Registers a new statement to the editor.
		/// </summary>
		/// <param name="statement">The statement instance.</param>
		/// <param name="generator">The generator instance.</param>
		/// <param name="validator">The validator instance.</param>
		/// <param name="initializer">The initializer instance.</param>
		public void RegisterStatement(StatementDefinitionBase statement, StatementGeneratorBase generator,
			StatementValidatorBase validator, StatementArgumentInitializerBase initializer)
		{
			// Statement identifiers must be unique. A duplicate throws before anything is added.
			if (Statements.Any(s => s.Identifier == statement.Identifier))
			{
				throw new InvalidOperationException(Translate("Code_StatementRegistry_DuplicateStatementIdentifier"));
			}

			lock (lockObject)
			{
				items.Add(new StatementRegistryItem(statement, validator, generator, initializer));
			}

			// Raised after the lock is released, so handlers never run while it is held.
			OnPropertyChanged("Statements");
		}

		/// <summary>
		/// Registers a new resource. Resources contain data that can be attached to statements, e.g.
		/// for display of a graph.
		/// </summary>
		/// <param name="resource">The resource to register.</param>
		public void RegisterResource(StatementResource resource)
		{
			// Resource identifiers must be unique. A duplicate throws before anything is added.
			if (Resources.Any(r => r.Identifier == resource.Identifier))
			{
				throw new InvalidOperationException(Translate("Code_StatementRegistry_DuplicateResourceIdentifier"));
			}

			lock (lockObject)
			{
				resources.Add(resource);
			}

			OnPropertyChanged("Resources");
		}

		/// <summary>
		/// Registers a new resource. Resources contain data that can be attached to statements, e.g. for
		/// display of a graph.
		/// </summary>
		/// <typeparam name="T">The type of the new resource.</typeparam>
		public void RegisterResource<T>() where T : StatementResource
		{
			// Resource types need a constructor that takes the language and log services.
			var resource = (T)Activator.CreateInstance(typeof(T), languageService, logService);
			RegisterResource(resource);
		}

		/// <summary>
		/// Unregisters a currently registered statement.
		/// </summary>
		/// <param name="statement">The statement to unregister.</param>
		public void UnregisterStatement(StatementDefinitionBase statement)
		{
			lock (lockObject)
			{
				// Matches the definition object itself, not its identifier. GetRegistryItem takes
				// the same lock again, which Monitor allows on the same thread.
				var item = GetRegistryItem(i => i.Statement == statement);
				if (item != null)
				{
					items.Remove(item);
				}
			}

			// Raised even when nothing was removed.
			OnPropertyChanged("Statements");
		}

		/// <summary>
		/// Unregisters a currently registered resource.
		/// </summary>
		/// <param name="resource">The resource to unregister.</param>
		public void UnregisterResource(StatementResource resource)
		{
			lock (lockObject)
			{
				// An unknown resource is ignored, but the notification below still fires.
				resources.Remove(resource);
			}

			OnPropertyChanged("Resources");
		}

		#endregion

		#region Instantiation

		/// <summary>
		/// Creates a statement. This statement is automatically initialized with its input values.
		/// </summary>
		/// <typeparam name="T">The type of the statement.</typeparam>
		/// <returns>The new statement instance.</returns>
		/// <exception cref="System.InvalidOperationException">If the statement type has not been
		/// registered.</exception>
		public StatementInstance CreateStatement<T>() where T : StatementDefinitionBase
		{
			return CreateStatement(typeof(T));
		}

		/// <summary>
		/// Creates a statement. This statement is automatically initialized with its input values.
		/// </summary>
		/// <param name="type">The type of the statement.</param>
		/// <returns>The new statement instance.</returns>
		/// <exception cref="System.InvalidOperationException">If the statement type has not been
		/// registered.</exception>
		public StatementInstance CreateStatement(Type type)
		{
			// Matches the exact runtime type, so a subclass of a registered statement type is not
			// found.
			var registryItem = GetRegistryItem(i => i.Statement.GetType() == type);
			if (registryItem == null)
			{
				throw new InvalidOperationException("Statement is not registered");
			}

			var statement = new StatementInstance(languageService, logService, registryItem.Statement);
			// Every new instance goes through the registered initializer to receive its input
			// values.
			registryItem.Initializer.Initialize(statement);
			return statement;
		}

		/// <summary>
		/// Creates a statement. This statement is automatically initialized with its input values.
		/// </summary>
		/// <param name="identifier">The identifier of the statement.</param>
		/// <returns>The new statement instance.</returns>
		/// <exception cref="System.InvalidOperationException">If the statement type has not been
		/// registered.</exception>
		public StatementInstance CreateStatement(string identifier)
		{
			var registryItem = GetRegistryItem(i => i.Statement.Identifier == identifier);
			if (registryItem == null)
			{
				throw new InvalidOperationException("Statement is not registered");
			}

			var statement = new StatementInstance(languageService, logService, registryItem.Statement);
			registryItem.Initializer.Initialize(statement);
			return statement;
		}

		/// <summary>
		/// Creates a statement. This statement is automatically initialized with its input values.
		/// </summary>
		/// <param name="statement">The definition of the statement.</param>
		/// <returns>The new statement instance.</returns>
		/// <exception cref="System.InvalidOperationException">If the statement type has not been
		/// registered.</exception>
		public StatementInstance CreateStatement(StatementDefinitionBase statement, bool throwOnFail = true)
		{
			// Matches the registered object itself. A different definition that only shares its
			// identifier is not found.
			var registryItem = GetRegistryItem(i => i.Statement == statement);
			if (registryItem == null)
			{
				// When throwOnFail is false, callers get null instead of an exception.
				if (throwOnFail)
				{
					throw new InvalidOperationException("Statement is not registered");
				}

				return null;
			}
			var instance = new StatementInstance(languageService, logService, statement);
			registryItem.Initializer.Initialize(instance);
			return instance;
		}
		#endregion

		#region Retrieval

		/// <summary>
		/// Returns the registry item of a statement.
		/// </summary>
		/// <typeparam name="T">The statement type.</typeparam>
		/// <returns>The registry item.</returns>
		public StatementRegistryItem GetStatementDetails<T>() where T : StatementDefinitionBase
		{
			lock (lockObject)
			{
				return GetRegistryItem(i => i.Statement.GetType() == typeof(T));
			}
		}

		/// <summary>
		/// Gets the generator of a given statement instance.
		/// </summary>
		/// <param name="statementInstance">The statement instance.</param>
		/// <returns>The generator associated with the given statement instance.</returns>
		public StatementGeneratorBase GetGenerator(StatementInstance statementInstance)
		{
			// Instances resolve through StatementIdentifier to whichever registered definition
			// currently carries that identifier.
			var registryItem = GetRegistryItem(i => i.Statement.Identifier == statementInstance.StatementIdentifier);
			if (registryItem == null)
			{
				throw new InvalidOperationException("Statement is not registered");
			}

			return registryItem.Generator;
		}

		/// <summary>
		/// Gets the validator of a given statement instance.
		/// </summary>
		/// <param name="statementInstance">The statement instance.</param>
		/// <returns>The validator associated with the given statement instance.</returns>
		public StatementValidatorBase GetValidator(StatementInstance statementInstance)
		{
			var registryItem = GetRegistryItem(i => i.Statement.Identifier == statementInstance.StatementIdentifier);
			if (registryItem == null)
			{
				throw new InvalidOperationException("Statement is not registered");
			}

			return registryItem.Validator;
		}

		/// <summary>
		/// Gets the initializer of a given statement instance.
		/// </summary>
		/// <param name="statementInstance">The statement instance.</param>
		/// <returns>The initializer associated with the given statement instance.</returns>
		public StatementArgumentInitializerBase GetInitializer(StatementInstance statementInstance)
		{
			var registryItem = GetRegistryItem(i => i.Statement.Identifier == statementInstance.StatementIdentifier);
			if (registryItem == null)
			{
				throw new InvalidOperationException("Statement is not registered");
			}
			return registryItem.Initializer;
		}

		/// <summary>
		/// Gets the statement that is associated with a given statement instance.
		/// </summary>
		/// <param name="statementInstance">The statement instance.</param>
		/// <returns>The statement associated with the statement instance.</returns>
		public StatementDefinitionBase GetStatement(StatementInstance statementInstance)
		{
			// Unlike the other lookups, this never throws. An unregistered statement maps to a new
			// UnknownStatement on each call.
			var registryItem = GetRegistryItem(i => i.Statement.Identifier == statementInstance.StatementIdentifier);

			if (registryItem == null)
			{
				return new UnknownStatement(languageService, statementInstance);
			}

			return registryItem.Statement;
		}

		/// <summary>
		/// Gets a resource with a given (GUID) identifier.
		/// </summary>
		/// <param name="identifier">The identifier of the resource.</param>
		/// <returns>The resource instance.</returns>
		public StatementResource GetResource(Guid identifier)
		{
			// Returns null when no resource has the identifier.
			return Resources.FirstOrDefault(r => r.Identifier == identifier);
		}
		#endregion

		#region Query

		/// <summary>
		/// Gets whether the statement associated with the specified statement instance is registered.
		/// </summary>
		/// <param name="statementInstance">The statement instance.</param>
		/// <returns>True if registered, false otherwise.</returns>
		public bool IsStatementRegistered(StatementInstance statementInstance)
		{
			return GetRegistryItem(i => i.Statement.Identifier == statementInstance.StatementIdentifier) != null;
		}

		/// <summary>
		/// Gets whether a specified resource is registered.
		/// </summary>
		/// <param name="identifier">The identifier of the resource to check.</param>
		/// <returns>True if registered, false otherwise.</returns>
		public bool IsResourceRegistered(Guid identifier)
		{
			return resources.Any(r => r.Identifier == identifier);
		}
		#endregion

		/// <summary>
		/// The first match wins, and null means no match. The lock is held during the scan so the
		/// list cannot change midway.
		/// </summary>
		private StatementRegistryItem GetRegistryItem(Func<StatementRegistryItem, bool> condition)
		{
			lock (lockObject)
			{
				return items.FirstOrDefault(i => condition(i));
			}
		}
	}
}
