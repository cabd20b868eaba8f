using System.IO;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence.Versioning;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Xunit;

namespace Ralvenia.Tests.Code
{
    public class CustomStatementTests
    {
        [Fact]
        public void SavedDefinition_IsReadBackRegisteredAndGenerated()
        {
            var context = new CodeTestContext();
            var folder = Path.Combine(CodeTestContext.TempFolder(), "Statements");
            var manager = new CustomStatementDefinitionManager(context.Language, context.Log, context.Registry, folder);
            var definition = new CustomStatementDefinition(context.Language, context.Log) { Name = "Glue", Author = "Test", Description = "Dispenses glue" };
            definition.AddInput("Time", "Dispense time", CustomInputArgumentType.Double, "@TIME@");
            definition.SegmentCode = new[] { "Glue_Dispense(@TIME@)" };

            manager.AddCustomStatementDefinition(definition);

            // The manager saves each definition into its folder as the definition's identifier
            // plus ".custom".
            Assert.True(File.Exists(Path.Combine(folder, definition.Identifier + ".custom")));

            // A new session reads the folder back and registers the statement again.
            var registry = new StatementRegistry(context.Language, context.Log);
            // A fresh registry, not context.Registry, so the statement can only be there if this
            // reload registered it from the folder.
            var reloaded = new CustomStatementDefinitionManager(context.Language, context.Log, registry, folder);
            var loaded = Assert.Single(reloaded.Definitions);
            Assert.Equal(("Glue", "Test", "Dispenses glue"), (loaded.Name, loaded.Author, loaded.Description));
            Assert.Equal(new[] { "Glue_Dispense(@TIME@)" }, loaded.SegmentCode);

            var instance = registry.CreateStatement(definition.Identifier);
            // The @TIME@ placeholder in the segment code takes the input's value, so 1.5 gives
            // "Glue_Dispense(1.5)".
            instance.SetInputArgument("Time", 1.5);
            var segment = registry.GetGenerator(instance).Generate(context.Run, registry.GetStatement(instance), instance);
            Assert.Equal(new[] { "Glue_Dispense(1.5)" }, segment.Lines.Lines);

            // Removal must both unregister the statement and delete its file; the folder ends up
            // empty because only this one definition was saved into it.
            reloaded.RemoveCustomStatementDefinition(loaded);
            Assert.Empty(registry.Statements);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void NewerDefinitionOfTheSameIdentifier_ReplacesTheListedOne()
        {
            var context = new CodeTestContext();
            var manager = new CustomStatementDefinitionManager(context.Language, context.Log, context.Registry, CodeTestContext.TempFolder());
            var definition = new CustomStatementDefinition(context.Language, context.Log) { Name = "Glue", Author = "A", Description = "D" };
            manager.AddCustomStatementDefinition(definition);

            var newer = Newer(context, definition);
            manager.AddCustomStatementDefinition(newer);

            // Same identifier with a higher version replaces the listed definition; Assert.Same
            // shows the newer object itself is listed.
            Assert.Same(newer, Assert.Single(manager.Definitions));
        }

        [Fact]
        public void SequenceUpdatedToAVersionWithoutAnOutput_LosesThatOutputAndKeepsItsInputs()
        {
            var context = new CodeTestContext();
            var manager = new CustomStatementDefinitionManager(context.Language, context.Log, context.Registry, CodeTestContext.TempFolder());
            var definition = new CustomStatementDefinition(context.Language, context.Log) { Name = "Glue", Author = "A", Description = "D" };
            definition.AddInput("Result", "Previous result", CustomInputArgumentType.Double, "@RESULT@");
            definition.AddOutput(new CustomStatementOutputDefinition { Identifier = "Result", Name = "Result", ArgumentType = CustomOutputArgumentType.Double });
            definition.AddOutput(new CustomStatementOutputDefinition { Identifier = "Other", Name = "Other", ArgumentType = CustomOutputArgumentType.Double });
            manager.AddCustomStatementDefinition(definition);
            var instance = context.Add(definition.Identifier);

            var newer = Newer(context, definition);
            // The input is also named "Result", so this checks that dropping an output leaves an
            // input of the same name alone.
            newer.RemoveOutput(newer.Outputs.Single(o => o.Identifier == "Result"));
            manager.AddCustomStatementDefinition(newer);
            // The instance is brought to the newer definition's outputs by this update.
            new SequenceVersionManager(context.Registry, context.Sequence).Update();

            Assert.Equal(new[] { "Other" }, instance.OutputArguments.Select(o => o.OutputIdentifier));
            Assert.Equal(new[] { "Result" }, instance.InputArguments.Select(i => i.InputIdentifier));
        }

        /// <summary>A copy of the definition, as an imported archive brings it, one version on.</summary>
        private static CustomStatementDefinition Newer(CodeTestContext context, CustomStatementDefinition definition)
        {
            // A serialize and deserialize round trip gives a separate object that keeps the
            // identifier.
            var newer = CustomStatementDefinition.Deserialize(context.Language, context.Log, CustomStatementDefinition.Serialize(definition));
            newer.VersionNumber = definition.VersionNumber + 1;
            return newer;
        }

        [Fact]
        public void UnreadableFile_IsSkippedAndTheOthersLoad()
        {
            var context = new CodeTestContext();
            var folder = CodeTestContext.TempFolder();
            // A file with the right extension but unreadable text sits beside the valid one.
            File.WriteAllText(Path.Combine(folder, "broken.custom"), "not a definition");
            var definition = new CustomStatementDefinition(context.Language, context.Log) { Name = "Ok", Author = "A", Description = "D" };
            new CustomStatementDefinitionManager(context.Language, context.Log, context.Registry, folder).SaveCustomStatementDefinition(definition);

            var registry = new StatementRegistry(context.Language, context.Log);
            // Loading must skip the broken file yet still read and register the valid one.
            var manager = new CustomStatementDefinitionManager(context.Language, context.Log, registry, folder);

            Assert.Equal(definition.Identifier, Assert.Single(manager.Definitions).Identifier);
            Assert.Single(registry.Statements);
        }
    }
}
