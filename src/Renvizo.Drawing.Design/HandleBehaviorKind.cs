namespace Renvizo.Drawing.Design
{
    /// <summary>Whether dragging a symbol's handles moves it or sizes it.</summary>
    public enum HandleBehaviorKind
    {
        Move,
        Size
    }
}
