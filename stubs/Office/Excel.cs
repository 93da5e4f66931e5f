// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel) for running the add-in on this
// machine, not Excel: the Application with its workbooks, active sheet, cell and window, the cell
// context menu (CommandBars["Cell"]) and the events the add-in hears. A host (ExcelHost, or a
// test) plays the user through DoubleClick, RightClick, Select and ActivateSheet.
// Enum values are those of the Excel type library.
using System;
using System.Collections.Generic;
using System.Linq;

// The host is Excel's own window: it reads the cell store directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ExcelHost")]

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_SheetBeforeDoubleClickEventHandler(object Sh, Range Target, ref bool Cancel);
    public delegate void AppEvents_SheetBeforeRightClickEventHandler(object Sh, Range Target, ref bool Cancel);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);

    public class Application
    {
        internal Range clipboard;

        public Application()
        {
            Workbooks = new Workbooks(this);
            CommandBars = new Microsoft.Office.Core.CommandBars("Cell");
        }

        public event AppEvents_SheetBeforeDoubleClickEventHandler SheetBeforeDoubleClick;
        public event AppEvents_SheetBeforeRightClickEventHandler SheetBeforeRightClick;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook => Workbooks.active;
        public object ActiveSheet => ActiveWorkbook?.activeSheet;
        public Range ActiveCell => ActiveWorkbook?.activeSheet.activeCell;
        /// <summary>The window of the active workbook; its split and freeze are those of the active sheet.</summary>
        public Window ActiveWindow => ActiveWorkbook == null ? null : new Window(ActiveWorkbook);
        /// <summary>Handle of the host's main window, set by the host.</summary>
        public int Hwnd { get; set; }
        public bool ScreenUpdating { get; set; } = true;
        public Microsoft.Office.Core.CommandBars CommandBars { get; }

        public Range Union(Range Arg1, Range Arg2, params object[] Args)
        {
            var all = new[] { Arg1, Arg2 }.Concat(Args.OfType<Range>()).ToList();
            if (all.Any(r => r.Sheet != Arg1.Sheet)) throw Range.Fail("Method 'Union' of object '_Application' failed");
            return new Range(Arg1.Sheet, all.SelectMany(r => r.Areas).ToArray());
        }

        /// <summary>The overlap of the ranges, or null when they have none.</summary>
        public Range Intersect(Range Arg1, Range Arg2, params object[] Args)
        {
            var all = new[] { Arg1, Arg2 }.Concat(Args.OfType<Range>()).ToList();
            if (all.Any(r => r.Sheet != Arg1.Sheet)) throw Range.Fail("Method 'Intersect' of object '_Application' failed");
            IEnumerable<Rect> cut = Arg1.Areas;
            foreach (Range r in all.Skip(1))
                cut = cut.SelectMany(a => r.Areas.Where(b => a.Meets(b))
                    .Select(b => new Rect(Math.Max(a.R1, b.R1), Math.Max(a.C1, b.C1), Math.Min(a.R2, b.R2), Math.Min(a.C2, b.C2)))).ToList();
            return cut.Any() ? new Range(Arg1.Sheet, cut.ToArray()) : null;
        }

        #region what the user does

        /// <summary>The user double-clicks target: selects it as the click does (see Click), raises SheetBeforeDoubleClick, returns Cancel.</summary>
        public bool DoubleClick(Range target)
        {
            Click(target);
            bool cancel = false;
            SheetBeforeDoubleClick?.Invoke(target.Sheet, target, ref cancel);
            return cancel;
        }

        /// <summary>The user right-clicks target: selects it (see Click), raises SheetBeforeRightClick, returns Cancel (else the host shows CommandBars["Cell"]).</summary>
        public bool RightClick(Range target)
        {
            Click(target);
            bool cancel = false;
            SheetBeforeRightClick?.Invoke(target.Sheet, target, ref cancel);
            return cancel;
        }

        /// <summary>Selects target (Range.Select does the same): its first cell becomes its sheet's active cell; raises SheetSelectionChange.</summary>
        public void Select(Range target)
        {
            target.Sheet.activeCell = new Range(target.Sheet, new Rect(target.Row, target.Column, target.Row, target.Column));
            SheetSelectionChange?.Invoke(target.Sheet, target);
        }

        /// <summary>A click on a cell other than the active one activates its sheet and selects it first.</summary>
        void Click(Range target)
        {
            if (ActiveSheet != target.Sheet) ActivateSheet(target.Sheet);
            if (ActiveCell.Row != target.Row || ActiveCell.Column != target.Column) Select(target);
        }

        /// <summary>Makes the sheet (and its workbook) active; raises SheetActivate.</summary>
        public void ActivateSheet(Worksheet sheet)
        {
            Workbooks.active = sheet.Book;
            sheet.Book.activeSheet = sheet;
            SheetActivate?.Invoke(sheet);
        }

        #endregion

        internal bool BeforeSave(Workbook wb, bool saveAsUI)
        {
            bool cancel = false;
            WorkbookBeforeSave?.Invoke(wb, saveAsUI, ref cancel);
            return cancel;
        }

        internal bool BeforeClose(Workbook wb)
        {
            bool cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
        }

        internal void Opened(Workbook wb) { WorkbookOpen?.Invoke(wb); }
    }

    /// <summary>The workbook's window; SplitRow and FreezePanes are kept per sheet and read back from the active one.</summary>
    public class Window
    {
        readonly Workbook book;
        internal Window(Workbook book) { this.book = book; }
        public int SplitRow { get { return book.activeSheet.splitRow; } set { book.activeSheet.splitRow = value; } }
        public bool FreezePanes { get { return book.activeSheet.freezePanes; } set { book.activeSheet.freezePanes = value; } }
    }

    public class IconSets
    {
        public IconSet this[object Index] => new IconSet((XlIconSet)Convert.ToInt32(Index));
    }

    public class IconSet
    {
        internal IconSet(XlIconSet id) { ID = id; }
        public XlIconSet ID { get; }
        /// <summary>Number of icons, from the set's name (xl3Arrows: 3).</summary>
        public int Count => ID.ToString()[2] - '0';
    }

    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2, xlFilterValues = 7 }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
    public enum XlBordersIndex { xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10, xlInsideVertical = 11, xlInsideHorizontal = 12 }
    public enum XlConditionValueTypes { xlConditionValueNumber = 0, xlConditionValuePercent = 3 }
    public enum XlDirection { xlDown = -4121, xlToLeft = -4159, xlToRight = -4161, xlUp = -4162 }
    public enum XlDeleteShiftDirection { xlShiftToLeft = -4159, xlShiftUp = -4162 }
    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
    public enum XlHAlign { xlHAlignGeneral = 1, xlHAlignLeft = -4131, xlHAlignCenter = -4108, xlHAlignRight = -4152 }
    public enum XlIconSet { xl3Arrows = 1, xl3TrafficLights1 = 4 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119, xlLineStyleNone = -4142, xlSlantDashDot = 13 }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }
    public enum XlPasteType { xlPasteAll = -4104, xlPasteFormats = -4122, xlPasteValues = -4163 }
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlSortDataOption { xlSortNormal = 0 }
    public enum XlSortMethod { xlPinYin = 1, xlStroke = 2 }
    public enum XlSortOn { xlSortOnValues = 0 }
    public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }
    public enum XlSortOrientation { xlSortColumns = 1, xlSortRows = 2 }
    public enum XlSummaryRow { xlSummaryAbove = 0, xlSummaryBelow = 1 }
    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }
}
