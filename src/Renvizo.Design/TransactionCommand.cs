using System.Collections.Generic;

namespace Renvizo.Design
{
    /// <summary>
    /// Commands recorded as one undo step. Do runs those that were only added; those already
    /// run through CommandManager.Do are not run again.
    /// </summary>
    public class TransactionCommand : Command
    {
        private readonly CommandManager commandManager;
        private readonly string name;
        private readonly List<Command> commands = new List<Command>();
        private readonly HashSet<Command> done = new HashSet<Command>();

        public TransactionCommand(CommandManager commandManager, string name)
        {
            this.commandManager = commandManager;
            this.name = name;
        }

        public override string Description
        {
            get { return this.name; }
        }

        public int Count
        {
            get { return this.commands.Count; }
        }

        internal void Add(Command command, bool isDone)
        {
            this.commands.Add(command);
            if (isDone)
            {
                this.done.Add(command);
            }
        }

        /// <summary>Ends the transaction and records it as one step.</summary>
        public void Commit()
        {
            this.commandManager.EndTransaction(this);
        }

        public override void Do()
        {
            foreach (Command command in this.commands)
            {
                if (this.done.Add(command))
                {
                    command.Do();
                }
            }
        }

        public override void Undo()
        {
            for (int i = this.commands.Count - 1; i >= 0; i--)
            {
                this.commands[i].Undo();
            }
            this.done.Clear();
        }
    }
}
