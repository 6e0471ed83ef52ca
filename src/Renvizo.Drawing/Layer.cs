/*
 * Names a layer and holds its shown and locked flags, together with a back-reference to the
 * collection that owns it.
 */
using System;

namespace Renvizo.Drawing
{
    [Serializable]
    public class Layer
    {
        public Layer(string name)
        {
            this.Name = name;
            // New layers are shown; Locked starts false.
            this.Displayed = true;
        }

        public string Name { get; set; }

        public bool Displayed { get; set; }

        public bool Locked { get; set; }

        /// <summary>Gets the collection the layer belongs to, if any.</summary>
        [NonSerialized]
        internal LayerCollection collection;

        public LayerCollection Collection
        {
            get { return this.collection; }
        }

        /// <summary>
        /// Returns the name, so lists and the property grid show the layer by name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
