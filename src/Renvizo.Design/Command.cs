namespace Renvizo.Design
{
    /// <summary>An undoable change; it captures what it needs when it is made.</summary>
    public abstract class Command
    {
        public virtual string Description
        {
            get { return this.GetType().Name; }
        }

        public virtual void Do()
        {
        }

        public virtual void Undo()
        {
        }
    }
}
