using System;
using System.Linq;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Xunit;

namespace Ralvenia.Tests.Code
{
    public class StatementRegistryTests
    {
        [Fact]
        public void StandardStatements_AreRegisteredWithTranslatedTextsAndInitializedArguments()
        {
            var context = new CodeTestContext();

            // Single also proves the standard set registers Move exactly once.
            var move = context.Registry.Statements.OfType<MoveStatement>().Single();
            Assert.Equal("Move", move.DisplayName);
            Assert.Equal("Motion", move.Category);
            var instance = context.Registry.CreateStatement<MoveStatement>();
            // A created instance already holds default argument values, not unset ones.
            Assert.Equal(MoveMode.Move, instance.GetInputArgument<MoveMode>(MoveStatement.Argument_Mode));
            Assert.Equal(25.4, instance.GetInputArgument<double>(MoveStatement.Argument_Height));
            // The context has already registered If, so registering it again must throw.
            Assert.Throws<InvalidOperationException>(() => context.Registry.RegisterStatement<IfStatement, IfGenerator>());
            // An unknown identifier throws rather than giving null.
            Assert.Throws<InvalidOperationException>(() => context.Registry.CreateStatement("GPL_NotThere"));
        }

        [Fact]
        public void Sequence_SavedAndDeserialized_KeepsStatesStatementsAndTransitions()
        {
            var context = new CodeTestContext();
            var move = context.Add(MoveStatement.Statement_Identifier);
            move.SetInputArgument(MoveStatement.Argument_Location, context.Location("P1"));
            // Disabled so that the round trip has to carry the flag, not just the statement.
            move.Disabled = true;

            // Deserialize restores the concrete type from the saved data; the cast fails if that
            // is not a GplSequence.
            var copy = (GplSequence)DataTypeBase.Deserialize(context.Language, context.Log, context.Sequence.Save(""));

            Assert.Equal(context.Sequence.States.Select(s => s.Name), copy.States.Select(s => s.Name));
            // Added statements sit in the second state, States[1].
            var loaded = Assert.Single(copy.States[1].Instructions);
            Assert.Equal((move.Identifier, true), (loaded.Identifier, loaded.Disabled));
            Assert.Equal("P1", loaded.GetInputArgument<Ralvenia.Common.Code.DataTypes.Gpl.GplLocationLink>(MoveStatement.Argument_Location).Name);
            // Assert.Same: transitions must target the copy's own state objects, not equal-looking
            // ones.
            Assert.Same(copy.States[1], copy.States[0].SuccessTransition.Target);
            Assert.Same(copy.States[2], copy.States[1].ErrorTransition.Target);
        }
    }
}
