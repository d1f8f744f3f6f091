/*
 * Calls the EM_Control and EM_DevExpress helpers the way their callers do, on real forms and
 * DevExpress editors. People supplies a four-row table, ShowGrid puts it in a grid at a fixed
 * place and size, and Point moves the mouse cursor to a header or cell by pixel arithmetic, so the
 * click-validation tests depend on that layout. The setter tests call the helpers off the UI
 * thread and then read the controls directly. The grid tests cover row moves, filter-to-SQL text
 * and rebinding with a saved layout.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using MinoLix;
using Xunit;

namespace ValnoTro.Tests
{
    /// <summary>MinoLix.EM_Control and EM_DevExpress, called as a caller would call them.</summary>
    public class EmDevExpressTests
    {
        /// <summary>
        /// Builds four rows, A to D. Rows.Count is read before each Add, so the first row is (1,
        /// "A", text ending "-01") and the IDs run 1 to 4.
        /// </summary>
        private static DataTable People()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("NAME", typeof(string));
            table.Columns.Add("REG_DATE", typeof(string));
            foreach (string name in new[] { "A", "B", "C", "D" })
            {
                table.Rows.Add(table.Rows.Count + 1, name, "2024-01-0" + (table.Rows.Count + 1));
            }
            return table;
        }

        /// <summary>
        /// A fixed location and a 400×300 client area make the pixel positions that Point computes
        /// fall on known cells.
        /// </summary>
        private static GridView ShowGrid(Form form, DataTable table)
        {
            GridControl grid = new GridControl { Dock = DockStyle.Fill };
            GridView view = new GridView { GridControl = grid };
            grid.MainView = view;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(0, 0);
            form.ClientSize = new Size(400, 300);
            form.Controls.Add(grid);
            form.Show();
            grid.DataSource = table;
            Ui.PumpUntil(() => false, 200);
            return view;
        }

        /// <summary>Puts the mouse over a row's cell of a column, or over the header (row -1).</summary>
        private static void Point(GridView view, int row, int column)
        {
            int height = view.GridControl.Font.Height;
            // Columns are taken as 75 pixels wide and rows as font height plus 6; with a 13-pixel
            // font, row 2, column 1 lands at (105, 13 + 8 + 38 + 4 = 63).
            Cursor.Position = view.GridControl.PointToScreen(new Point(column * 75 + 30, row < 0 ? 5 : height + 8 + row * (height + 6) + 4));
            Ui.PumpUntil(() => false, 100);
        }

        [Fact]
        public void ControlSettersCalledFromAnotherThreadApplyOnTheControlsThread()
        {
            using (Form form = new Form())
            {
                Panel label = new Panel();
                form.Controls.Add(label);
                form.Show();
                Ui.FromWorker(() =>
                {
                    EM_Control.SetText(label, "text");
                    EM_Control.SetTag(label, 7);
                    EM_Control.SetEnable(label, false);
                    EM_Control.SetBackColor(label, Color.Red);
                    EM_Control.SetWidth(label, 123);
                    EM_Control.SetHeight(label, 45);
                    EM_Control.SetVisible(label, false);
                });
                // Enabled and Visible are both expected to be false, and the width and height
                // setters together give the size 123×45.
                Assert.Equal(new object[] { "text", 7, false, false, Color.Red, new Size(123, 45) }, new object[] { label.Text, label.Tag, label.Enabled, label.Visible, label.BackColor, label.Size });
            }
        }

        [Fact]
        public void EditorSettersCalledFromAnotherThreadApplyOnTheEditorsThread()
        {
            using (Form form = new Form())
            {
                SimpleButton button = new SimpleButton();
                CheckButton check = new CheckButton();
                PictureEdit picture = new PictureEdit();
                TextEdit text = new TextEdit();
                ZoomTrackBarControl zoom = new ZoomTrackBarControl();
                LookUpEdit lookUp = new LookUpEdit();
                GridLookUpEdit gridLookUp = new GridLookUpEdit();
                CheckEdit checkEdit = new CheckEdit();
                DateEdit date = new DateEdit();
                RadioGroup radio = new RadioGroup();
                // The radio buttons carry the tags "A" and "B", which SetRadioGroupEditValue
                // matches against.
                radio.Controls.Add(new RadioButton { Tag = "A" });
                radio.Controls.Add(new RadioButton { Tag = "B" });
                form.Controls.AddRange(new Control[] { button, check, picture, text, zoom, lookUp, gridLookUp, checkEdit, date, radio });
                form.Show();
                SuperToolTip tip = new SuperToolTip();
                Bitmap image = new Bitmap(4, 4);
                DataTable people = People();
                gridLookUp.Properties.DataSource = people;
                gridLookUp.Properties.ValueMember = "ID";

                Ui.FromWorker(() =>
                {
                    EM_DevExpress.SetSuperToolTip(button, tip);
                    EM_DevExpress.SetSuperToolTip(picture, tip);
                    EM_DevExpress.SetToolTip(check, "check tip");
                    EM_DevExpress.SetImage(check, image);
                    EM_DevExpress.SetImage(picture, image);
                    EM_DevExpress.SetBackColor(text, Color.Yellow);
                    EM_DevExpress.SetTextEditNullText(text, "Enter a name");
                    EM_DevExpress.SetZoomTrackBarCtrlEditValue(zoom, "5");
                    // The lookup shows NAME and stores ID, so the later value "3" selects the row
                    // whose text is "C".
                    new EM_DevExpress().SetBindingLookupEdit(form, lookUp, people, "NAME", "ID");
                    EM_DevExpress.SetLookUpEditEditValue(lookUp, "3");
                    EM_DevExpress.SetGridLookUpEditEditValue(gridLookUp, "2");
                    EM_DevExpress.SetChecked(check, true);
                    EM_DevExpress.SetCheckEditChecked(checkEdit, true);
                    EM_DevExpress.SetDateEditEditValue(date, "2024.03.04");
                    EM_DevExpress.SetRadioGroupEditValue(radio, "B");
                });

                Assert.Same(tip, button.SuperTip);
                Assert.Same(tip, picture.SuperTip);
                Assert.Equal("check tip", check.ToolTip);
                Assert.Same(image, check.Image);
                Assert.Same(image, picture.Image);
                Assert.Equal(Color.Yellow, text.BackColor);
                Assert.Equal("Enter a name", text.Properties.NullText);
                Assert.Equal(5, zoom.Value);
                // The string values "3", "2" and "5" come back typed as the int 3, 2 and 5.
                Assert.Equal(3, lookUp.EditValue);
                Assert.Equal("C", lookUp.Text);
                Assert.Equal(2, gridLookUp.EditValue);
                Assert.True(check.Checked && checkEdit.Checked && (bool)checkEdit.EditValue);
                // A dotted year.month.day string is parsed into a DateTime.
                Assert.Equal(new DateTime(2024, 3, 4), date.EditValue);
                Assert.True(((RadioButton)radio.Controls[1]).Checked && !((RadioButton)radio.Controls[0]).Checked);

                EM_DevExpress.SetDateEditEditValue(date, "4 March");
                // Text that does not parse as a date falls back to today's date.
                Assert.Equal(DateTime.Today, date.EditValue);
            }
        }

        [Fact]
        public void RowClickValidationAnswersForTheCellUnderTheMouse()
        {
            using (Form form = new Form())
            {
                GridView view = ShowGrid(form, People());
                // Moving NAME to the front makes visible column 1 the ID column, which is where
                // Point puts the cursor.
                view.Columns["NAME"].VisibleIndex = 0;

                Point(view, 2, 1);
                Assert.True(EM_DevExpress.GridViewRowClickValidation(view));
                Assert.True(EM_DevExpress.GridViewRowClickValidation(view, 0));
                Assert.False(EM_DevExpress.GridViewRowClickValidation(view, 1));
                Assert.True(EM_DevExpress.GridViewRowClickValidation(view, out int column));
                Assert.Equal(1, column);
                // The two-out overload reports the row handle and column index under the cursor,
                // here row 2 and column 1.
                Assert.True(EM_DevExpress.GridViewRowClickValidation(view, out int row, out column));
                Assert.Equal(new[] { 2, 1 }, new[] { row, column });

                Point(view, -1, 1);
                // Over the header the checks fail and both outs are -1.
                Assert.False(EM_DevExpress.GridViewRowClickValidation(view));
                Assert.False(EM_DevExpress.GridViewRowClickValidation(view, out row, out column));
                Assert.Equal(new[] { -1, -1 }, new[] { row, column });
                // Row 7 lies below the four data rows, so validation fails there too.
                Point(view, 7, 1);
                Assert.False(EM_DevExpress.GridViewRowClickValidation(view, out column));
            }
        }

        [Fact]
        public void RowUpDownMovesTheFocusedRowsValuesAndStopsAtTheEdges()
        {
            using (Form form = new Form())
            {
                DataTable table = People();
                GridView view = ShowGrid(form, table);
                Func<string> names = () => string.Concat(table.Rows.Cast<DataRow>().Select(r => r["NAME"]));

                // D is focused at handle 3. Moving it to 1 shifts B and C down to give ADBC, and
                // the focus follows to 1.
                view.FocusedRowHandle = 3;
                EM_DevExpress.GridViewRowUpDown(view, 1);
                Assert.Equal("ADBC", names());
                Assert.Equal(1, view.FocusedRowHandle);

                EM_DevExpress.GridViewRowUpDown(view, 3);
                Assert.Equal("ABCD", names());
                Assert.Equal(3, view.FocusedRowHandle);

                // A target past the last row and a target equal to the current row both leave the
                // table unchanged.
                EM_DevExpress.GridViewRowUpDown(view, 4);
                EM_DevExpress.GridViewRowUpDown(view, 3);
                view.FocusedRowHandle = 0;
                // At row 0 a target of -1 is ignored, so the top row cannot move up.
                EM_DevExpress.GridViewRowUpDown(view, -1);
                Assert.Equal("ABCD", names());
                Assert.Equal(0, view.FocusedRowHandle);
            }
        }

        [Fact]
        public void FilterQueryTextCoversDatesRangesWildcardsAndQuotes()
        {
            using (Form form = new Form())
            {
                GridView view = ShowGrid(form, People());
                string[] dates = { "REG_DATE" };
                Func<string, string, string> query = (name, date) =>
                {
                    view.ClearColumnsFilter();
                    view.ActiveFilter.Add(view.Columns["NAME"], new ColumnFilterInfo(name));
                    view.ActiveFilter.Add(view.Columns["REG_DATE"], new ColumnFilterInfo(date));
                    string result = EM_DevExpress.GetFilterQueryString(view, dates, out string error);
                    return result + "|" + error;
                };

                // Each condition starts with " AND ", a single quote in a value is doubled, and a
                // compact eight-digit date becomes dashed year-month-day.
                Assert.Equal(" AND NAME = 'O''Neil'  AND REG_DATE = '2024-01-05' |", query("O'Neil", "20240105"));
                // A * becomes a LIKE with %, and a ~ range becomes BETWEEN, from the first day at
                // 00:00:00 to the last at 23:59:59; dotted and dashed ends are both accepted.
                Assert.Equal(" AND NAME LIKE 'ab%'  AND REG_DATE BETWEEN '2024-01-05 00:00:00' AND '2024-02-01 23:59:59' |", query("ab*", "2024.01.05~2024-02-01"));
                // A value that already holds % is sent as a LIKE unchanged, and an empty date adds
                // nothing.
                Assert.Equal(" AND NAME LIKE '5%' |", query("5%", ""));
                // A checked-list or custom-criteria filter has no simple value and adds no condition.
                Assert.Equal(" AND NAME = 'A' |", query("A", null));
                // An out-of-range month makes the result empty and returns the long message with
                // format examples.
                Assert.Equal("|The date format is invalid or the value entered is not accurate. (Ex : '19990101', '1999-01-01', '1999.01.01')", query("", "2024-13-01~2024-02-01"));
                // A range end that is not a date, or a slash-separated date, gives the shorter
                // message and an empty result.
                Assert.Equal("|The date format is invalid or the value entered is not accurate.", query("", "20240101~soon"));
                Assert.Equal("|The date format is invalid or the value entered is not accurate.", query("", "01/05/2024"));
            }
        }

        [Fact]
        public void DataBindingResetsTheFilterAndRestoresTheLayout()
        {
            using (DataFolder data = new DataFolder())
            using (Form form = new Form())
            {
                GridView view = ShowGrid(form, People());
                view.ActiveFilter.Add(view.Columns["NAME"], new ColumnFilterInfo("A"));
                string layout = Path.Combine(data.Root, "layout.xml");
                // In the layout, ID is hidden, REG_DATE is put first at a width of 140, and NAME
                // is put second.
                File.WriteAllText(layout, "<Layout><Column FieldName=\"ID\" Visible=\"false\"/><Column FieldName=\"REG_DATE\" VisibleIndex=\"0\" Width=\"140\"/><Column FieldName=\"NAME\" VisibleIndex=\"1\"/></Layout>");
                DataTable next = People();
                next.Rows.RemoveAt(0);

                // With the last argument true, the filter is cleared before the three-row table,
                // starting at B, is bound.
                Ui.FromWorker(() => EM_DevExpress.GridCtrlSetDataBinding(form, view.GridControl, next, layout, true));
                Assert.Equal(0, view.ActiveFilter.Count);
                Assert.Equal(3, view.DataRowCount);
                Assert.Equal("B", view.GetDataRow(0)["NAME"]);
                Assert.Equal(new[] { -1, 0, 1 }, new[] { view.Columns["ID"].VisibleIndex, view.Columns["REG_DATE"].VisibleIndex, view.Columns["NAME"].VisibleIndex });
                Assert.Equal(140, view.Columns["REG_DATE"].Width);

                view.ActiveFilter.Add(view.Columns["NAME"], new ColumnFilterInfo("B"));
                // Without that flag the existing filter stays, and a missing layout file still
                // lets the four rows bind.
                EM_DevExpress.GridCtrlSetDataBinding(form, view.GridControl, People(), layout + ".missing");
                Assert.Equal(1, view.ActiveFilter.Count);
                Assert.Equal(4, view.DataRowCount);
            }
        }
    }
}
