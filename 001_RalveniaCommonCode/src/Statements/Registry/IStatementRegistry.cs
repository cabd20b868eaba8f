/*
 * Registry of statement definitions and statement resources that raises property change
 * notifications. A statement is registered with a generator, optionally adding a validator, or a
 * validator and an initializer, either as objects or through type parameters. Resources are
 * registered by object or by type and are found by Guid. Statement instances are created from a
 * definition type, a type object, an identifier string or a definition object. The registry maps
 * an instance back to its definition, generator, validator or initializer.
 */
using System;
using System.ComponentModel;

using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Resources;

namespace Ralvenia.Common.Code.Statements.Registry
{
	public interface IStatementRegistry : INotifyPropertyChanged
    {
		StatementDefinitionBase[] Statements { get; }
		StatementResource[] Resources { get; }

        /// <summary>
        /// Each type-parameter overload matches an object overload with the same set of parts.
        /// </summary>
        void RegisterStatement<S, G>()
            where S : StatementDefinitionBase
            where G : StatementGeneratorBase;

        void RegisterStatement(StatementDefinitionBase statement,
            StatementGeneratorBase generator);

        void RegisterStatement<S, G, V>()
            where S : StatementDefinitionBase
            where G : StatementGeneratorBase
            where V : StatementValidatorBase;

        void RegisterStatement<S, G, V, I>()
            where S : StatementDefinitionBase
            where G : StatementGeneratorBase
            where V : StatementValidatorBase
            where I : StatementArgumentInitializerBase;

        void RegisterStatement(StatementDefinitionBase statement,
            StatementGeneratorBase generator,
			StatementValidatorBase validator);

        void RegisterStatement(StatementDefinitionBase statement, 
            StatementGeneratorBase generator, 
            StatementValidatorBase validator,
            StatementArgumentInitializerBase initializer);

        void RegisterResource(StatementResource resource);

        void RegisterResource<T>()
            where T : StatementResource;

		/// <summary>
		/// Removal mirrors registration, with one method for statements and one for resources.
		/// </summary>
		void UnregisterStatement(StatementDefinitionBase statement);

		void UnregisterResource(StatementResource resource);

        StatementInstance CreateStatement<T>()
            where T: StatementDefinitionBase;

        StatementInstance CreateStatement(Type type);

        StatementInstance CreateStatement(string identifier);

		StatementInstance CreateStatement(StatementDefinitionBase statement, bool throwOnFail = true);

        /// <summary>
        /// Returns the registry entry for the definition type T.
        /// </summary>
        StatementRegistryItem GetStatementDetails<T>() where T : StatementDefinitionBase;

        StatementGeneratorBase GetGenerator(StatementInstance statementInstance);

        StatementValidatorBase GetValidator(StatementInstance statementInstance);

        StatementArgumentInitializerBase GetInitializer(StatementInstance statementInstance);

        StatementDefinitionBase GetStatement(StatementInstance statementInstance);

        StatementResource GetResource(Guid identifier);

        bool IsStatementRegistered(StatementInstance statementInstance);

        bool IsResourceRegistered(Guid identifier);
    }
}
