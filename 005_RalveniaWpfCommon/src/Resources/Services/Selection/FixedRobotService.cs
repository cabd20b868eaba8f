
/*
 * Reports a robot number fixed at construction; it never changes for the object's lifetime.
 */
namespace Ralvenia.Wpf.Common.Resources.Services.Selection
{
        public class FixedRobotService : ISelectedRobotService
        {
            public int SelectedRobot { get; private set; }

            public FixedRobotService(int selectedRobot)
            {
                SelectedRobot = selectedRobot;
            }
        }
}
