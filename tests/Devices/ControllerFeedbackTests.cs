using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Dialog;
using Ralvenia.Common.Communication.Managers.Execution;
using Xunit;

namespace Ralvenia.Tests.Devices
{
    /// <summary>What the controller reports back, handed on by the managers, against the stand-in controller.</summary>
    [Collection("Devices")]
    public class ControllerFeedbackTests
    {
        private readonly DeviceFixture fixture;

        public ControllerFeedbackTests(DeviceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CompileOfUnloadedProjectHandsOnItsErrorAndCompileOnceLoadedClearsIt()
        {
            using (var session = new ControllerSession(fixture))
            {
                ExecutionManager execution = session.Add(new ExecutionManager(session.LanguageService, session.LogService, session.Controller));
                ProjectCompilationError[] errors = null;
                // A null array means the event has not been raised yet, which is why errors is
                // reset before the second compile.
                execution.ProjectCompiled += (project, e) => errors = e;

                execution.CompileProject("Compiled");
                ControllerSession.Wait(() => errors != null);
                ProjectCompilationError error = Assert.Single(errors);
                Assert.Equal("Compiled", error.Project);
                // Compiling an unloaded project still raises ProjectCompiled, carrying a single
                // error, rather than throwing.
                Assert.Equal("Project not loaded", error.Message);

                session.LoadProject("Compiled");
                errors = null;
                execution.CompileProject("Compiled");
                ControllerSession.Wait(() => errors != null);
                // An empty array, not null, marks a compile without errors.
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void BreakpointToggledWhileRunningIsHandedOnAddedThenRemoved()
        {
            using (var session = new ControllerSession(fixture))
            {
                session.LoadProject("Toggled");
                ExecutionManager execution = session.Add(new ExecutionManager(session.LanguageService, session.LogService, session.Controller));
                BreakpointInfo[] added = null, removed = null;
                // removed is assigned before added because the wait watches added, so removed is
                // already set once the wait ends.
                execution.BreakpointsChanged += (a, r) => { removed = r; added = a; };
                execution.RunProject("Toggled", false);
                ControllerSession.Wait(() => execution.IsProjectRunning("Toggled"));

                // The same line is toggled twice: the first toggle adds the breakpoint, the second
                // removes it.
                execution.ToggleBreakpoint("Toggled", "Main.gpl", 2);
                ControllerSession.Wait(() => added != null);
                // The filter on project name ignores breakpoints that other projects on the shared
                // controller may hold.
                Assert.Equal(2, Assert.Single(added, b => b.ProjectName == "Toggled").FileLine);

                added = null;
                execution.ToggleBreakpoint("Toggled", "Main.gpl", 2);
                ControllerSession.Wait(() => added != null);
                Assert.Empty(added);
                Assert.Equal(2, Assert.Single(removed, b => b.ProjectName == "Toggled").FileLine);
            }
        }

        [Fact]
        public void DialogGainingFieldsListsEachWithItsValue()
        {
            // No connection is made, because the dialog is driven only through its Properties
            // here.
            using (var session = new ControllerSession(fixture, connect: false))
            {
                var dialog = new DialogManager(session.LanguageService, session.LogService, session.Controller);
                dialog.Properties.Update(DialogMode.ParameterEdit, "Speed", new[] { "OK" }, new[] { "Fast" }, new[] { "1" });
                // A second update with the same title and more fields replaces the list, so both
                // values appear in order.
                dialog.Properties.Update(DialogMode.ParameterEdit, "Speed", new[] { "OK" }, new[] { "Fast", "Slow" }, new[] { "1", "2" });
                Assert.Equal(new[] { "1", "2" }, dialog.Fields.Select(f => f.Value));
            }
        }
    }
}
