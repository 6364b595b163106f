/*
 * Provides a design-time property editor that shows a drop-down list box of candidate values taken
 * from the designer container's components. EditValue gets the editor service, lets a subclass
 * fill the list through InsertItems, sizes and shows the list, and returns the chosen item. If
 * nothing is chosen, it returns the incoming value. A mouse selection closes the drop-down at
 * once. A key press sets a flag so that the next selection change, caused by keyboard navigation,
 * leaves the list open.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace SOLRETEC.net.Editors
{
	public abstract class ObjectListEditor : System.Drawing.Design.UITypeEditor
	{
		#region | Private variables |

		/// <summary>
		/// List width in pixels; the setter rejects anything below 100 with an ArgumentException.
		/// </summary>
		private int _width = 150;
		/// <summary>
		/// Maximum number of rows the list is tall before it scrolls; the setter requires at least
		/// 3.
		/// </summary>
		private int _itemsShow = 5;
		private bool _sorted = true;

		#endregion

		#region | Protected members |

		/// <summary>
		/// Kept in a field so lb_SelectedIndexChanged can close the drop-down; it is reassigned on
		/// every EditValue call.
		/// </summary>
		protected IWindowsFormsEditorService svc;
		/// <summary>
		/// Set by lb_KeyDown and cleared by lb_SelectedIndexChanged, so it only suppresses closing
		/// for one selection change.
		/// </summary>
		private bool keyPressed = false;

		#endregion

		#region | Abstract members |

		/// <summary>
		/// Subclasses add the candidates here; whichever object is added is what EditValue returns
		/// when the user picks it.
		/// </summary>
		protected abstract void InsertItems(ListBox.ObjectCollection items, ComponentCollection components);

		#endregion

		#region | Properties |

		protected virtual int Width
		{
			get { return this._width; }
			set
			{
				if (value < 100)
				{
					throw new ArgumentException("ListBox width must at least be equal 100px.", "Width");
				}
				else
				{
					this._width = value;
				}
			}
		}

		protected virtual int ItemsShow
		{
			get { return this._itemsShow; }
			set
			{
				if (value < 3)
				{
					throw new ArgumentException("The list must show at least 3 items.", "ItemsShow");
				}
				else
				{
					this._itemsShow = value;
				}
			}
		}

		protected virtual bool Sorted
		{
			get { return this._sorted; }
			set { this._sorted = value; }
		}

		#endregion

		#region | Overriden members |

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && provider != null)
			{
				this.svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (svc != null)
				{
					ListBox lb = new ListBox();
					ComponentCollection comps = context.Container.Components;
					this.InsertItems(lb.Items, comps);
					lb.SelectedItem = value;
					lb.BorderStyle = BorderStyle.None;
					lb.Sorted = this.Sorted;
					lb.Width = this.Width;
					// Shows all items plus one spare row up to ItemsShow: with ItemsShow 5, 3
					// items give 4 rows and 10 items give 5 rows.
					lb.Height = lb.ItemHeight * (lb.Items.Count > this.ItemsShow ? this.ItemsShow : (lb.Items.Count + 1));
					lb.SelectedIndexChanged += new EventHandler(this.lb_SelectedIndexChanged);
					lb.KeyDown += new KeyEventHandler(this.lb_KeyDown);
					// Blocks until the drop-down is closed, either by a selection or by the user
					// dismissing it.
					svc.DropDownControl(lb);
					// SelectedIndex is -1 when no item was picked, for example when value was not
					// among the items, so the original value is kept.
					if (lb.SelectedIndex != -1)
					{
						value = lb.SelectedItem;
					}
				}
			}
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		#endregion

		#region | EventHandlers |

		private void lb_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.keyPressed)
			{
				// A change without a preceding key press came from the mouse, so the choice is
				// final.
				svc.CloseDropDown();
			}

			keyPressed = false;
		}

		private void lb_KeyDown(object sender, KeyEventArgs e)
		{
			this.keyPressed = true;
		}

		#endregion
	}
}
