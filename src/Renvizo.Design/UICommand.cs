namespace Renvizo.Design
{
    /// <summary>Runs a command; the result says whether the command was handled.</summary>
    public delegate bool UICommandHandler(UICommand command, object[] args);

    /// <summary>A named command of a command target.</summary>
    public class UICommand
    {
        public UICommand(string name, UICommandHandler handler)
        {
            this.Name = name;
            this.Handler = handler;
        }

        public string Name { get; private set; }

        public UICommandHandler Handler { get; private set; }

        public virtual bool Invoke(object[] args)
        {
            return this.Handler != null && this.Handler(this, args);
        }
    }
}
