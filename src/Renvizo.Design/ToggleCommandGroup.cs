/*
 * Tracks which toggle command of a group is active. Add ties a command to the group so that its
 * Invoke calls Activate, and Activate raises ActiveCommandChanged only when the active command
 * actually changes.
 */
using System;
using System.Collections.Generic;

namespace Renvizo.Design
{
    /// <summary>Toggle commands of which one at a time is active.</summary>
    public class ToggleCommandGroup
    {
        private readonly List<ToggleCommand> commands = new List<ToggleCommand>();

        public event EventHandler ActiveCommandChanged;

        public UICommand ActiveCommand { get; private set; }

        public void Add(ToggleCommand command)
        {
            this.commands.Add(command);
            command.Group = this;
        }

        public void Activate(ToggleCommand command)
        {
            // Activating the command that is already active raises no event.
            if (this.ActiveCommand != command)
            {
                this.ActiveCommand = command;
                if (this.ActiveCommandChanged != null)
                {
                    this.ActiveCommandChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
