/*
 * Makes the type-descriptor system present an object through a wrapper object. GetTypeDescriptor
 * creates the wrapper on the first request for an instance and records it in
 * TypeDescriptionProviderHelper. The descriptor it returns lists the wrapper's properties, each
 * wrapped in a forwarding descriptor that resolves the component to its wrapper before reading or
 * writing. Editors are wrapped too, so an editor sees the wrapper as the context's instance, and
 * the type converter is the wrapper's.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Renvizo.Design
{
    /// <summary>
    /// Shows an object through a wrapper: its properties are the wrapper's, and reading or
    /// writing one on the object reads or writes it on the wrapper.
    /// </summary>
    public abstract class WrapperTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Chaining to the provider for object gives the plain reflection descriptor as the parent
        /// for every query that is not wrapped.
        /// </summary>
        protected WrapperTypeDescriptionProvider()
            : base(TypeDescriptor.GetProvider(typeof(object)))
        {
        }

        /// <summary>The wrapper for an object, or null to show the object as it is.</summary>
        protected abstract object CreateWrapper(object instance);

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            ICustomTypeDescriptor parent = base.GetTypeDescriptor(objectType, instance);
            // Type-level queries, which have no instance, get the plain descriptor.
            if (instance == null)
            {
                return parent;
            }
            object wrapper = TypeDescriptionProviderHelper.FindAssociation(instance);
            // The stored wrapper is reused, so repeated queries for one object see the same
            // wrapper and the edits made on it.
            if (wrapper == null)
            {
                wrapper = this.CreateWrapper(instance);
                if (wrapper == null)
                {
                    // A null wrapper from CreateWrapper shows the object as it is and stores no
                    // association.
                    return parent;
                }
                TypeDescriptionProviderHelper.Associate(instance, wrapper);
            }
            return new WrapperTypeDescriptor(parent, wrapper);
        }

        private class WrapperTypeDescriptor : CustomTypeDescriptor
        {
            private readonly object wrapper;

            public WrapperTypeDescriptor(ICustomTypeDescriptor parent, object wrapper)
                : base(parent)
            {
                this.wrapper = wrapper;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return this.GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
            {
                // The wrapper's properties, filtered by the given attributes, replace the object's
                // own.
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.wrapper, attributes);
                PropertyDescriptor[] forwarding = new PropertyDescriptor[properties.Count];
                for (int i = 0; i < properties.Count; i++)
                {
                    forwarding[i] = new ForwardingPropertyDescriptor(properties[i]);
                }
                return new PropertyDescriptorCollection(forwarding);
            }

            public override TypeConverter GetConverter()
            {
                // The wrapper's converter is used, so the object's text in the grid is the
                // wrapper's text.
                return TypeDescriptor.GetConverter(this.wrapper);
            }
        }

        /// <summary>Reads and writes a wrapper's property for the wrapped object.</summary>
        private class ForwardingPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor inner;

            public ForwardingPropertyDescriptor(PropertyDescriptor inner)
                : base(inner)
            {
                this.inner = inner;
            }

            public override Type ComponentType
            {
                get { return this.inner.ComponentType; }
            }

            public override bool IsReadOnly
            {
                get { return this.inner.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return this.inner.PropertyType; }
            }

            public override TypeConverter Converter
            {
                get { return this.inner.Converter; }
            }

            public override object GetEditor(Type editorBaseType)
            {
                object editor = this.inner.GetEditor(editorBaseType);
                // Only UITypeEditor editors are wrapped; any other editor object, or null, passes
                // through.
                return editor is UITypeEditor ? new ForwardingEditor((UITypeEditor)editor) : editor;
            }

            /// <summary>
            /// Reset is never offered, and ShouldSerializeValue is false, so no value is reported
            /// as differing from its default.
            /// </summary>
            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return this.inner.GetValue(Resolve(component));
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                this.inner.SetValue(Resolve(component), value);
                // ValueChanged is raised with the wrapped object as the component, so handlers
                // added for that object through this descriptor are notified.
                this.OnValueChanged(component, EventArgs.Empty);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            /// <summary>
            /// The component the grid passes is the wrapped object. GetAssociation maps it to its
            /// wrapper, creating the wrapper through TypeDescriptor.GetProperties and this provider
            /// if none is stored yet. A component with no wrapper, such as the wrapper itself, is
            /// used directly.
            /// </summary>
            private static object Resolve(object component)
            {
                return TypeDescriptionProviderHelper.GetAssociation(component) ?? component;
            }
        }

        /// <summary>
        /// Runs a wrapper property's editor with the wrapper as the context's instance, as it
        /// would be if the wrapper itself were selected (Mono's grid gives the wrapped object).
        /// </summary>
        private class ForwardingEditor : UITypeEditor
        {
            private readonly UITypeEditor inner;

            public ForwardingEditor(UITypeEditor inner)
            {
                this.inner = inner;
            }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return this.inner.GetEditStyle(context);
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // A null context stays null; otherwise the context is swapped so that the editor's
                // Instance is the wrapper.
                return this.inner.EditValue(context == null ? null : new WrapperContext(context), provider, value);
            }
        }

        /// <summary>
        /// Passes every member through to the grid's context except Instance.
        /// </summary>
        private class WrapperContext : ITypeDescriptorContext
        {
            private readonly ITypeDescriptorContext context;

            public WrapperContext(ITypeDescriptorContext context)
            {
                this.context = context;
            }

            public IContainer Container
            {
                get { return this.context.Container; }
            }

            public object Instance
            {
                // Falls back to the original instance when it has no wrapper.
                get { return TypeDescriptionProviderHelper.GetAssociation(this.context.Instance) ?? this.context.Instance; }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return this.context.PropertyDescriptor; }
            }

            public void OnComponentChanged()
            {
                this.context.OnComponentChanged();
            }

            public bool OnComponentChanging()
            {
                return this.context.OnComponentChanging();
            }

            public object GetService(Type serviceType)
            {
                return this.context.GetService(serviceType);
            }
        }
    }
}
