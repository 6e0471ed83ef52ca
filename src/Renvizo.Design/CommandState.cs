namespace Renvizo.Design
{
    /// <summary>How a command shows in menus and toolbars; enabled unless set otherwise.</summary>
    public class CommandState
    {
        public CommandState()
        {
            this.Enabled = true;
        }

        public bool Enabled { get; set; }

        public bool Checked { get; set; }

        public bool Pressed { get; set; }
    }
}
