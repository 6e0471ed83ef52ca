/*
 * Converts layers to and from their names for the property grid, offering the layers of the
 * collection found by GetLayers as a fixed list. Reading text looks the name up in that same
 * collection, so only a layer from it can be chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>Shows a layer as its name, offering the other layers of its collection.</summary>
    public class LayerConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                Layer layer = value as Layer;
                // A null or non-layer value shows as an empty string.
                return layer == null ? string.Empty : layer.Name;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            if (name != null)
            {
                LayerCollection layers = GetLayers(context);
                // An unknown name, or a context with no layer collection, ends in an
                // ArgumentException rather than a null layer.
                Layer layer = layers == null ? null : layers[name];
                if (layer == null)
                {
                    throw new ArgumentException("There is no layer named '" + name + "'.");
                }
                return layer;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return GetLayers(context) != null;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive values mean the grid accepts only entries from the list, not free text.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            LayerCollection layers = GetLayers(context);
            // Without a collection the list is empty rather than null.
            return new StandardValuesCollection(layers == null ? new Layer[0] : new List<Layer>(layers).ToArray());
        }

        /// <summary>
        /// The collection of the layer the property holds now; when it holds none (a placed
        /// symbol's), that of the first layer in the drawing of the object or of the wrapper's.
        /// </summary>
        internal static LayerCollection GetLayers(ITypeDescriptorContext context)
        {
            // With no descriptor or instance there is no property to read, so no list is offered.
            if (context == null || context.PropertyDescriptor == null || context.Instance == null)
            {
                return null;
            }
            // With several objects selected, the grid passes an array, and only the first object
            // is used.
            object instance = context.Instance is object[] ? ((object[])context.Instance)[0] : context.Instance;
            Layer layer = context.PropertyDescriptor.GetValue(instance) as Layer;
            // An instance that is not itself a DrawObject is passed to FindOriginal, and the
            // result is used if it is one.
            DrawObject drawObject = (instance as DrawObject) ?? (TypeDescriptionProviderHelper.FindOriginal(instance) as DrawObject);
            while (layer == null && drawObject != null)
            {
                // The ?? keeps the first layer the visit meets, and the loop ends once one is
                // found. Climbing past the top parent leaves null.
                Viewer.VisitDrawObjectTree(new[] { drawObject }, child => layer = layer ?? child.Layer);
                drawObject = drawObject.Parent;
            }
            return layer == null ? null : layer.Collection;
        }
    }
}
