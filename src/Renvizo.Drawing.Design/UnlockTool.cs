namespace Renvizo.Drawing.Design
{
    /// <summary>The selection tool with objects on locked layers selectable too.</summary>
    public class UnlockTool : SelectionTool
    {
        protected override bool IncludeLocked
        {
            get { return true; }
        }
    }
}
