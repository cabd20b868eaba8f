/*
 * Keeps the variable data of loaded project data files as lists of GplProjectData items, one list
 * per file handle. Loading parses the cache file into items and subscribes to each item's
 * PropertyChanged. Any later property change marks the owning file modified and raises
 * DataModified for the item and, for frames, for related data. Add, delete, insert and rename
 * calls change the list under the base class lock, then raise their events outside it and flag the
 * file as modified. Saving writes the items back to the cache file and refreshes the file's
 * WorkingLines from what was written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Common.Communication.Managers.Projects.DataManagement
{
    public class GpoDataManager : GplProjectFileDataManager<GpoFileInformation>
    {
        #region Events

        public event Action<GplProject, GplFile, GplProjectData, String> DataModified;

        public event Action<GplProject, GplFile, GplProjectData> DataRemoved;

        public event Action<GplProject, GplFile, GplProjectData[]> DataAdded;

        public event Action<GplProject, GplFile, GplProjectData[]> DataRenamed;

        public event Action<GplProject, GplFile, GplProjectData> DataFocused;

        #endregion Events

        #region Public methods

        public GpoDataManager(ILanguageService languageService, ILogService logService,
            ProjectManager projectManager, ControllerHelper controller)
            : base(languageService, logService, projectManager, controller, "GpoDataManager")
        {}

        public GplProjectData[] GetProjectData(GplProject project, GplFile file)
        {
            // Returns a copy of the item list taken under the lock, or an empty array if the file
            // is not loaded.
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return [];

            var returnValue = new GplProjectData[0];
            PerformLockedOperation(()
                => returnValue = [.. fileHandle.Data]);

            return returnValue;
        }

        public void DeleteData(GplProject project, GplFile file, GplProjectData dataItem)
        {
            DeleteData(project, file, [dataItem]);
        }

        /// <summary>
        /// dataItems is enumerated twice, once inside the lock and once for the events, so a lazy
        /// sequence is evaluated twice. Items that were not in the list still raise DataRemoved and
        /// still mark the file modified.
        /// </summary>
        public void DeleteData(GplProject project, GplFile file, IEnumerable<GplProjectData> dataItems)
        {
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            PerformLockedOperation(()
                => {
                       // Unsubscribing before removal means a later change to a deleted item no
                       // longer reaches Item_PropertyChanged.
                       foreach (GplProjectData item in dataItems)
                       {
                           item.PropertyChanged -= Item_PropertyChanged;
                           fileHandle.Data.Remove(item);
                       }
                   });

            foreach (GplProjectData item in dataItems)
                DataRemoved?.Invoke(project, file, item);

            file.IsModified = true;
        }

        public void AddData(GplProject project, GplFile file, GplProjectData dataItem)
        {
            AddData(project, file, [dataItem]);
        }

        /// <summary>
        /// List.Add accepts duplicates, so adding an item twice stores it twice and subscribes its
        /// handler twice, and each change then raises DataModified twice. dataItems is enumerated
        /// three times.
        /// </summary>
        public void AddData(GplProject project, GplFile file, IEnumerable<GplProjectData> dataItems)
        {
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            PerformLockedOperation(()
                => {
                       foreach (GplProjectData item in dataItems)
                           fileHandle.Data.Add(item);
                   });

            // Subscription happens after the items are in the list, so a change handled by
            // Item_PropertyChanged can find the owning file through GetGpoHandle.
            foreach (GplProjectData item in dataItems)
                item.PropertyChanged += Item_PropertyChanged;

            DataAdded?.Invoke(project, file, [.. dataItems]);

            file.IsModified = true;
        }

        /// <summary>
        /// List.Insert throws ArgumentOutOfRangeException when index is negative or greater than
        /// the list count, and that exception is not caught here.
        /// </summary>
        public void InsertArrayData(GplProject project, GplFile file, Int32 index, GplProjectData dataItem)
        {
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            PerformLockedOperation(()
                => fileHandle.Data.Insert(index, dataItem));

            // Renumbers every element with the same type and name by list order. Example: elements
            // with indices 0, 1 and 2, plus a new element inserted between the first two, end up
            // as 0, 1, 2 and 3.
            ReIndexArrayVariables(fileHandle, dataItem);

            dataItem.PropertyChanged += Item_PropertyChanged;
            DataAdded?.Invoke(project, file, [dataItem]);

            file.IsModified = true;
        }

        /// <summary>
        /// After removal the remaining elements of the same array are renumbered. Example: deleting
        /// the element with index 1 from indices 0, 1 and 2 leaves 0 and 1.
        /// </summary>
        public void DeleteArrayData(GplProject project, GplFile file, GplProjectData dataItem)
        {
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return;

            PerformLockedOperation(()
                => {
                       dataItem.PropertyChanged -= Item_PropertyChanged;
                       fileHandle.Data.Remove(dataItem);
                   });

            ReIndexArrayVariables(fileHandle, dataItem);

            file.IsModified = true;

            DataRemoved?.Invoke(project, file, dataItem);
        }

        /// <summary>
        /// Name matching uses ==, which is case-sensitive. Frame references are matched with
        /// String.Compare using ignoreCase true. The returned array holds the renamed items
        /// followed by the items whose RefFrame was rewritten, and it is empty when nothing
        /// matched.
        /// </summary>
        public GplProjectData[] RenameVariable(GplProject project, GplFile file, String oldName, String newName)
        {
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            if (fileHandle is null)
                return [];

            var itemsToChange = new GplProjectData[0];
            Boolean isFrame = false;
            var frameReferencesToChange = new GplProjectData[0];

            PerformLockedOperation(()
                =>
                           {
                               // Matches are gathered under the lock, but the renaming below runs
                               // outside it, so each property change can go through
                               // Item_PropertyChanged without holding the lock.
                               itemsToChange = [.. fileHandle.Data.Where(v => v.Name == oldName)];
                               if (itemsToChange.Any())
                               {
                                   // Only the first match decides whether references are followed,
                                   // so references are updated only when that first match is a
                                   // FrameData.
                                   isFrame = itemsToChange.First() is FrameData;
                                   if (isFrame)
                                   {
                                       //locations wrt the changed reference
                                       LocationData[] tempLocations = [.. fileHandle.Data
                                                                                       .OfType<LocationData>()
                                                                                       .Where(ld => String.Compare(ld.RefFrame, oldName, true) == 0)
                                                                            ];

                                       //frames wrt the changed frame
                                       FrameData[] tempFrames = [.. fileHandle.Data
                                                                                  .OfType<FrameData>()
                                                                                  .Where(ld => String.Compare(ld.RefFrame, oldName, true) == 0)
                                                                       ];

                                       var dd = new List<GplProjectData>();
                                       dd.AddRange(tempLocations);
                                       dd.AddRange(tempFrames);
                                       frameReferencesToChange = [.. dd];
                                   }
                               }
                           });

            var changedItems = new List<GplProjectData>();

            if (itemsToChange.Any())
            {
                changedItems.AddRange(itemsToChange);

                foreach (GplProjectData item in itemsToChange)
                    item.Name = newName;

                // Example: renaming frame "base" to "table" when location p1 has RefFrame "BASE"
                // sets p1.RefFrame to "table" and returns the frame and p1.
                if (isFrame)
                {
                    changedItems.AddRange(frameReferencesToChange);
                    foreach (GplProjectData frame in frameReferencesToChange)
                        switch (frame)
                        {
                            case FrameData frameData:
                                frameData.RefFrame = newName;
                                break;
                            case LocationData l:
                                l.RefFrame = newName;
                                break;
                        }
                }

                // DataRenamed is raised only when at least one item matched oldName.
                DataRenamed?.Invoke(project, file, [.. changedItems]);
            }

            return changedItems.ToArray();
        }

        /// <summary>
        /// Only raises DataFocused and does not check that the file is loaded or that the item
        /// belongs to it.
        /// </summary>
        public void FocusData(GplProject project, GplFile file, GplProjectData dataItem)
        {
            DataFocused?.Invoke(project, file, dataItem);
        }

        public String? GetVariableNameInScope(GplProject project, GplFile file, Int32 lineNumber)
        {
            // lineNumber counts from 1, so 1 maps to index 0; an input of 0 or less returns null.
            lineNumber--;
            if (lineNumber < 0)
                return null;

            GpoFileInformation handle = GetFileHandle(project, file);
            if (handle is null)
                return null;

            GplProjectData[] data = [.. handle.Data];
            // Regenerates the module text from the current items instead of reading the file, so
            // the line numbers follow the writer's current output.
            var content = ProjectVariableWriter.ToString("tempModule", data);

            var lines = content.Split(new[]
                                            {
                                                Environment.NewLine
                                            }, StringSplitOptions.None);


            // Line numbers past the end of the generated text return null.
            if (lineNumber > lines.Length - 1)
                return null;

            content = lines[lineNumber];
            // Takes the text before the first "." on that line. Example: the line "  abc.def"
            // yields "abc"; a line without a dot yields null.
            Int32 eqIndex = content.IndexOf(".");
            if (eqIndex < 0)
                return null;

            content = content.Substring(0, eqIndex);
            return content.Trim();
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Called under the lock from SaveFile. The module name is the file name without its
        /// extension, for example "vars" for "vars.gpo".
        /// </summary>
        protected override void OnSaveFile(GplProject project, GplFile file, GpoFileInformation fileInformation)
        {
            GplProjectData[] data = [.. fileInformation.Data];

            var fileName = Path.Combine(project.CachePath, file.Name);
            var moduleName = Path.GetFileNameWithoutExtension(fileName);

            ProjectVariableWriter.ToFile(fileName, moduleName, data);

            // Reading the written file back into WorkingLines keeps the text view of the file in
            // step with the saved data.
            var lines = File.ReadAllLines(Path.Combine(project.CachePath, file.Name));

            file.WorkingLines = lines;
        }


        /// <summary>
        /// Unsubscribes every item so that items from an unloaded file no longer mark it modified
        /// or raise DataModified.
        /// </summary>
        protected override void OnUnloadFile(GplProject project, GplFile file, GpoFileInformation fileInformation)
        {
            PerformLockedOperation(()
                =>
                           {
                               foreach (GplProjectData item in fileInformation.Data)
                                   item.PropertyChanged -= Item_PropertyChanged;
                           });
        }


        protected override void OnLoadFile(GplProject project, GplFile file)
        {
            GpoFileInformation fileHandle = GetFileHandle(project, file);

            // Loading an already loaded file is skipped, so the list never holds a second handle
            // for the same file.
            if (fileHandle is not null)
                return;

            // If the cache is stale, asks ProjectManager to rebuild it and waits for IsCacheValid,
            // passing 20000 to both calls, before parsing.
            if (!project.IsCacheValid)
            {
                ProjectManager.UpdateCache(project, 20000);

                Wait(() => project.IsCacheValid, 20000);
            }

            GplProjectData[] data = ProjectVariableReader.FromFile(Path.Combine(project.CachePath, file.Name));

            // Items are subscribed before the handle is registered. Until AddFileInformation runs,
            // GetGpoHandle cannot find their file and their changes are ignored.
            foreach (GplProjectData item in data)
                item.PropertyChanged += Item_PropertyChanged;

            fileHandle = new GpoFileInformation(project, file);
            fileHandle.Data.AddRange(data);

            AddFileInformation(fileHandle);
        }

        #endregion Protected methods
        /// <summary>
        /// Array elements are grouped by exact runtime type and by Name, so a derived type with the
        /// same name forms a separate group. Index is assigned from 0 in list order. This runs
        /// without taking the lock.
        /// </summary>
        private void ReIndexArrayVariables(GpoFileInformation gpoFileInformation, GplProjectData item)
        {
            GplProjectData[] arrayInstances
                = [.. gpoFileInformation.Data
                                .Where(d =>
                                           d.GetType() == item.GetType()
                                           && d.Name == item.Name)];

            for (Int32 i = 0; i < arrayInstances.Length; i++)
                arrayInstances[i].Index = i;
        }
        #region Object Changed Notification Handlers

        // When a GpoProjectData item is added to a data model
        // It will also need to tie into the property notification mechanics
        // such that changes appear in the multiple views
        private void Item_PropertyChanged(Object? sender, PropertyChangedEventArgs e)
        {
            // Changes from anything other than a GplProjectData, or from an item that is in no
            // loaded file, are ignored.
            if (sender is not GplProjectData item)
                return;

            GpoFileInformation gpoFileInformation = GetGpoHandle(item);
            if (gpoFileInformation is null)
                return;

            // The file is flagged as modified before the notifications, so it stays flagged even
            // if finding linked objects throws.
            gpoFileInformation.File.IsModified = true;

            try
            {
                // Exceptions here are only logged. They are not passed to OnErrorDetected and are
                // not thrown back to the code that set the property.
                GplProjectData[] linkedObjects = GetLinkedObjects(gpoFileInformation, item);

                foreach (GplProjectData rItem in linkedObjects)
                    DataModified?.Invoke(gpoFileInformation.Project,
                        gpoFileInformation.File, rItem, e.PropertyName);
            }
            catch (System.Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// The changed item always comes first. For a frame, the items LocationTeachUtils reports
        /// as related to it are appended, taken from a fresh snapshot of the file's data.
        /// </summary>
        private GplProjectData[] GetLinkedObjects(GpoFileInformation gpoFileInformation, GplProjectData item)
        {
            var objectsFound = new List<GplProjectData>();

            objectsFound.Add(item);

            if (item is FrameData frame)
            {
                var locTeach = new LocationTeachUtils(GetProjectData(gpoFileInformation.Project, gpoFileInformation.File));
                GplProjectData[] relatedFrames = locTeach.GetRelatedProjectData(frame);
                if (relatedFrames.Any())
                    objectsFound.AddRange(relatedFrames);
            }

            return [.. objectsFound];
        }

        #endregion Object Changed Notification Handlers

        /// <summary>
        /// Searches every loaded file's list with Contains and returns the first handle holding the
        /// item, or null when none does.
        /// </summary>
        private GpoFileInformation GetGpoHandle(GplProjectData gplProjectData)
        {
            GpoFileInformation fileHandle = null;

            PerformLockedOperation(()
                                       =>
                                       {
                                           fileHandle = FileInformation.FirstOrDefault(
                                                                                       gfc => gfc.Data.Contains(gplProjectData));
                                       });

            return (fileHandle);
        }
    }
}
