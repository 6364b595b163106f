// Form controls (Worksheet.Shapes.AddFormControl): EPPlus 4 draws none, so a control is kept with the sheet by its name,
// with its place, linked cell and items, and is not written to the file; the cells the code fills are. A range's
// place (Left, Top, Width, Height) is worked out in points from its columns' widths and rows' heights.
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFormControl { xlButtonControl = 0, xlCheckBox = 1, xlDropDown = 2, xlEditBox = 3, xlGroupBox = 4, xlLabel = 5, xlListBox = 6, xlOptionButton = 7, xlScrollBar = 8, xlSpinner = 9 }

    public partial class Worksheet
    {
        internal readonly List<Shape> FormControls = new List<Shape>();
        public Shapes Shapes => new Shapes(this);
    }

    public class Shapes
    {
        readonly Worksheet s;
        internal Shapes(Worksheet s) { this.s = s; }
        public int Count => s.FormControls.Count;
        public Shape Item(object Index) => Index is string n ? s.FormControls.First(x => x.Name == n) : s.FormControls[System.Convert.ToInt32(Index) - 1];
        public Shape AddFormControl(XlFormControl Type, int Left, int Top, int Width, int Height)
        {
            var shape = new Shape { Type = Type, Left = Left, Top = Top, Width = Width, Height = Height, Name = Type + " " + (s.FormControls.Count + 1) };
            s.FormControls.Add(shape);
            return shape;
        }
    }

    public class Shape
    {
        public XlFormControl Type { get; internal set; }
        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public ControlFormat ControlFormat { get; } = new ControlFormat();
        public TextFrame TextFrame { get; } = new TextFrame();
        public object Locked { get; set; } = true;
    }

    public class ControlFormat
    {
        public readonly List<string> Items = new List<string>();
        public string LinkedCell { get; set; }
        public string ListFillRange { get; set; }
        public bool Enabled { get; set; } = true;
        public void AddItem(string Text, object Index = null)
        {
            int at = Index == null || Index is System.Reflection.Missing ? Items.Count : System.Convert.ToInt32(Index) - 1;
            Items.Insert(System.Math.Min(System.Math.Max(at, 0), Items.Count), Text);
        }
    }

    public class TextFrame
    {
        readonly Characters text = new Characters();
        public Characters Characters(object Start = null, object Length = null) => text;
    }

    public class Characters { public string Text { get; set; } }

    public partial class Range
    {
        const double DefaultWidth = 8.43, DefaultHeight = 15;
        double ColumnPoints(int c) { var w = S.Ws.Column(c).Width; return (w > 0 ? w : DefaultWidth) * 7 * 0.75; }
        double RowPoints(int r) { var h = S.Ws.Row(r).Height; return h > 0 ? h : DefaultHeight; }
        public double Left => Enumerable.Range(1, C1 - 1).Sum(ColumnPoints);
        public double Top => Enumerable.Range(1, R1 - 1).Sum(RowPoints);
        public double Width => Enumerable.Range(C1, C2 - C1 + 1).Sum(ColumnPoints);
        public double Height => Enumerable.Range(R1, R2 - R1 + 1).Sum(RowPoints);
        // Hidden formulas (shown only once the sheet is protected).
        public object FormulaHidden { set { X.Style.Hidden = System.Convert.ToBoolean(value); } }
    }
}
