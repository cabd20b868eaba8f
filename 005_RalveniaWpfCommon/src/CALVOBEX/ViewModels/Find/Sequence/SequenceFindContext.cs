/*
 * Searches sequence files by rendering each instruction and each visible input argument as a line
 * of text and handing it to the performFind delegate. Callers first fill the search set with
 * project and file pairs through the Add methods, then call FindAll or FindNext; FindNext walks
 * the set in insertion order. Non-sequence files yield nothing. The sequence data manager's shadow
 * copy supplies states and instructions, and the statement registry turns each instruction into
 * its definition and display text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Code = Ralvenia.Common.Code;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence
{
    internal class SequenceFindContext
    {
        private readonly ILanguageService languageService;
        private readonly ProjectManager projectManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly IStatementRegistry statementRegistry;
        /// <summary>
        /// Decides whether a rendered line matches; a null Match, or one without Success, counts as
        /// no hit.
        /// </summary>
        private readonly Func<GplFile, string, Match> performFind;
        /// <summary>
        /// Ordered list of project and file pairs. Duplicates are kept, and the order sets both the
        /// order of FindAll results and the walk of FindNext.
        /// </summary>
        private readonly List<Tuple<GplProject, GplFile>> searchSet;
        private readonly GplFindResultValidator validator;

        public SequenceFindContext(
            ILanguageService languageService,
            ProjectManager projectManager,
            SequenceDataManager sequenceDataManager,
            IStatementRegistry statementRegistry,
            Func<GplFile, string, Match> performFind)
        {
            this.languageService = languageService;
            this.searchSet = new List<Tuple<GplProject, GplFile>>();
            this.projectManager = projectManager;
            this.sequenceDataManager = sequenceDataManager;
            this.statementRegistry = statementRegistry;
            this.performFind = performFind;
            this.validator = new GplFindResultValidator(projectManager);
        }

        public void AddProjects(GplProject[] projects)
        {
            foreach (var project in projects)
            {
                AddProject(project);
            }
        }

        /// <summary>
        /// Adds every file of the project, whatever its kind; FindInFile filters out non-sequence
        /// files later.
        /// </summary>
        public void AddProject(GplProject project)
        {
            foreach (var file in project.Files)
            {
                searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
            }
        }

        public void AddProjectFile(GplProject project, GplFile file)
        {
            searchSet.Add(new Tuple<GplProject, GplFile>(project, file));
        }

        /// <summary>
        /// Concatenates each pair's hits in search-set order. Each file's hits are ordered by
        /// state, then by instruction, with an instruction hit before its argument hits.
        /// </summary>
        public SequenceFindResult[] FindAll()
        {
            var result = new List<SequenceFindResult>();

            foreach (var set in searchSet)
            {
                var project = set.Item1;
                var file = set.Item2;

                var findResults = FindInFile(project, file);
                result.AddRange(findResults);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the first hit after the given position, or null when none follows; the search
        /// doesn't wrap back to the start of the set. A hit in the starting file qualifies when its
        /// state index is greater, or equal with a LineNumber greater than lineNumber.
        /// </summary>
        public SequenceFindResult FindNext(GplProject startingProject, GplFile startingFile, int stateIndex, int lineNumber)
        {
            int startingIndex = 0;
            var startingValue = searchSet.FirstOrDefault(ss => ss.Item1 == startingProject && ss.Item2 == startingFile);
            // When the starting pair isn't in the set, the search begins at the first pair with
            // thresholds that let any hit qualify, since every LineNumber is at least 1, above -1.
            if (startingValue != null)
            {
                startingIndex = searchSet.IndexOf(startingValue);
            }
            else
            {
                lineNumber = -1;
                stateIndex = 0;
            }

            SequenceFindResult result = null;
            for (int i = startingIndex; i < searchSet.Count; ++i)
            {

                var set = searchSet[i];

                var project = set.Item1;
                var file = set.Item2;

                var findResults = FindInFile(project, file);
                foreach (var findResult in findResults)
                {
                    // Example with stateIndex 2 and lineNumber 3: hits in state 1 are skipped, in
                    // state 2 only LineNumber 4 or later qualifies, and the first hit in state 3
                    // qualifies at once. Argument hits share their instruction's LineNumber, so
                    // those of instruction 3 are skipped too.
                    if (findResult.StateIndex < stateIndex)
                        continue;

                    if (findResult.StateIndex == stateIndex)
                    {
                        if (findResult.LineNumber > lineNumber)
                        {
                            result = findResult;
                            break;
                        }

                        continue;
                    }

                    result = findResult;
                    break;
                }

                if (result != null)
                    break;

                // Past the starting file the thresholds reset, so the first hit of the next file
                // is taken.
                lineNumber = -1;
                stateIndex = 0;
            }

            return result;
        }

        private SequenceFindResult[] FindInFile(GplProject project, GplFile file)
        {
            // Only sequence files have states and instructions to render.
            if (file.Kind != GplFileType.Sequence)
                return new SequenceFindResult[0];

            // Prepare the project
            if (!project.IsCacheValid)
            {
                projectManager.UpdateCache(project, 20000);
            }

            var result = new List<SequenceFindResult>();

            var sequence = sequenceDataManager.GetShadowCopy(project, file);
            // A null shadow copy leaves the result empty.
            if (sequence != null)
            {
                for (int stateIndex = 0; stateIndex < sequence.States.Length; stateIndex++)
                {
                    var state = sequence.States[stateIndex];
                    for (int i = 0; i < state.Instructions.Length; i++)
                    {
                        var instruction = state.Instructions[i];

                        // The instruction's own line is searched before its arguments, which fixes
                        // the order of hits in the result.
                        var instructionResults = FindInInstruction(project, file, stateIndex, i, state, instruction);
                        result.AddRange(instructionResults);

                        var argumentResults = FindInArguments(project, file, stateIndex, i, state, instruction);
                        result.AddRange(argumentResults);
                    }
                }
            }

            if (file.WorkingLines.Length == 0)
            {
                var lines = File.ReadAllLines(Path.Combine(project.CachePath, file.Name));
            }

            return result.ToArray();
        }

        private SequenceFindResult[] FindInInstruction(
            GplProject project,
            GplFile file,
            int stateIndex,
            int instructionIndex,
            Code.DataTypes.Sequence.States.ISequenceState state,
            Code.Statements.Instances.StatementInstance instruction)
        {
            var result = new List<SequenceFindResult>();

            // Instructions without a registered statement definition produce no hit.
            var statementDefinition = statementRegistry.GetStatement(instruction);
            if (statementDefinition != null)
            {
                string sequenceLine = GetSequenceLine(statementDefinition, state, instruction);
                var match = performFind(file, sequenceLine);
                if (match?.Success == true)
                {
                    int matchIndex = match.Index;
                    int matchLength = match.Length;

                    // LineNumber is the 1-based instruction index within the state, and canChange
                    // is false for every sequence hit.
                    var findResult = new SequenceFindResult(
                        languageService,
                        validator,
                        project,
                        file,
                        sequenceLine,
                        state.Name,
                        stateIndex,
                        instructionIndex + 1,
                        false);

                    result.Add(findResult);
                }
            }

            return result.ToArray();
        }

        private SequenceFindResult[] FindInArguments(
            GplProject project,
            GplFile file,
            int stateIndex,
            int instructionIndex,
            Code.DataTypes.Sequence.States.ISequenceState state,
            Code.Statements.Instances.StatementInstance instruction)
        {
            var result = new List<SequenceFindResult>();

            var statementDefinition = statementRegistry.GetStatement(instruction);
            if (statementDefinition != null)
            {
                foreach (var inputArgumentInstance in instruction.InputArguments)
                {
                    // An argument is skipped when the definition lacks the instance's identifier,
                    // or when the definition reports it hidden for this instruction.
                    var inputArgumentDefinition = statementDefinition.InputArguments.FirstOrDefault(
                        ia => ia.Identifier == inputArgumentInstance.InputIdentifier);
                    if (inputArgumentDefinition == null)
                        continue;

                    if (!statementDefinition.IsInputArgumentVisible(inputArgumentInstance.InputIdentifier, instruction))
                        continue;

                    var argumentText = GetArgumentText(statementDefinition, state, instruction, inputArgumentInstance);
                    // Searched as "DisplayName = value", so the find text can match the argument
                    // name as well as its value.
                    string lineText = inputArgumentDefinition.DisplayName + " = " + argumentText;
                    var match = performFind(file, lineText);
                    if (match?.Success == true)
                    {
                        int matchIndex = match.Index;
                        int matchLength = match.Length;

                        var findResult = new SequenceFindResult(
                            languageService,
                            validator,
                            project,
                            file,
                            lineText,
                            state.Name,
                            stateIndex,
                            instructionIndex + 1,
                            false);

                        // Ties the hit to this argument rather than to the instruction line.
                        findResult.ArgumentIdentifier = inputArgumentInstance.InputIdentifier;

                        result.Add(findResult);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Builds "DisplayName arguments" for the instruction. Any exception while rendering gives
        /// an empty string, which is still passed to performFind.
        /// </summary>
        private string GetSequenceLine(Code.Statements.Definition.StatementDefinitionBase statementDefinition, Code.DataTypes.Sequence.States.ISequenceState state, Code.Statements.Instances.StatementInstance instruction)
        {
            string lineText = "";
            try
            {
                var statementText = statementDefinition.DisplayName;
                var argumentText = statementDefinition.StatementArgumentText(statementRegistry, state, instruction);
                lineText = statementText + " " + argumentText;
            }
            catch
            {
            }

            return lineText;
        }

        /// <summary>
        /// Renders the value in one of three ways: a reference shows the linked item's Name, or an
        /// empty string when there is none; an output link shows the referenced output's display
        /// text for this state; anything else uses the stored value string.
        /// </summary>
        private string GetArgumentText(
            Code.Statements.Definition.StatementDefinitionBase statementDefinition,
            Code.DataTypes.Sequence.States.ISequenceState state,
            Code.Statements.Instances.StatementInstance instruction,
            Code.Statements.Instances.InputArgumentInstance inputArgumentInstance)
        {
            string argumentText = "";
            if (inputArgumentInstance.IsReference)
            {
                argumentText = inputArgumentInstance.GetValue<LinkableType>()?.Name ?? string.Empty;
            }
            else if (inputArgumentInstance.IsOutputLink)
            {
                var outputArgumentReference = inputArgumentInstance.GetValue<Code.Statements.Instances.OutputArgumentReference>();
                argumentText = Code.Statements.Instances.OutputArgumentReference.GetDisplayText(
                    languageService,
                    statementRegistry,
                    state,
                    outputArgumentReference);
            }
            else
            {
                argumentText = inputArgumentInstance.GetValueString();
            }

            return argumentText;
        }
    }
}
