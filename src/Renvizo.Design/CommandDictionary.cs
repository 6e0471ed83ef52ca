using System.Collections.Generic;

namespace Renvizo.Design
{
    /// <summary>A command target's commands by name.</summary>
    public class CommandDictionary
    {
        private readonly Dictionary<string, UICommand> commands = new Dictionary<string, UICommand>();

        /// <summary>Gets the names of the commands, in no set order.</summary>
        public IEnumerable<string> Names
        {
            get { return this.commands.Keys; }
        }

        public void Add(string name, UICommandHandler handler)
        {
            this.commands[name] = new UICommand(name, handler);
        }

        public ToggleCommand AddToggle(string name)
        {
            ToggleCommand command = new ToggleCommand(name);
            this.commands[name] = command;
            return command;
        }

        /// <summary>Runs the named command; false when it is unknown or not handled.</summary>
        public bool Invoke(string name, object[] args)
        {
            UICommand command;
            return name != null && this.commands.TryGetValue(name, out command) && command.Invoke(args);
        }

        /// <summary>The state of the named command, or null when it is unknown.</summary>
        public CommandState State(string name)
        {
            UICommand command;
            if (name == null || !this.commands.TryGetValue(name, out command))
            {
                return null;
            }
            ToggleCommand toggle = command as ToggleCommand;
            return new CommandState() { Checked = toggle != null && toggle.Checked };
        }
    }
}
