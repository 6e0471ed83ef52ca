/*
 * Event args for edits to a selection. ChangingEventArgs goes out before a change and can stop it.
 * ChangedEventArgs reports the change afterwards.
 */
using System;

namespace Renvizo.Drawing
{
    /// <summary>Raised before a change; a handler vetoes it by clearing ContinueChanging.</summary>
    public class ChangingEventArgs : EventArgs
    {
        public ChangingEventArgs(SelectionCollection selection)
        {
            this.Selection = selection;
            // Starts as true, so the change goes ahead unless a handler sets it to false.
            this.ContinueChanging = true;
        }

        public SelectionCollection Selection { get; private set; }

        public bool ContinueChanging { get; set; }
    }

    /// <summary>
    /// Sent after the change. It carries only the selection and offers no veto.
    /// </summary>
    public class ChangedEventArgs : EventArgs
    {
        public ChangedEventArgs(SelectionCollection selection)
        {
            this.Selection = selection;
        }

        public SelectionCollection Selection { get; private set; }
    }
}
