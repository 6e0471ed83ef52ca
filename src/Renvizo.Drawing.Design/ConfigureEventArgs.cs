using System;

namespace Renvizo.Drawing.Design
{
    /// <summary>Asks the host to show the properties of the objects given.</summary>
    public class ConfigureEventArgs : EventArgs
    {
        public ConfigureEventArgs(DrawingView view, SelectionCollection selection)
        {
            this.View = view;
            this.Selection = selection;
        }

        public DrawingView View { get; private set; }

        public SelectionCollection Selection { get; private set; }
    }
}
