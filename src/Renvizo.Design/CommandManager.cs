/*
 * Keeps a view's undo history as a stack. Do runs a command and then records it, while Add only
 * records it. While a transaction is open, both hand the command to that transaction instead of
 * the stack. EndTransaction pushes the transaction as a single step, and only if it collected
 * anything. Undo pops and reverts the newest step and then reports a change to the view. There is
 * no redo.
 */
using System.Collections.Generic;
using Renvizo.Drawing;

namespace Renvizo.Design
{
    /// <summary>A view's undo history; an open transaction collects what is added or done.</summary>
    public class CommandManager
    {
        private readonly Stack<Command> history = new Stack<Command>();
        /// <summary>
        /// Only one transaction can be open at a time. A new BeginTransaction replaces the
        /// reference, and the earlier one no longer collects.
        /// </summary>
        private TransactionCommand transaction;

        public DrawingView View { get; set; }

        public int UndoCount
        {
            get { return this.history.Count; }
        }

        /// <summary>Gets whether a transaction is open, collecting what is added or done.</summary>
        public bool InTransaction
        {
            get { return this.transaction != null; }
        }

        public TransactionCommand BeginTransaction(string name)
        {
            this.transaction = new TransactionCommand(this, name);
            return this.transaction;
        }

        internal void EndTransaction(TransactionCommand transactionCommand)
        {
            // The open transaction is cleared only when it is the one ending. A replaced
            // transaction still gets recorded below if it holds commands.
            if (this.transaction == transactionCommand)
            {
                this.transaction = null;
            }
            // An empty transaction leaves no step. In ProductDragDropHandler.Drop, a product with
            // no symbol records nothing.
            if (transactionCommand.Count > 0)
            {
                // This pushes onto the history directly, even when another transaction is open at
                // the time.
                this.Record(transactionCommand);
            }
        }

        /// <summary>Records a command without running it.</summary>
        public void Add(Command command)
        {
            this.Record(command, false);
        }

        public void Do(Command command)
        {
            // Do runs first, so a command whose Do throws is never recorded.
            command.Do();
            this.Record(command, true);
        }

        /// <summary>Reverts the last recorded step and tells the view; false when there is none.</summary>
        public bool Undo()
        {
            if (this.history.Count == 0)
            {
                return false;
            }
            this.history.Pop().Undo();
            // Changed(null) sends the view an empty selection, since no single object is known for
            // the undone step.
            this.Changed(null);
            return true;
        }

        public bool Changing(SelectionCollection selection)
        {
            // With no view, every change is allowed.
            return this.View == null || this.View.Changing(selection);
        }

        public void Changed(object obj)
        {
            if (this.View != null)
            {
                SelectionCollection selection = new SelectionCollection();
                DrawObject drawObject = obj as DrawObject;
                if (drawObject != null)
                {
                    // Only a DrawObject goes into the selection. Any other object, or null, gives
                    // an empty one.
                    selection.Add(drawObject);
                }
                this.View.Changed(selection);
            }
        }

        private void Record(Command command, bool isDone)
        {
            if (this.transaction != null)
            {
                // isDone tells the transaction whether the command has already run.
                this.transaction.Add(command, isDone);
            }
            else
            {
                this.Record(command);
            }
        }

        private void Record(Command command)
        {
            this.history.Push(command);
        }
    }
}
