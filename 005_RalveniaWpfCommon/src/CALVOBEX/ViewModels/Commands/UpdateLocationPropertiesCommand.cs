/*
 * Copies properties from the first location in a supplied data set to every other location,
 * through a handler provided by the caller. Locations are read fresh from the data source on each
 * can-execute check and each execution. Only LocationData items are kept, in source order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class UpdateLocationPropertiesCommand : CommandBase
    {
        private readonly Func<IEnumerable<GplProjectData>> projectDataSource;

        private readonly Func<bool> conditionCheck;

        private readonly Action<LocationData, LocationData> updateHandler;

        public UpdateLocationPropertiesCommand(Func<IEnumerable<GplProjectData>> projectDataSource, Func<bool> conditionCheck, Action<LocationData, LocationData> updateHandler)
        {
            this.projectDataSource = projectDataSource;
            this.conditionCheck = conditionCheck;
            this.updateHandler = updateHandler;
        }

        private LocationData[] Locations
        {
            get
            {
                return
                    this.projectDataSource.Invoke()
                        .OfType<LocationData>()
                        .Cast<LocationData>()
                        .ToArray();
            }
        }

        protected override bool OnCanExecute()
        {
            LocationData[] locations = Locations;
            // Needs the caller's condition and at least two locations, because the first location
            // only serves as the source.
            return conditionCheck.Invoke() && locations.Count() > 1;
        }

        protected override void OnExecute()
        {
            LocationData[] locations = Locations;
            if (locations.Length <= 1)
            {
                return;
            }

            LocationData source = locations.First();
            // For locations A, B and C, the handler is called with (A, B) and then with (A, C).
            for (int i = 1; i < locations.Length; i++)
            {
                this.updateHandler.Invoke(source, locations[i]);
            }
        }
    }
}
