using System;

namespace Renvizo.Drawing.Design
{
    /// <summary>A drag from the point called out to the text creates a callout, then asks for its text.</summary>
    public class CalloutTool : NewObjectTool
    {
        public CalloutTool()
            : base(typeof(CalloutDrawObjectCollection))
        {
        }

        public event Action<CalloutDrawObjectCollection, Viewer> OnEditText;

        protected override void OnCreated(Viewer viewer, DrawObject drawObject)
        {
            if (this.OnEditText != null)
            {
                this.OnEditText((CalloutDrawObjectCollection)drawObject, viewer);
            }
        }
    }
}
