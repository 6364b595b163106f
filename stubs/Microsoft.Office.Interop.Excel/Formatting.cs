// Stand-in for Office's Excel interop (see Excel.cs), the rest of what the MVC portal's exports call: the
// _Application/_Workbook/_Worksheet interfaces, alignment, borders around a range, conditional formats,
// frozen panes, hidden sheets, set_Value, and pivot tables, each handed on to EPPlus.
using System;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.ConditionalFormatting;
using OfficeOpenXml.ConditionalFormatting.Contracts;
using OfficeOpenXml.Style;
using OfficeOpenXml.Table.PivotTable;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152, xlHAlignGeneral = 1 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }
    public enum XlFormatConditionType { xlCellValue = 1, xlExpression = 2 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0 }
    public enum XlPivotTableSourceType { xlDatabase = 1 }
    public enum XlPivotFieldOrientation { xlHidden = 0, xlRowField = 1, xlColumnField = 2, xlPageField = 3, xlDataField = 4 }
    public enum XlLayoutFormType { xlTabular = 0, xlOutline = 1 }
    public enum XlConsolidationFunction { xlSum = -4157 }

    public interface _Application { Workbooks Workbooks { get; } bool DisplayAlerts { get; set; } void Quit(); }
    public interface _Workbook
    {
        Worksheet ActiveSheet { get; }
        Sheets Worksheets { get; }
        Sheets Sheets { get; }
        void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null);
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }
    public interface _Worksheet { string Name { get; set; } Range Cells { get; } RangeOf Range { get; } Range get_Range(object Cell1, object Cell2 = null); Application Application { get; } bool EnableCalculation { get; set; } XlSheetVisibility Visible { get; set; } }

    // Application.Application (a class can't hold a member of its own name, so a base class does).
    public abstract class ApplicationBase { public Application Application => (Application)this; }

    public partial class Application : ApplicationBase, _Application
    {
        internal Worksheet Bound; // the sheet whose Application this is
        public Worksheet ActiveSheet => Bound ?? Workbooks.Last?.ActiveSheet;
        public Sheets Worksheets => (Bound?.Wb ?? Workbooks.Last)?.Worksheets;
        public Sheets Sheets => Worksheets;
        public Window ActiveWindow => new Window(ActiveSheet);
        public ErrorCheckingOptions ErrorCheckingOptions { get; } = new ErrorCheckingOptions();
        // Excel's menus and toolbars: there is no window here, so switching them off has no effect.
        public Microsoft.Office.Core.CommandBars CommandBars { get; } = new Microsoft.Office.Core.CommandBars();
    }

    public partial class Workbooks { internal Workbook Last => open.LastOrDefault(); }

    public partial class Workbook : _Workbook
    {
        public PivotCaches PivotCaches() => new PivotCaches();
        public Application Application => new Application();
    }

    public partial class Sheets
    {
        [System.Runtime.CompilerServices.IndexerName("Sheet")]
        public dynamic this[object Index] => get_Item(Index);
    }

    public partial class Worksheet : _Worksheet
    {
        public Application Application => new Application { Bound = this };
        public XlSheetVisibility Visible
        {
            get { return Ws.Hidden == eWorkSheetHidden.Visible ? XlSheetVisibility.xlSheetVisible : XlSheetVisibility.xlSheetHidden; }
            set { Ws.Hidden = value == XlSheetVisibility.xlSheetVisible ? eWorkSheetHidden.Visible : eWorkSheetHidden.Hidden; Wb.Saved = false; }
        }
        /// <summary>
        /// Index is ignored: the collection returns even where Excel gives the pivot table Index
        /// names.
        /// </summary>
        public PivotTables PivotTables(object Index = null) => new PivotTables(this);
        // Worksheet.SaveAs: saves the sheet's workbook under the name (a format given as XlFileFormat, else .xlsx).
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, object AddToMru = null, object TextCodepage = null,
            object TextVisualLayout = null, object Local = null) { Wb.SaveAs(Filename, FileFormat); }
    }

    public partial class Range
    {
        /// <summary>
        /// Only center, right and left are told apart; any other value, such as justify, becomes
        /// General, unlike Excel.
        /// </summary>
        public object HorizontalAlignment { set { X.Style.HorizontalAlignment = (XlHAlign)Convert.ToInt32(value) == XlHAlign.xlHAlignCenter ? ExcelHorizontalAlignment.Center : (XlHAlign)Convert.ToInt32(value) == XlHAlign.xlHAlignRight ? ExcelHorizontalAlignment.Right : (XlHAlign)Convert.ToInt32(value) == XlHAlign.xlHAlignLeft ? ExcelHorizontalAlignment.Left : ExcelHorizontalAlignment.General; } }
        /// <summary>
        /// Any value but center or top, such as justify, gives Bottom here, whereas Excel applies
        /// it.
        /// </summary>
        public object VerticalAlignment { set { X.Style.VerticalAlignment = (XlVAlign)Convert.ToInt32(value) == XlVAlign.xlVAlignCenter ? ExcelVerticalAlignment.Center : (XlVAlign)Convert.ToInt32(value) == XlVAlign.xlVAlignTop ? ExcelVerticalAlignment.Top : ExcelVerticalAlignment.Bottom; } }
        // Value = v, or Value[RangeValueDataType] = v: sets the cells as Value2 does.
        public dynamic Value { get { return new RangeValue(this); } set { Value2 = value; } }
        /// <summary>
        /// RangeValueDataType is ignored, so values are stored as Value2 whatever type Excel would
        /// use.
        /// </summary>
        public void set_Value(object RangeValueDataType, object value) { Value2 = value; }
        public object BorderAround(object LineStyle = null, object Weight = null, object ColorIndex = null, object Color = null)
        {
            // Only Weight is read: above 2, such as 4, gives a medium border, else thin; LineStyle
            // and colours are ignored, unlike Excel.
            X.Style.Border.BorderAround(Convert.ToDouble(Weight ?? 2d) > 2 ? ExcelBorderStyle.Medium : ExcelBorderStyle.Thin);
            return true;
        }
        public FormatConditions FormatConditions => new FormatConditions(this);
        public object ShowDetail { get; set; }
    }

    public class RangeValue
    {
        readonly Range r;
        internal RangeValue(Range r) { this.r = r; }
        public object this[object RangeValueDataType] { get { return r.Value2; } set { r.Value2 = value; } }
    }

    public class Window
    {
        readonly Worksheet sheet;
        internal Window(Worksheet sheet) { this.sheet = sheet; }
        // The split is kept on the workbook, as each ActiveWindow is a new Window.
        public int SplitRow { get { return sheet.Wb.SplitRow; } set { sheet.Wb.SplitRow = value; } }
        public int SplitColumn { get { return sheet.Wb.SplitColumn; } set { sheet.Wb.SplitColumn = value; } }
        // Freezes the rows above SplitRow and the columns left of SplitColumn of the active sheet (false unfreezes them).
        public bool FreezePanes
        {
            set
            {
                if (sheet == null) return;
                if (value) sheet.Ws.View.FreezePanes(SplitRow + 1, SplitColumn + 1); else sheet.Ws.View.UnFreezePanes();
                sheet.Wb.Saved = false;
            }
        }
    }

    public class ErrorCheckingOptions
    {
        public bool BackgroundChecking { get; set; } = true;
        public bool InconsistentFormula { get; set; } = true;
        public bool NumberAsText { get; set; } = true;
    }

    public class FormatConditions
    {
        readonly Range r;
        internal FormatConditions(Range r) { this.r = r; }
        // A formula that is true (xlExpression) or a cell-value rule (equal, less, greater or equal, between), whose Interior
        // and Font colours style the matching cells.
        public dynamic Add(XlFormatConditionType Type, object Operator = null, object Formula1 = null, object Formula2 = null,
            object String = null, object TextOperator = null, object DateOperator = null, object ScopeType = null)
        {
            var cf = r.S.Ws.ConditionalFormatting;
            var a = new ExcelAddress(r.X.Address);
            string f1 = Convert.ToString(Formula1).TrimStart('='), f2 = Convert.ToString(Formula2).TrimStart('=');
            IExcelConditionalFormattingRule rule;
            if (Type == XlFormatConditionType.xlExpression) { var ex = cf.AddExpression(a); ex.Formula = f1; return new FormatCondition(ex); }
            switch ((XlFormatConditionOperator)Convert.ToInt32(Operator))
            {
                case XlFormatConditionOperator.xlEqual: var eq = cf.AddEqual(a); eq.Formula = f1; rule = eq; break;
                case XlFormatConditionOperator.xlLess: var lt = cf.AddLessThan(a); lt.Formula = f1; rule = lt; break;
                case XlFormatConditionOperator.xlGreaterEqual: var ge = cf.AddGreaterThanOrEqual(a); ge.Formula = f1; rule = ge; break;
                // Any other operator, such as not-equal or greater, becomes a between rule with
                // Formula2, unlike Excel, which keeps the operator.
                default:
                    var between = cf.AddBetween(a); between.Formula = f1; between.Formula2 = f2;
                    rule = between; break;
            }
            return new FormatCondition(rule);
        }
    }

    public class FormatCondition
    {
        internal readonly IExcelConditionalFormattingRule Rule;
        internal FormatCondition(IExcelConditionalFormattingRule rule) { Rule = rule; }
        public Interior Interior => new Interior(null) { Cond = this };
        public ConditionFont Font => new ConditionFont(this);
        internal void Fill(object color) { Rule.Style.Fill.PatternType = ExcelFillStyle.Solid; Rule.Style.Fill.BackgroundColor.Color = Ole(color); }
        // An OLE colour (0x00BBGGRR) or a System.Drawing.Color.
        internal static System.Drawing.Color Ole(object ole) { if (ole is System.Drawing.Color c) return c; int v = Convert.ToInt32(ole); return System.Drawing.Color.FromArgb(255, v & 0xFF, (v >> 8) & 0xFF, (v >> 16) & 0xFF); }
    }

    public partial class Interior { internal FormatCondition Cond; } // the interior of a conditional format

    public class ConditionFont
    {
        readonly FormatCondition c;
        internal ConditionFont(FormatCondition c) { this.c = c; }
        public object Color { set { c.Rule.Style.Font.Color.Color = FormatCondition.Ole(value); } }
    }

    public class PivotCaches
    {
        /// <summary>
        /// SourceType is ignored and SourceData must be a Range; Excel also accepts an address
        /// string.
        /// </summary>
        public PivotCache Add(XlPivotTableSourceType SourceType, object SourceData = null) => new PivotCache((Range)SourceData);
    }

    public class PivotCache
    {
        internal readonly Range Source;
        internal PivotCache(Range source) { Source = source; }
    }

    public class PivotTables
    {
        readonly Worksheet sheet;
        internal PivotTables(Worksheet sheet) { this.sheet = sheet; }
        public PivotTable Add(PivotCache PivotCache, object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null)
        {
            var at = (Range)TableDestination;
            var source = PivotCache.Source;
            var pt = sheet.Ws.PivotTables.Add(sheet.Ws.Cells[at.R1, at.C1], source.S.Ws.Cells[source.R1, source.C1, source.R2, source.C2], Convert.ToString(TableName));
            sheet.Wb.Saved = false;
            return new PivotTable(pt, at);
        }
    }

    public class PivotTable
    {
        internal readonly ExcelPivotTable Pt;
        readonly Range at;
        internal PivotTable(ExcelPivotTable pt, Range at) { Pt = pt; this.at = at; }
        /// <summary>
        /// Index is looked up as a field name, so a number is read as text, not as Excel's
        /// position.
        /// </summary>
        public object PivotFields(object Index) => new PivotField(this, Pt.Fields[Convert.ToString(Index)]);
        // The Values field: its orientation puts the data fields in columns or rows.
        public PivotField DataPivotField => new PivotField(this, null);
        /// <summary>
        /// Returns the destination range given to Add, not the data area Excel reports.
        /// </summary>
        public Range DataBodyRange => at;
    }

    public class PivotField
    {
        readonly PivotTable t;
        readonly ExcelPivotTableField f;
        ExcelPivotTableDataField data;
        internal PivotField(PivotTable t, ExcelPivotTableField f) { this.t = t; this.f = f; }

        public XlPivotFieldOrientation Orientation
        {
            set
            {
                if (f == null) { t.Pt.DataOnRows = value == XlPivotFieldOrientation.xlRowField; return; }
                // xlHidden changes nothing here, whereas Excel removes the field from the layout.
                if (value == XlPivotFieldOrientation.xlRowField) t.Pt.RowFields.Add(f);
                else if (value == XlPivotFieldOrientation.xlColumnField) t.Pt.ColumnFields.Add(f);
                else if (value == XlPivotFieldOrientation.xlPageField) t.Pt.PageFields.Add(f);
                else if (value == XlPivotFieldOrientation.xlDataField) data = t.Pt.DataFields.Add(f);
            }
        }
        /// <summary>
        /// Every function becomes Sum, and only on the object whose Orientation made it a data
        /// field; each PivotFields call gives a new one.
        /// </summary>
        public XlConsolidationFunction Function { set { if (data != null) data.Function = DataFieldFunctions.Sum; } }
        public string Name { set { if (data != null) data.Name = value; else if (f != null) f.Name = value; } }
        public bool LayoutCompactRow { set { f.Compact = value; } }
        public XlLayoutFormType LayoutForm { set { f.Outline = value == XlLayoutFormType.xlOutline; } }
        // Subtotals[n]: the first (automatic) subtotal on or off.
        public object this[int Index] { set { f.SubTotalFunctions = Convert.ToBoolean(value) ? eSubTotalFunctions.Default : eSubTotalFunctions.None; } }
        /// <summary>
        /// Always empty here; Excel returns the field's items.
        /// </summary>
        public dynamic PivotItems(object Index = null) => new PivotItem[0];
    }

    public class PivotItem
    {
        public object ShowDetail { get; set; }
    }
}
