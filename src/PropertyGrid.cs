/*
 * Extends the WinForms property grid so edits to drawing objects become undoable commands, and so
 * the grid follows the drawing view's selection. A new selection arrives through Selection and is
 * applied at the next Application.Idle. There, SetSelection lists the draw objects, or one wrapper
 * when the selection is over the viewer's limit, and hooks PropertyChanged on their wrappers so
 * attribute edits issue attribute commands. When a grid row gets focus, OnSelectedGridItemChanged
 * records the descriptor path and each object's value as a baseline, and OnPropertyValueChanged
 * pairs that baseline with the new value in one transaction. View changes and direct
 * SelectedObject(s) assignments reset the baseline and the pending flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Renvizo.Design;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Drawing.Design.Commands;
using Renvizo.Project;
using Renvizo.Project.Design;

namespace Renvizo.Audio.Design
{
	public class PropertyGrid : System.Windows.Forms.PropertyGrid
	{
		/// <summary>
		/// Set by the Selection setter, and by View_OnChanged while a drawing selection exists.
		/// Application_Idle consumes it by calling SetSelection, and direct SelectedObject(s)
		/// assignments cancel it.
		/// </summary>
		private bool bResetSelection;

		#region PropertyGrid Constructer/Destructor

		/// <summary>
		/// Application.Idle is a static event, so this handler keeps the grid reachable until
		/// Dispose removes it.
		/// </summary>
		public PropertyGrid()
		{
            Application.Idle += new EventHandler(Application_Idle);
		}

        /// <summary>
        /// Runs once the message queue is empty, so several selection or view changes in one burst
        /// collapse into one rebuild and one Refresh. The reset is checked first so that a refresh
        /// due in the same pass shows the rebuilt objects.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
			if (this.bResetSelection)
			{
				this.bResetSelection = false;
				this.SetSelection();
			}
            
            if (bSelectionChanged)
            {
                this.bSelectionChanged = false;
                this.Refresh();

				if (this.AlwaysExpandAllGridItems)
					this.ExpandAllGridItems();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing the selection unhooks the wrapper handlers, and assigning null through the
            // Viewer setter unhooks the viewer and view events. The Idle handler is removed with a
            // new but equal delegate, which matches because delegates compare by target and
            // method.
            if (disposing)
            {
                this.ClearSelectedObjects();
                this.Viewer = null;
                this.commandManager = null;
                Application.Idle -= new EventHandler(Application_Idle);
            }

            base.Dispose(disposing);
        }

        #endregion

		/// <summary>
		/// Raised after an attribute edit on a product instance wrapper has been recorded as a
		/// command, and carries that product instance.
		/// </summary>
		public event EventHandler<ProductInstancesEventArgs> ProductInstanceChanged;

        #region Public Properties

        private Viewer viewer;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Viewer Viewer
        {
            get { return this.viewer; }
            // Moves the subscriptions from the old viewer and its current view to the new viewer
            // and its view. Assigning the same viewer again does nothing.
            set
            {
                if (this.viewer != value)
                {
                    if (this.viewer != null)
                    {
                        this.viewer.ViewChanged -= new EventHandler<Viewer.ViewChangedEventArgs>(viewer_ViewChanged);
                        
                        if (this.view != null)
                        {
                            this.view.OnChanged -= new EventHandler<ChangedEventArgs>(View_OnChanged);
                            this.view.DrawingUnitsChanged -= new EventHandler(View_DrawingUnitsChanged);
                            this.view = null;
                        }
                    }

                    this.viewer = value;

                    if (this.viewer != null)
                    {
                        this.viewer.ViewChanged += new EventHandler<Viewer.ViewChangedEventArgs>(viewer_ViewChanged);
						this.view = this.viewer.View;

						if (this.view != null)
							this.view.OnChanged += new EventHandler<ChangedEventArgs>(View_OnChanged);
					}
                }
            }
        }

		/// <summary>
		/// The view whose events are currently hooked. It follows the viewer's ViewChanged so the
		/// handlers move off a view the viewer has replaced.
		/// </summary>
		DrawingView view;
		
		void viewer_ViewChanged(object sender, Viewer.ViewChangedEventArgs e)
		{
			if (this.view != null)
			{
				this.view.OnChanged -= new EventHandler<ChangedEventArgs>(View_OnChanged);
                this.view.DrawingUnitsChanged -= new EventHandler(View_DrawingUnitsChanged);                
			}

			this.view = e.View;

			if (this.view != null)
			{
				this.view.OnChanged += new EventHandler<ChangedEventArgs>(View_OnChanged);
                this.view.DrawingUnitsChanged += new EventHandler(View_DrawingUnitsChanged);                
			}
		}

        /// <summary>
        /// Only queues a refresh for the next idle; the selection and the baseline are left as they
        /// are.
        /// </summary>
        void View_DrawingUnitsChanged(object sender, EventArgs e)
        {
            this.bSelectionChanged = true;
        }
		
		/// <summary>
		/// Raising a selected-item change with no old item makes the grid capture new baseline
		/// values after the view itself changed (an undo too). A drawing selection is rebuilt at
		/// the next Idle, so its wrappers drop attribute values the change replaced.
		/// </summary>
		void View_OnChanged(object sender, ChangedEventArgs e)
		{
			this.bSelectionChanged = true;
			// The OR keeps a reset that is already pending. A grid showing directly assigned
			// objects has a null selection and is not rebuilt.
			this.bResetSelection |= this.selection != null;
			this.OnSelectedGridItemChanged(new SelectedGridItemChangedEventArgs(null, this.SelectedGridItem));
		}

		private CommandManager commandManager;
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CommandManager CommandManager
		{
            // Falls back to the viewer's command manager on the first read that finds one, and
            // caches it. Reads made before any manager is set or any viewer is assigned return
            // null and try again later.
            get 
            {
                if (this.commandManager == null && this.Viewer != null)
                    this.commandManager = this.Viewer.CommandManager;
                
                return this.commandManager;
            }
			set { this.commandManager = value; }
		}

		/// <summary>
		/// Setting objects directly drops the drawing selection and cancels a pending idle reset,
		/// which would otherwise overwrite the objects set here.
		/// </summary>
		public new object SelectedObject
		{
            get { return base.SelectedObject; }
            set
            {
                this.ClearSelectedObjects();
                this.selection = null;
                this.bResetSelection = false;
                this.bSelectionChanged = true;
                base.SelectedObject = value;   
            }
            
		}

        /// <summary>
        /// Same reset as SelectedObject, applied to several objects.
        /// </summary>
        public new object[] SelectedObjects
        {
            get { return base.SelectedObjects; }
            set
            {
                this.ClearSelectedObjects();
                this.selection = null;
                this.bResetSelection = false;
                this.bSelectionChanged = true;
                base.SelectedObjects = value;
            }
        }

        private SelectionCollection selection;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionCollection Selection
        {
            get { return this.selection; }
            // Only stores the collection and flags a rebuild, so reading SelectedObjects right
            // after this still returns the previous objects until the next idle.
            set
            {
				this.selection = value;
				this.bResetSelection = true;
            }
        }

		/// <summary>
		/// Starts true so the first idle refreshes the grid.
		/// </summary>
		private bool bSelectionChanged = true;
		
		/// <summary>
		/// When set, all rows are expanded after each new set of objects and after each idle
		/// refresh.
		/// </summary>
		public bool AlwaysExpandAllGridItems
		{
			get;
			set;
		}

		#endregion

		#region Private Helper Methods
		
		/// <summary>
		/// Baseline for the focused row: the descriptor path from the top-level property down to
		/// that row, each selected object's value at that path when the row got focus, and the
		/// screen area of the view selection at that moment. OnPropertyValueChanged uses these
		/// values as the old values of its commands.
		/// </summary>
		PropertyDescriptorCollection currentPropertyDescriptorChain = new PropertyDescriptorCollection(null);
		Dictionary<object, object> currentGridItemValues = new Dictionary<object,object>();
		RectangleF currentSelectionRectangle = RectangleF.Empty;

		/// <summary>
		/// Resets the baseline and detaches from every wrapper that SetSelection hooked, finding
		/// each wrapper by the type of the listed object. Product instance wrappers are also
		/// disposed; cable and draw-object wrappers are only unhooked.
		/// </summary>
		private void ClearSelectedObjects()
        {
            this.currentPropertyDescriptorChain.Clear();
            this.currentGridItemValues.Clear();
			this.currentSelectionRectangle = RectangleF.Empty;

            foreach (object o in base.SelectedObjects)
            {
				ProductInstanceDrawObjectCollection productInstanceDrawObjectCollection = o as ProductInstanceDrawObjectCollection;

				if (productInstanceDrawObjectCollection != null)
				{
					WrappedProductInstanceDrawObject wdo = TypeDescriptionProviderHelper.GetAssociation(productInstanceDrawObjectCollection) as
						WrappedProductInstanceDrawObject;

					if (wdo != null)
					{
						wdo.PropertyChanged -= new PropertyChangedEventHandler(wrappedProductInstanceDrawObject_PropertyChanged);
						wdo.Dispose();
					}
				}
				else
				{
                    Cable cable = o as Cable;

                    if (cable != null)
                    {
                        WrappedCable wc = TypeDescriptionProviderHelper.GetAssociation(cable) as WrappedCable;
                        if (wc != null)
                        {
                            wc.PropertyChanged -= new PropertyChangedEventHandler(wrappedCableAttributes_PropertyChanged);
                        }
                    }
                    else
                    {

						DrawObjectCollection doc = o as DrawObjectCollection;

						if (doc != null)
						{
							WrappedDrawObjectCollection wo = TypeDescriptionProviderHelper.GetAssociation(doc) as WrappedDrawObjectCollection;

							if (wo != null)
							{
								wo.PropertyChanged -= new PropertyChangedEventHandler(wrappedDrawObjectAttributes_PropertyChanged);
							}
						}
					}
				}
            }

            // While the control is being disposed, or after it is disposed, the base grid's
            // objects and filter are left untouched.
            if (!this.Disposing && !this.IsDisposed)
            {
                base.SelectedObject = null;

                // Also drops any mixed-type filter that SetSelection set.
                this.BrowsableAttributes = null;
            }
        }

        /// <summary>
        /// An empty list removes every type description association. Any other list is expanded
        /// when AlwaysExpandAllGridItems is set.
        /// </summary>
        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            if (SelectedObjects.Length == 0)
            {
                TypeDescriptionProviderHelper.RemoveAssociations();
            }
			else
			{
				if (this.AlwaysExpandAllGridItems)
					this.ExpandAllGridItems();
            }

			// Mono's grid focuses its default row without raising SelectedGridItemChanged, so the
			// baseline of that row is captured here.
			this.OnSelectedGridItemChanged(new SelectedGridItemChangedEventArgs(null, this.SelectedGridItem));
			
			base.OnSelectedObjectsChanged(e);
        }

		/// <summary>
		/// Rebuilds the grid's objects from Selection. With no viewer, or with a positive
		/// SelectionLimit that is exceeded (for example a limit of 50 and 60 selected), one
		/// WrappedSelectionCollection stands for the whole selection. A limit of 0 or less means no
		/// limit, and each draw object is listed. A null or empty Selection leaves the grid empty
		/// after ClearSelectedObjects.
		/// </summary>
		private void SetSelection()
		{
			this.ClearSelectedObjects();

			if (this.Selection != null && this.Selection.Count > 0)
			{
				List<object> objects = new List<object>();
				bool bMixedType = false;
				Type typeFirstObject = null;

				if (this.viewer == null || (this.viewer.SelectionLimit > 0 && this.Selection.Count > this.viewer.SelectionLimit))
				{
					objects.Add(new WrappedSelectionCollection(this.Selection));
				}
				else
				{
					foreach (DrawObject drawObject in this.Selection)
					{
						// Type checks stop at the first mismatch: for objects of types A, A and B,
						// the third object sets bMixedType, and any later objects are not
						// compared.
						if (!bMixedType)
						{
							if (typeFirstObject == null)
								typeFirstObject = drawObject.GetType();
							else
							{
								if (typeFirstObject != drawObject.GetType())
									bMixedType = true;
							}
						}

						objects.Add(drawObject);
					}
				}

				if (objects.Count > 0)
                {
					// Mixed types shown together filter the rows by
					// MultipleSelectionBrowsableAttribute(true). A single listed object never sets
					// the filter.
					if (bMixedType && objects.Count > 1)
					{
						// Mono's setter ignores a new filter while the old one is null (as ClearSelectedObjects
						// leaves it); reading it first puts back the default, so the assignment takes.
						System.ComponentModel.AttributeCollection browsable = this.BrowsableAttributes;
						this.BrowsableAttributes = new System.ComponentModel.AttributeCollection(new System.Attribute[] { new MultipleSelectionBrowsableAttribute(true) });
					}
					
					// The wrapper lookups below run after the grid has been given the objects.
					// They hook the same three handlers that ClearSelectedObjects removes.
					base.SelectedObjects = objects.ToArray();

					foreach (object o in objects)
					{
						ProductInstanceDrawObjectCollection productInstanceDrawObjectCollection = o as ProductInstanceDrawObjectCollection;

						if (productInstanceDrawObjectCollection != null)
						{
							WrappedProductInstanceDrawObject wdo = TypeDescriptionProviderHelper.GetAssociation(productInstanceDrawObjectCollection) as
								WrappedProductInstanceDrawObject;

							if (wdo != null)
							{
								wdo.PropertyChanged += new PropertyChangedEventHandler(wrappedProductInstanceDrawObject_PropertyChanged);
							}
						}
						else
						{
                            Cable cable = o as Cable;
							
							if (cable != null)
                            {
                                WrappedCable wc = TypeDescriptionProviderHelper.GetAssociation(cable) as WrappedCable;

                                if (wc != null)
                                {
                                    wc.PropertyChanged += new PropertyChangedEventHandler(wrappedCableAttributes_PropertyChanged);
                                }
                            }
                            else
                            {
							DrawObjectCollection doc = o as DrawObjectCollection;

							if (doc != null)
							{
								WrappedDrawObjectCollection wdoc = TypeDescriptionProviderHelper.GetAssociation(doc) as
									WrappedDrawObjectCollection;

								if (wdoc != null)
								{
									wdoc.PropertyChanged += new PropertyChangedEventHandler(wrappedDrawObjectAttributes_PropertyChanged);
                        }
							}
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// Copies the Attribute of every editable item into a new collection and records one
		/// ChangeDrawObjectAttributesCommand for the wrapped object. The manager is read through
		/// CommandManager, so the viewer's manager is used when none was set.
		/// </summary>
		void wrappedDrawObjectAttributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			WrappedDrawObjectCollection wdo = sender as WrappedDrawObjectCollection;
			if (wdo != null)
			{
				AttributeCollection clonedAttributes = new AttributeCollection();
				foreach (AttributeEditableWrapper item in wdo.Attributes)
				{
					clonedAttributes.Add(item.Attribute);
				}

				this.CommandManager.Do(new ChangeDrawObjectAttributesCommand(wdo.OriginalObject, clonedAttributes));
			}
		}

        /// <summary>
        /// Same as the draw-object handler, for cable wrappers.
        /// </summary>
        void wrappedCableAttributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WrappedCable wdo = sender as WrappedCable;
            if (wdo != null)
            {
                AttributeCollection clonedAttributes = new AttributeCollection();
                foreach (AttributeEditableWrapper item in wdo.Attributes)
                {
                    clonedAttributes.Add(item.Attribute);
                }

                this.CommandManager.Do(new ChangeDrawObjectAttributesCommand(wdo.OriginalObject, clonedAttributes));
            }
        }

		void wrappedProductInstanceDrawObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			WrappedProductInstanceDrawObject wpido = sender as WrappedProductInstanceDrawObject;
			
			// When a single attribute changed, the sender is that attribute item rather than the
			// wrapper. The wrapper is then taken from the AttributeChangedEventArgs that
			// WrappedProductInstanceDrawObject raises.
			if (wpido == null)
			{
				AttributeChangedEventArgs ac = e as AttributeChangedEventArgs;

				if (ac != null)
					wpido = ac.WrappedProductInstanceDrawObject;
			}

			if (wpido != null)
			{
				AttributeCollection ac = new AttributeCollection();

				foreach (AttributeEditableWrapper item in wpido.Attributes)
				{
					ac.Add(item.Attribute);
				}

                // The command receives whatever project service the running application returns;
                // if none is found, null is passed.
                IProjectService projectService = RenvizoProjectApplication.CurrentApplication.GetService(typeof(IProjectService)) as IProjectService;
                this.CommandManager.Do(new ChangeProductInstanceAttributesCommand(wpido.ProductInstance, ac, projectService));

				if (this.ProductInstanceChanged != null)
					this.ProductInstanceChanged(this, new ProductInstancesEventArgs(wpido.ProductInstance));

				this.viewer.Redraw();
			}
		}

        /// <summary>
        /// Turns one grid edit into a transaction with one PropertyValueChangedCommand per selected
        /// object, named after the property. For example, editing Width on three objects gives
        /// "Change Width" holding three commands. The old value comes from the baseline captured on
        /// focus, and the baseline is then moved to the new value, so a second edit of the same row
        /// records the first edit's value as its old value. Objects with no baseline entry record
        /// null as their old value.
        /// </summary>
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            GridItem gi = e.ChangedItem;
            PropertyDescriptor pd = gi.PropertyDescriptor;

			// Edits are recorded only if the view accepts Changing for the selection. With no
			// viewer, or a viewer with no view, they are always recorded.
			if (this.Viewer == null || this.Viewer.View == null || this.Viewer.View.Changing(this.Viewer.View.Selection))
			{
				if (this.Viewer != null && this.Viewer.View != null)
				{
					// Redraw before selection changes
					this.Viewer.Invalidate(this.currentSelectionRectangle);

					// Recalc selection boundary
					foreach (DrawObject drawObject in this.Viewer.View.Selection)
					{
						drawObject.RecalcBoundingRectangle();
					}

					// Redraw after selection change
					this.currentSelectionRectangle = this.Viewer.GetInvalidationRectangle(this.Viewer.View.Selection);
				}

				// The first SuppressPropertyValueChangedCommandAttribute on the descriptor
				// decides. The attribute collection carries Suppress true, because its edits
				// arrive through wrapper PropertyChanged events instead.
				bool bSuppressed = false;

				foreach (object attrib in pd.Attributes)
				{
					SuppressPropertyValueChangedCommandAttribute spvccAttr = attrib as SuppressPropertyValueChangedCommandAttribute;
					if (spvccAttr != null)
					{
						bSuppressed = spvccAttr.Suppress;
						break;
					}
				}

				if (!bSuppressed)
				{
					TransactionCommand tc = null;

					foreach (object o in this.SelectedObjects)
					{
						object oldValue = null;

						if (this.currentGridItemValues.ContainsKey(o))
						{
							oldValue = this.currentGridItemValues[o];
							this.currentGridItemValues[o] = gi.Value;
						}

						// The transaction is opened lazily, so an empty SelectedObjects opens none
						// and commits nothing.
						if (tc == null)
							tc = this.CommandManager.BeginTransaction("Change " + pd.DisplayName);

						PropertyValueChangedCommand pvcc = new PropertyValueChangedCommand(o, oldValue, gi.Value, this.currentPropertyDescriptorChain);
						this.CommandManager.Add(pvcc);

						// When no viewer is assigned, then force the change event ourselfes.
						if (this.Viewer == null)
							this.CommandManager.Changed(o);
					}

					if (tc != null)
						tc.Commit();
				}

				// Changed is reported even when the command was suppressed, as long as Changing
				// was accepted.
				if (this.Viewer != null && this.Viewer.View != null)
				{
					this.Viewer.View.Changed(this.Viewer.View.Selection);
				}
			}
			// The base event is raised whether or not Changing was accepted.
			base.OnPropertyValueChanged(e);
        }

        /// <summary>
        /// Rows with no descriptor, category rows and suppressed properties clear the whole
        /// baseline, so nothing is kept for them.
        /// </summary>
        protected override void OnSelectedGridItemChanged(SelectedGridItemChangedEventArgs e)
        {
            GridItem gi = e.NewSelection;
            bool bUpdateCurrentInformation = true;

            // Check combinations that do not update current information
            if (gi == null || gi.GridItemType == GridItemType.Category || gi.PropertyDescriptor == null)
            {
                bUpdateCurrentInformation = false;
            }
            else if (gi.PropertyDescriptor != null)
            {
                foreach (object attrib in gi.PropertyDescriptor.Attributes)
                {
                    SuppressPropertyValueChangedCommandAttribute spvccAttr = attrib as SuppressPropertyValueChangedCommandAttribute;
                    if (spvccAttr != null && spvccAttr.Suppress == true)
                    {
                        bUpdateCurrentInformation = false;
                        break;
                    }
                }
            }

            if (!bUpdateCurrentInformation)
            {
                this.currentPropertyDescriptorChain.Clear();
                this.currentGridItemValues.Clear();
				this.currentSelectionRectangle = RectangleF.Empty;
                base.OnSelectedGridItemChanged(e);
                return;
            }

            // Get property descriptor chain
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
            do
            {
                PropertyDescriptor pd = gi.PropertyDescriptor;
                if (pd != null) pdc.Insert(0, pd);

                gi = gi.Parent;
            }
            while (gi != null && gi.GridItemType != GridItemType.Root);

            // If the current property descriptor chain differs from the current one, then set new information
            bool bPropertyDescriptorChainChanged = (e.OldSelection != null && pdc.Count == this.currentPropertyDescriptorChain.Count) ? false : true;
            // Identical chains keep the old baseline when focus moves between items. Re-reading it
            // there would capture values already changed by an edit in progress.
            if (!bPropertyDescriptorChainChanged)
            {
                int i = 0;
                foreach (PropertyDescriptor pd in pdc)
                {
                    if (pd != currentPropertyDescriptorChain[i])
                    {
                        bPropertyDescriptorChainChanged = true;
                        break;
                    }
                    i++;
                }
            }

            if (bPropertyDescriptorChainChanged)
            {
                this.currentPropertyDescriptorChain.Clear();
                this.currentPropertyDescriptorChain = pdc;
                
                this.currentGridItemValues.Clear();
                
                if (this.Viewer != null && this.Viewer.View != null)
                    this.currentSelectionRectangle = this.Viewer.GetInvalidationRectangle(this.Viewer.View.Selection);
                
                // Null entries in SelectedObjects are skipped and get no baseline value.
                foreach (object o in this.SelectedObjects)
                {
                    if (o != null)
                    {
                        object value = PropertyValueChangedCommand.GetPropertyValue(o, this.currentPropertyDescriptorChain);
                        this.currentGridItemValues.Add(o, value);
                    }
                }
            }

            base.OnSelectedGridItemChanged(e);
        }
        #endregion
	}
}
