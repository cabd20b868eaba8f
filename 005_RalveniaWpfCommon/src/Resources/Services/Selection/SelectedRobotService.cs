/*
 * Computes the selected robot number on each read from the jog control manager's zero-based index,
 * turning it one-based and never returning less than 1.
 */
using Ralvenia.Common.Communication.Managers.JogControl;

namespace Ralvenia.Wpf.Common.Resources.Services.Selection
{
	 public class SelectedRobotService : ISelectedRobotService
   {
        private readonly JogControlManager jogControlManager;

        public int SelectedRobot
        {
            get
            {
                int robotIndex = jogControlManager.SelectedRobotIndex + 1;

                // An index of -1 or lower gives 0 or less here, which falls back to robot 1.
                if (robotIndex < 1)
                {
                  return 1;
                }

                return robotIndex;
            }
        }

        public SelectedRobotService(JogControlManager jogControlManager)
        {
            this.jogControlManager = jogControlManager;
        }
   }
}
