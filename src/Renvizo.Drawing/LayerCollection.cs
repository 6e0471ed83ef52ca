/*
 * Owns an ordered list of layers, sets each layer's back-reference when it is added, raises
 * LayerAdded, and restores the back-references after deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvizo.Drawing
{
    [Serializable]
    public class LayerCollection : IEnumerable<Layer>
    {
        private readonly List<Layer> layers = new List<Layer>();

        [field: NonSerialized]
        public event Action<Layer> LayerAdded;

        public int Count
        {
            get { return this.layers.Count; }
        }

        public Layer this[int index]
        {
            get { return this.layers[index]; }
        }

        /// <summary>Gets the layer of that name, or null when there is none.</summary>
        public Layer this[string name]
        {
            // Returns the first layer whose name matches exactly, with case sensitivity; Add does
            // not reject duplicate names, so later duplicates cannot be reached here.
            get { return this.layers.Find(layer => layer.Name == name); }
        }

        public Layer Add(Layer layer)
        {
            this.layers.Add(layer);
            // The back-reference is set before LayerAdded is raised, so handlers already see
            // Collection filled in.
            layer.collection = this;
            if (this.LayerAdded != null)
            {
                this.LayerAdded(layer);
            }
            return layer;
        }

        public Layer Add(string name)
        {
            return this.Add(new Layer(name));
        }

        public IEnumerator<Layer> GetEnumerator()
        {
            return this.layers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Layer.collection is not serialized, so it is relinked here.
            this.layers.ForEach(layer => layer.collection = this);
        }
    }
}
