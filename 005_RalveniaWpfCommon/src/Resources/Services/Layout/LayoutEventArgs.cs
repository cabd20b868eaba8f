using System;

namespace Ralvenia.Wpf.Common.Resources.Services.Layout
{
    /// <summary>
    /// Carries the layout that is to be applied.
    /// </summary>
    public class LayoutEventArgs : EventArgs
    {
        public LayoutData Layout { get; private set; }

        public LayoutEventArgs(LayoutData layout)
        {
            Layout = layout;
        }
    }
}
