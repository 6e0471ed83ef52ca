/*
 * Presents a product instance to the property grid as a set of browsable properties. The name
 * passes straight through to the instance, layer and handle behaviour go to the draw object
 * collection, and description, model number and manufacturer are copied from the product at
 * construction. The attributes come from the project service as an editable wrapper. Changes
 * inside that wrapper are forwarded as PropertyChanged, using AttributeChangedEventArgs that name
 * this wrapper when a single attribute changed, and the grid turns them into attribute commands.
 * AttributeCollectionEditor edits the attribute list and hands back a copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Renvizo.Design;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Project;

namespace Renvizo.Audio.Design
{
	public class WrappedProductInstanceDrawObject : ICustomTypeDescriptor, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Owned by this wrapper: the Attributes setter and Dispose unhook and dispose it.
		/// </summary>
		private AttributeCollectionEditableWrapper attributeCollection;
		private string productInstanceName;
		private bool bDisposing;

		/// <summary>
		/// Only this constructor sets ProductInstanceDrawObjectCollection. Without it, Layer reads
		/// as null and HandleBehavior as Move, and neither can be set.
		/// </summary>
		public WrappedProductInstanceDrawObject(ProductInstanceDrawObjectCollection pidoc, IProjectService provider)
            : this(pidoc.ProductInstance, provider, false)
        {
            this.ProductInstanceDrawObjectCollection = pidoc;
        }

        public WrappedProductInstanceDrawObject(ProductInstance productInstance, IProjectService provider)
            : this(productInstance, provider, false)
        {
        }

		/// <summary>
		/// Both arguments are required. The attribute collection is the one the project service
		/// returns for the instance's Guid, wrapped and hooked so its changes are forwarded. When
		/// the instance has no product, Description, ModelNumber and Manufacturer stay null.
		/// </summary>
		public WrappedProductInstanceDrawObject(ProductInstance productInstance, IProjectService provider, bool flattenAttributes)
		{
			if (productInstance == null)
				throw new ArgumentNullException("productInstance");
			if (provider == null)
				throw new ArgumentNullException("provider");
			
			this.ProductInstance = productInstance;
			this.productInstanceName = productInstance.Name;
            this.FlattenAttributes = flattenAttributes;

            if (productInstance.Product != null)
            {
                this.Description = productInstance.Product.Description;
                this.ModelNumber = productInstance.Product.ModelNumber;
                this.Manufacturer = productInstance.Product.ManufacturerName;
            }

			if (provider != null)
			{
				AttributeCollection ac = provider.GetInstanceAttributes(productInstance.Guid);
				this.attributeCollection = new AttributeCollectionEditableWrapper(ac);
			}
			else this.attributeCollection = new AttributeCollectionEditableWrapper();

			this.attributeCollection.PropertyChanged += new PropertyChangedEventHandler(attributeCollection_PropertyChanged);
		}

		/// <summary>
		/// The sender is passed through unchanged, so listeners see the attribute item rather than
		/// this wrapper as sender; AttributeChangedEventArgs carries the wrapper for that case.
		/// Changes whose sender is not an attribute item keep their original arguments. Nothing is
		/// raised when no one is listening.
		/// </summary>
		private void attributeCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				AttributeEditableWrapper aw = sender as AttributeEditableWrapper;

				if (aw != null)
					this.PropertyChanged(sender, new AttributeChangedEventArgs(this, e.PropertyName));
				else
					this.PropertyChanged(sender, e);
			}
		}

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region DrawObject properties

		[DisplayName("(Name)")]
		[MergableProperty(false)]
		[Category("Product Information")]
        [Description("The name of this product instance.")]
		public string Name
		{
			// Not cached, unlike the product fields, so it always shows the instance's current
			// name.
			get { return this.ProductInstance.Name; }
			set { this.ProductInstance.Name = value; }
		}

		[DisplayName("Layer")]
		[Category("Appearance")]
		[Description("The drawing layer that the symbol resides on.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[TypeConverter(typeof(LayerConverter))]
		[Editor(typeof(LayersPropertyGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Layer Layer
		{
			get
			{
				if (this.ProductInstanceDrawObjectCollection != null)
					return this.ProductInstanceDrawObjectCollection.Layer;

				return null;
			}
			set
			{
				if (this.ProductInstanceDrawObjectCollection != null)
					this.ProductInstanceDrawObjectCollection.Layer = value;
			}
		}

        [Browsable(true)]
		[DisplayName("Attributes")]
        [Category("Product Information")]
        [Description("A collection of Product Attributes.")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(AttributeCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(AttributeCollectionConverter))]
		[SuppressPropertyValueChangedCommand(true)]
		public AttributeCollectionEditableWrapper Attributes
		{
			get { return this.attributeCollection; }
			// Unhooks and disposes the old collection before taking the new one. The Attributes
			// notification is skipped during Dispose, which nulls the collection through this
			// setter.
			set
			{
				if (this.attributeCollection != null)
				{
					this.attributeCollection.PropertyChanged -= new PropertyChangedEventHandler(attributeCollection_PropertyChanged);
					this.attributeCollection.Dispose();
				}

				this.attributeCollection = value;

				if (this.attributeCollection != null)
					this.attributeCollection.PropertyChanged += new PropertyChangedEventHandler(attributeCollection_PropertyChanged);

				if (this.PropertyChanged != null && !bDisposing)
					this.PropertyChanged(this, new PropertyChangedEventArgs("Attributes"));
			}
		}

        [Browsable(true)]
        [DisplayName("Handle Behavior")]
        [Category("Appearance")]
        [Description("Determines whether dragging will resize or move the symbol.")]
        public HandleBehaviorKind HandleBehavior
        {
            // Sizing enabled maps to Size and anything else to Move. As with Layer, a wrapper
            // with no ProductInstanceDrawObjectCollection ignores writes.
            get 
			{ 
                if (this.ProductInstanceDrawObjectCollection == null || !this.ProductInstanceDrawObjectCollection.IsSizingEnabled)
                    return HandleBehaviorKind.Move; 

                return HandleBehaviorKind.Size; 
			}
            
			set
            {
                if (this.ProductInstanceDrawObjectCollection != null)
                    this.ProductInstanceDrawObjectCollection.SetSizingEnabled(value == HandleBehaviorKind.Size);
            }
        }

		[Browsable(false)]
		public ProductInstanceDrawObjectCollection ProductInstanceDrawObjectCollection
		{
			get;
			private set;
		}

		[Browsable(false)]
		public ProductInstance ProductInstance
		{
			get;
			private set;
		}

		/// <summary>
		/// Read on every GetProperties call, so a change takes effect at the next property query.
		/// </summary>
		[Browsable(false)]
		public bool FlattenAttributes
        {
			get;
			set;
        }

		[DisplayName("Description")]
		[Category("Product Information")]
        [Description("Product description.")]
		public string Description
		{
			get;
			private set;
		}

		[DisplayName("Model Number")]
		[Category("Product Information")]
        [Description("Manufacturer's model number.")]
		public string ModelNumber
        {
			get;
			private set;
        }

		[DisplayName("Manufacturer")]
		[Category("Product Information")]
        [Description("Manufacturer name.")]
		public string Manufacturer
        {
			get;
			private set;
        }

		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Releases only the attribute wrapper; the product instance and the draw object collection
		/// are not touched.
		/// </summary>
		public void Dispose()
		{
			this.bDisposing = true;
			this.Attributes = null;
		}

		#endregion


		#region ICustomTypeDescriptor Members

		/// <summary>
		/// The attribute filter is not applied; every call returns the same list as the overload
		/// with no arguments.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
		{
			return GetProperties();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PropertyDescriptorCollection GetProperties()
		{
			// With noCustomTypeDesc true, TypeDescriptor reads the declared properties by
			// reflection instead of calling back into this method.
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this, true);
			PropertyDescriptor[] basePDs = new PropertyDescriptor[pdc.Count];
			pdc.CopyTo(basePDs, 0);
			List<PropertyDescriptor> pdl = new List<PropertyDescriptor>(basePDs);

			// Flattening removes the Attributes descriptor and appends those of the collection, so
			// with two attributes the grid shows the declared rows without Attributes plus two
			// attribute rows.
			if (this.FlattenAttributes)
			{
				PropertyDescriptor attribsPD = pdc["Attributes"];
				if (attribsPD != null) pdl.Remove(attribsPD);

				foreach (PropertyDescriptor pd in this.Attributes.GetProperties())
				{
					pdl.Add(pd);
				}
			}

			return new PropertyDescriptorCollection(pdl.ToArray());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public System.ComponentModel.AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public EventDescriptorCollection GetEvents(System.Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Every descriptor, flattened attribute rows included, is given this wrapper as its owner.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion
	}

	/// <summary>
	/// Needed because the attribute item, not the wrapper, is the sender of the event these
	/// arguments accompany.
	/// </summary>
	public class AttributeChangedEventArgs : PropertyChangedEventArgs
	{
		public AttributeChangedEventArgs(WrappedProductInstanceDrawObject piWrapper, string attributeName)
			: base(attributeName)
		{
			this.WrappedProductInstanceDrawObject = piWrapper;
		}

		public WrappedProductInstanceDrawObject WrappedProductInstanceDrawObject { get; set; }
	}

    /// <summary>
    /// Collection editor for the attribute list. It tells the designer about every add and remove,
    /// and it gives new attributes names that do not clash, also with those added in the same session.
    /// </summary>
    class AttributeCollectionEditor : System.ComponentModel.Design.CollectionEditor
    {
        private readonly List<AttributeEditableWrapper> created = new List<AttributeEditableWrapper>();

        public AttributeCollectionEditor(Type type)
            : base(type) { }

        public override object EditValue(
			ITypeDescriptorContext context,
			IServiceProvider provider, 
			object value)
        {
            // The created list lasts one editing session. The value returned is a clone of the
            // edited collection, so it is a different instance from the one that was edited.
            this.created.Clear();
            object newValue = base.EditValue(context, provider, value);
			AttributeCollectionEditableWrapper ac = newValue as AttributeCollectionEditableWrapper;

			if (ac != null)
				return ac.Clone();

            return newValue;
        }

        /// <summary>
        /// Each new item is reported to the designer through OnComponentChanged. Items are named
        /// only when the row belongs to a WrappedProductInstanceDrawObject, but every new item
        /// joins created, so later names avoid it.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            object o = base.CreateInstance(itemType);
            this.Context.OnComponentChanged();
			AttributeEditableWrapper aew = o as AttributeEditableWrapper;

			if (aew != null)
			{
				WrappedProductInstanceDrawObject wpido = this.Context.Instance as WrappedProductInstanceDrawObject;
				if (wpido != null)
					aew.Name = wpido.Attributes.GetUniqueItemName(this.created);
				this.created.Add(aew);

				return aew;
			}

			return o;
        }

        /// <summary>
        /// Removal is reported to the designer the same way as creation.
        /// </summary>
        protected override void DestroyInstance(object instance)
        {
            base.DestroyInstance(instance);
            this.Context.OnComponentChanged();
        }
    }
}
