/*
 * A command with no handler whose invocation makes it the active member of its toggle group; it
 * reads as checked exactly while it is that group's active command.
 */
namespace Renvizo.Design
{
    /// <summary>A command that, invoked, becomes the active command of its group.</summary>
    public class ToggleCommand : UICommand
    {
        public ToggleCommand(string name)
            : base(name, null)
        {
        }

        public ToggleCommandGroup Group { get; internal set; }

        public bool Checked
        {
            get { return this.Group != null && this.Group.ActiveCommand == this; }
        }

        public override bool Invoke(object[] args)
        {
            if (this.Group != null)
            {
                this.Group.Activate(this);
            }
            // Reports the command as handled even when no group is set.
            return true;
        }
    }
}
