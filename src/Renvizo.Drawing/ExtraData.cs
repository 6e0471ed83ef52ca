/*
 * Keeps drawing-wide named values in the ExtraDataCollection of the root collection, so they are
 * stored and loaded along with the objects.
 */
namespace Renvizo.Drawing
{
    /// <summary>Reads and writes the drawing-wide attributes kept on the root collection.</summary>
    public static class ExtraData
    {
        public static object GetRootDrawObjectAttribute(DrawObjectCollection root, string name, object defaultValue, bool setDefault)
        {
            if (root.ExtraDataCollection.Contains(name))
            {
                return root.ExtraDataCollection[name].Value;
            }
            // With setDefault, a later read finds the stored default instead of the caller's
            // argument; without it, nothing is stored.
            if (setDefault)
            {
                root.ExtraDataCollection.Add(new Attribute(name, defaultValue));
            }
            return defaultValue;
        }

        public static void SetRootDrawObjectAttribute(DrawObjectCollection root, string name, object value)
        {
            // Overwrites an existing entry in place, so a name never appears twice through this
            // method.
            if (root.ExtraDataCollection.Contains(name))
            {
                root.ExtraDataCollection[name].Value = value;
            }
            else
            {
                root.ExtraDataCollection.Add(new Attribute(name, value));
            }
        }
    }
}
