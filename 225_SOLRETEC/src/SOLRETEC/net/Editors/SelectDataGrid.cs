/*
 * Offers the ID of each web DataGrid among the designer container's components as the drop-down
 * choices, with the list showing seven rows before it scrolls.
 */
using SOLRETEC.net.Editors;
using System.ComponentModel;
using System.Windows.Forms;

namespace SOLRETEC.net.Editors
{
	public class SelectDataGrid : ObjectListEditor
	{
		public SelectDataGrid()
			:base()
		{
			this.ItemsShow = 7;
		}

		protected override void InsertItems(ListBox.ObjectCollection items, ComponentCollection components)
		{
			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is System.Web.UI.WebControls.DataGrid)
				{
					items.Add(((System.Web.UI.WebControls.DataGrid)components[i]).ID);
				}
			}
		}
	}
}
