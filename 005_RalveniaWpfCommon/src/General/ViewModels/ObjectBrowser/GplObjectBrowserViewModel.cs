/*
 * Builds a two-level tree of GPL references for an object browser from a GplSystemAssembly, and
 * opens keyword help for the selected entry. The constructor collects class entries (with their
 * documented members as children), a constants folder and, when a Keyword type exists, a functions
 * folder into one list, sorts that top level by Name and loads it into References. Summaries are
 * cut out of each documentation comment by ExtractSummary. Changing SelectedReference re-queries
 * OpenHelpCommand, whose handler joins the parent's and the item's ReferenceName into the keyword
 * passed to the help service.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Help;

namespace Ralvenia.Wpf.Common.General.ViewModels.ObjectBrowser
{
    public class GplObjectBrowserViewModel: ViewModelBase
    {
        private readonly IHelpService helpService;
        private GplObjectReference selectedReference;

        private const string HelpBaseLocaton = "Controller_Software/Software_Reference/GPL_Dictionary/";
        /// <summary>
        /// The tags are lowercase because ExtractSummary searches for them in a lowercased copy of
        /// the comment.
        /// </summary>
        private const string SummaryTagStart = "<summary>";
        private const string SummaryTagEnd = "</summary>";

        /// <summary>
        /// A WPF pack URI prefix for images in the Ralvenia.Wpf.Common assembly; each image
        /// constant below appends a file name to it.
        /// </summary>
        private const string ImageResourceLocation = "/Ralvenia.Wpf.Common;component/Resources/Images/";

        private const string Image_Function = ImageResourceLocation + "function.bmp";
        private const string Image_Constant = ImageResourceLocation + "constant.bmp";
        private const string Image_Property = ImageResourceLocation + "property.bmp";
        private const string Image_Class = ImageResourceLocation + "class.bmp";

        /// <summary>
        /// Gets the reference collection
        /// </summary>
        public ExtendedObservableCollection<GplObjectReference> References { get; private set; }

        /// <summary>
        /// Gets/sets the selected reference
        /// </summary>
        public GplObjectReference SelectedReference
        {
            get => this.selectedReference;

            set
            {
                // CanOpenHelp only checks SelectedReference for null, so the command is told to
                // re-query only when UpdateValue reports a change.
                if (this.UpdateValue(value, ref this.selectedReference, nameof(SelectedReference)))
                {
                    this.OpenHelpCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Command to open help
        /// </summary>
        public DelegateCommand OpenHelpCommand { get; private set; }

        /// <summary>
        /// Creates a new gpl object browser object
        /// </summary>
        /// <param name="languageService">Language service</param>
        /// <param name="logService">Log service</param>
        /// <param name="helpService">Help service to use</param>
        public GplObjectBrowserViewModel(ILanguageService languageService, ILogService logService, IHelpService helpService)
            : base(languageService, logService)
        {
            this.helpService = helpService;
            this.References = new ExtendedObservableCollection<GplObjectReference>();
            // The assembly is only read while the list is filled and is not kept after
            // construction.
            GplSystemAssembly assembly = new GplSystemAssembly(languageService);

            this.OpenHelpCommand = new DelegateCommand(this.OnOpenHelp, this.CanOpenHelp);

            // The call order does not decide the final order, because the list is sorted
            // afterwards; OrderBy is stable, so entries with equal names keep this insertion
            // order.
            List<GplObjectReference> allItems = new List<GplObjectReference>();
            this.InitializeClasses(assembly, allItems);
            this.InitializeConstants(assembly, allItems);
            this.InitializeFunctions(assembly, allItems);

            // Only the top level is sorted here, so the two folders sit among the classes by their
            // translated names; children keep the order they were added in.
            IOrderedEnumerable<GplObjectReference> sortedCollection = allItems.OrderBy(t => t.Name);
            this.References.AddRange(sortedCollection);
        }

        /// <summary>
        /// Initializes classes
        /// </summary>
        /// <param name="assembly">Assembly that contains all classes</param>
        /// <param name="items">Target reference collection</param>
        private void InitializeClasses(GplSystemAssembly assembly, List<GplObjectReference> items)
        {
            // Classes without members are dropped here; a memberless type can still appear as a
            // constant if its name starts with "GPL_".
            ITypeDefinition[] classes = assembly.GlobalNamespace.Types
                .Where(t => t.Kind == TypeDefinitionKind.Class)
                .Where(t => t.Members.Any())
                .ToArray();

            foreach (ITypeDefinition classDefinition in classes)
            {
                // The parentless constructor makes this a top-level entry, and the class name
                // serves as name, visual text and completion data.
                GplObjectReference classReference = new GplObjectReference(
                    classDefinition.Name,
                    classDefinition.Name,
                    classDefinition.Name,
                    Image_Class,
                    this.ExtractSummary(classDefinition.DocumentationComment));

                ITypeMemberDefinition[] members = this.GetClassMembersToPresent(classDefinition.Members);

                foreach (ITypeMemberDefinition member in members)
                {
                    // Members with an empty or null documentation comment are skipped even after
                    // GetClassMembersToPresent selected them, so a class entry can end up with no
                    // children.
                    if (!string.IsNullOrEmpty(member.DocumentationComment))
                    {
                        string visualName = GplTypeMemberContentProvider.FormatSummary(member, false);
                        string completionData = GplTypeMemberContentProvider.FormatSummary(member, true);
                        // Every member kind other than Property gets the function image.
                        string image = member.Kind == TypeMemberDefinitionKind.Property ? Image_Property : Image_Function;

                        GplObjectReference memberReference = new GplObjectReference(
                            classReference,
                            member.Name,
                            visualName,
                            completionData,
                            image,
                            this.ExtractSummary(member.DocumentationComment));

                        classReference.Children.Add(memberReference);
                    }
                }

                items.Add(classReference);
            }
        }

        /// <summary>
        /// Initializes constants
        /// </summary>
        /// <param name="assembly">Assembly that contains all classes</param>
        /// <param name="items">Target reference collection</param>
        private void InitializeConstants(GplSystemAssembly assembly, List<GplObjectReference> items)
        {
            // The filter does not check Kind, so any memberless type whose name starts with "GPL_"
            // is listed; StartsWith with a string argument compares using the current culture.
            ITypeDefinition[] constants = assembly.GlobalNamespace.Types
                .Where(t => !t.Members.Any())
                .Where(t => t.Name.StartsWith("GPL_"))
                .ToArray();

            // The folder is created and added even when no type matched, which leaves an empty
            // constants folder.
            GplObjectReference constantsFolder = new GplObjectReference(
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Constants"),
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Constants"),
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Constants"),
                Image_Constant,
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Constants_Description"));

            // A fixed ReferenceName keeps help keywords independent of the translated display
            // name; OnOpenHelp prefixes a child's ReferenceName with this value.
            constantsFolder.ReferenceName = "Constants";

            foreach (ITypeDefinition constant in constants)
            {
                GplObjectReference constantReference = new GplObjectReference(
                    constantsFolder,
                    constant.Name,
                    constant.Name,
                    constant.Name,
                    Image_Constant,
                    this.ExtractSummary(constant.DocumentationComment));

                constantsFolder.Children.Add(constantReference);
            }

            items.Add(constantsFolder);
        }

        /// <summary>
        /// Initializes static functions
        /// </summary>
        /// <param name="assembly">Assembly that contains all classes</param>
        /// <param name="items">Target reference collection</param>
        private void InitializeFunctions(GplSystemAssembly assembly, List<GplObjectReference> items)
        {
            // Unlike the constants folder, no functions folder is added at all when the keyword
            // namespace has no type named "Keyword".
            ITypeDefinition function = assembly.KeywordNamespace.Types.FirstOrDefault(t => t.Name == "Keyword");
            if (function == null)
            {
                return;
            }

            // All members are taken, documented or not, in collection order without sorting.
            ITypeMemberDefinition[] members = function.Members.ToArray();

            GplObjectReference functionFolder = new GplObjectReference(
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Functions"),
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Functions"),
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Functions"),
                Image_Function,
                this.Translate("CALVOBEX_ObjectBrowserViewModel_Functions_Description"));

            // OnOpenHelp uses "Function" as the prefix for the help keyword of each child of this
            // folder.
            functionFolder.ReferenceName = "Function";

            foreach (ITypeMemberDefinition member in members)
            {
                GplObjectReference categoryReference = new GplObjectReference(
                    functionFolder,
                    member.Name,
                    member.Name,
                    member.Name,
                    Image_Function,
                    this.ExtractSummary(member.DocumentationComment));

                functionFolder.Children.Add(categoryReference);
            }

            items.Add(functionFolder);
        }

        /// <summary>
        /// Gets all members in a type that should be presented
        /// </summary>
        /// <param name="members">Members</param>
        /// <returns>Filtered set of members</returns>
        private ITypeMemberDefinition[] GetClassMembersToPresent(ITypeMemberDefinitionCollection members)
        {
            // Example: members that are all static give hasStatic true and hasInstance false, so
            // isStatic is true and every member is kept; a mix of both sets neither flag and only
            // instance members are kept.
            bool hasStatic = members.Any(m => m.IsStatic);
            bool hasInstance = members.Any(m => !m.IsStatic);

            bool isStatic = hasStatic && !hasInstance;
            bool isInstance = !hasStatic && hasInstance;

            List<ITypeMemberDefinition> set;
            // An empty collection also sets neither flag and yields an empty list, but
            // InitializeClasses only passes classes that have members.
            if (isStatic || isInstance)
            {
                set = members.ToList();
            }
            else
            {
                //
                // Class has both static and instance members, only show instance members
                //
                set = members.Where(m => !m.IsStatic).ToList();
            }

            // Sorting by name makes a class's children appear alphabetically in the browser.
            ITypeMemberDefinition[] sortedCollection = set.OrderBy(t => t.Name).ToArray();
            return sortedCollection;
        }

        /// <summary>
        /// Extracts summary from the documentation comment
        /// </summary>
        /// <param name="documentationComment">Documentation comment</param>
        /// <returns>Extracted summary</returns>
        private string ExtractSummary(string documentationComment)
        {
            if (documentationComment == null)
            {
                // A missing documentation comment gives an empty summary instead of null.
                return string.Empty;
            }

            // The tag search ignores case. The result is the untrimmed text between the first
            // opening and the first closing tag. For "<summary>Moves</summary>", the start is 9
            // and the end is 14, giving Substring(9, 5) = "Moves".
            int startIndex = documentationComment.ToLower().IndexOf(SummaryTagStart);
            int endIndex = documentationComment.ToLower().IndexOf(SummaryTagEnd);

            // If either tag is missing, the whole comment is returned unchanged; the closing tag
            // must come after the opening one, otherwise the length passed to Substring is
            // negative and it throws.
            if (startIndex < 0 || endIndex < 0)
            {
                return documentationComment;
            }

            startIndex += SummaryTagStart.Length;
            return documentationComment.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Determines if a help page can be opened
        /// </summary>
        /// <returns>True if can be opened, False if not</returns>
        private bool CanOpenHelp()
        {
            // This check is the only condition for enabling the command; it does not look at
            // ReferenceName.
            return this.SelectedReference != null;
        }

        /// <summary>
        /// Opens help for selected reference
        /// </summary>
        private void OnOpenHelp()
        {
            // The handler checks again, because a command can be executed without its CanExecute
            // being consulted first.
            GplObjectReference reference = this.SelectedReference;
            if (reference == null)
            {
                return;
            }

            string referenceName = reference.ReferenceName;
            // Only the direct parent is used. Example: a child with ReferenceName "GPL_A" under
            // the constants folder gives "Constants.GPL_A", while a top-level entry passes its own
            // ReferenceName alone.
            if (reference.Parent != null)
            {
                referenceName = reference.Parent.ReferenceName + "." + referenceName;
            }

            this.helpService.ShowKeywordHelp(referenceName);
        }
    }
}
