/*
 * Maps a PowerAutoExecStates value to a pastel brush for display. States are grouped into light
 * blue, misty rose, light green, light yellow and light gray, and any unlisted state gives a null
 * brush. Only the forward direction is supported: ConvertBack throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    internal class PowerStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast unboxes, so the value must be a boxed PowerAutoExecStates. A null value or
            // a value of another type throws here.
            var status = (PowerAutoExecStates)value;

            Brush brush = null;

            switch (status)
            {
                case PowerAutoExecStates.Args:
                case PowerAutoExecStates.PowerErrorPowerOff:
                    brush = Brushes.LightBlue;
                    break;
                case PowerAutoExecStates.Critical:
                case PowerAutoExecStates.Danger:
                case PowerAutoExecStates.EStop:
                case PowerAutoExecStates.FireFighting:
                    brush = Brushes.MistyRose;
                    break;
                case PowerAutoExecStates.LightCurtain:
                case PowerAutoExecStates.Mg:
                case PowerAutoExecStates.Ms:
                case PowerAutoExecStates.Mt:
                case PowerAutoExecStates.Ig:
                case PowerAutoExecStates.PowerErrorInitiatedRecover:
                case PowerAutoExecStates.PowerErrorAllowMove:
                    brush = Brushes.LightGreen;
                    break;
                case PowerAutoExecStates.None:
                case PowerAutoExecStates.SgError:
                case PowerAutoExecStates.SgErrorRecover:
                case PowerAutoExecStates.Support:
                case PowerAutoExecStates.SupportError:
                case PowerAutoExecStates.SupportErrorRecover:
                case PowerAutoExecStates.PowerError:
                    brush = Brushes.LightYellow;
                    break;
                case PowerAutoExecStates.SafeStopTimeout_frameEnd:
                    brush = Brushes.LightGray;
                    break;
                // Any state not listed above falls through and leaves the brush null.
                default:
                    break;
            }
            
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
