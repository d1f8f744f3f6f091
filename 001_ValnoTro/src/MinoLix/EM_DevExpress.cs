/*
 * Static helpers for DevExpress WinForms controls. The grid helpers read which cell lies under the
 * mouse cursor, move the focused row's data up or down by swapping field values, apply common
 * column settings, turn the grid's active column filters into a SQL condition fragment, and bind a
 * DataTable to a grid with an optional saved layout. The control helpers set tooltips, images,
 * colors, check states and edit values. Each of these setters checks InvokeRequired and, when
 * called off the UI thread, calls itself again through a delegate with the same signature, so the
 * property change runs on the UI thread. No state is kept between calls, so the helpers can be
 * called in any order.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Leadtools.Codecs;

namespace MinoLix
{
    /// <summary>
    /// Only stateless helpers live here. Every member but SetBindingLookupEdit is static, so no
    /// instance data is shared between calls.
    /// </summary>
    class EM_DevExpress
    {
        #region Gridview
        // Grid View Column Click Event Check
        public static bool GridViewRowClickValidation(GridView gvPara, int nParaColumnIndex = -1)
        {
            bool bRtnValue = false;

            // Hit-tests the current cursor position, converted to grid client coordinates, instead
            // of event arguments. Call it from a click handler while the pointer is still over the
            // clicked cell. Only a hit inside a data cell counts; headers, row indicators and
            // empty space return false.
            GridHitInfo gridHitInfo = gvPara.CalcHitInfo(gvPara.GridControl.PointToClient(System.Windows.Forms.Control.MousePosition));

            if (gridHitInfo.InRowCell)
            {
                // A non-negative index is matched against the Columns collection by position,
                // which can differ from the on-screen VisibleIndex the other overloads return. The
                // default -1 accepts a click in any column.
                if (nParaColumnIndex > -1)
                {
                    if (gridHitInfo.Column == gvPara.Columns[nParaColumnIndex])
                        bRtnValue = true;
                    else
                        bRtnValue = false;
                }
                else
                    bRtnValue = true;
            }

            return bRtnValue;
        }

        // Grid View Column Click Event Check
        public static bool GridViewRowClickValidation(GridView gvPara, out int nParaColumnIndex )
        {
            bool bRtnValue = false;

            GridHitInfo gridHitInfo = gvPara.CalcHitInfo(gvPara.GridControl.PointToClient(System.Windows.Forms.Control.MousePosition));
            // The out value stays -1 whenever the click is not in a cell, so callers can test
            // either it or the return value.
            nParaColumnIndex = -1;

            if (gridHitInfo.InRowCell)
            {
                // VisibleIndex is the on-screen position, which differs from the Columns
                // collection index once columns are hidden or reordered.
                nParaColumnIndex = gridHitInfo.Column.VisibleIndex;
                bRtnValue = true;
            }

            return bRtnValue;
        }

        // Grid View Column Click Event Check
        public static bool GridViewRowClickValidation(GridView gvPara, out int nParaRowIndex, out int nParaColumnIndex)
        {
            bool bRtnValue = false;

            GridHitInfo gridHitInfo = gvPara.CalcHitInfo(gvPara.GridControl.PointToClient(System.Windows.Forms.Control.MousePosition));
            nParaColumnIndex = -1;
            // Both out values are preset to -1, so they are defined even when the hit is outside a
            // cell.
            nParaRowIndex = -1; 
            
            if (gridHitInfo.InRowCell)
            {
                // RowHandle is the grid's own handle, not a DataTable index; with sorting it need
                // not match the row's position in the source table.
                nParaRowIndex = gridHitInfo.RowHandle;
                nParaColumnIndex = gridHitInfo.Column.VisibleIndex;
                bRtnValue = true;
            }

            return bRtnValue;
        }

        //Grid View Row Move
        // nMoveRowNum : 이동 대상이 되는 rowHandle
        // 이동할 대상 RowHandle, 이동할 대상 Rowhanlder의 값을 가진 거
        public static void GridViewRowUpDown(GridView vwPara, int nMoveRowNum)
        {
            // Focus 이동
            vwPara.GridControl.Focus();
        

            // Moves the focused row's data to handle nMoveRowNum by a chain of adjacent swaps;
            // each pass swaps all field values of two neighbouring rows. Example moving up with
            // focus 5 and target 2: the new handle is 4 and the count is 3, so rows 5↔4, 4↔3 and
            // 3↔2 are swapped. The data of row 5 ends at 2, and rows 2 to 4 each shift down one.
            // Moving down from 2 to 5 swaps 2↔3, 3↔4 and 4↔5.
            Int32 nNewRowHandle = -1;//새로 포로스 될 RowHandle
            Int32 nDataRowCnt = -1;
            Int32 nOrgFocusedRow = vwPara.FocusedRowHandle;

            // Target equals the focused row, so there is nothing to move.
            if (nOrgFocusedRow == nMoveRowNum)
                return;

            //반복 횟수 : 선택된 Row 번호 - 적용될 row번호

            DataRow drOrg, drTgt;
            bool bUpDownCheck;//"Up"과 "Down"을 구분 짓는 Flag true : UP, false : Down

            //UP
            if ( nMoveRowNum < nOrgFocusedRow )
            {
               
                // The top row cannot move further up.
                if (nOrgFocusedRow <= 0)
                    return;
                
                //새로 포커스 될 Row Handle
                nNewRowHandle = nOrgFocusedRow - 1;

                
                //row의 개수 : 옮겨져야할 Row 핸들 대상 - 변경이 이루어지고 있는 Row 핸들
                nDataRowCnt = nOrgFocusedRow - nMoveRowNum;

                bUpDownCheck = true;
            }//DOWN
            else
            {
                // The last data row cannot move further down.
                if (nOrgFocusedRow >= vwPara.DataRowCount - 1)
                    return;

                nNewRowHandle = nOrgFocusedRow + 1;

                nDataRowCnt = nMoveRowNum - nOrgFocusedRow;

                bUpDownCheck = false;
            }

            
            for (Int32 i = 0; i < nDataRowCnt; i++)
            {
                //바꿔야 할 데이터...
                drOrg = null;
                drTgt = null;
                // Up slides the pair window toward lower handles and down toward higher ones, so
                // the moving data travels one row per pass.
                if (bUpDownCheck)
                {
                    drOrg = vwPara.GetDataRow(nOrgFocusedRow - i);
                    drTgt = vwPara.GetDataRow(nNewRowHandle - i);
                }
                else
                {
                    drOrg = vwPara.GetDataRow(nOrgFocusedRow + i);
                    drTgt = vwPara.GetDataRow(nNewRowHandle + i);
                }

                // Fields are swapped by position from 0 to the view's column count minus one. The
                // DataTable must therefore have at least that many columns, and any DataTable
                // fields past that count stay where they are.
                for (Int32 v = 0; v < vwPara.Columns.Count; v++)
                {
                    // Both values are read before either is written, so neither is lost in the
                    // swap.
                    object odata = drOrg[v];
                    object pdata = drTgt[v];

                    drOrg[v] = pdata;
                    drTgt[v] = odata;
                }
            }
 
                

            // Focus follows the moved data to its new handle. This is needed because the swaps
            // changed only values, not which DataRow sits at each handle.
            vwPara.FocusedRowHandle = nMoveRowNum;
    
        }
        //Grid View 공통 속성 적용
        public static void GridViewSetColumn(GridColumn parapCol, string strParaName, bool bParaVisible, int nParaWidth
                                                    , DevExpress.Utils.HorzAlignment praraHAlignment = DevExpress.Utils.HorzAlignment.Center,AutoFilterCondition autoFilterCondition = AutoFilterCondition.Equals)
        {
            // Name and Caption both get strParaName, so the column is looked up by and shown with
            // the same text.
            parapCol.Visible = bParaVisible;
            parapCol.Width = nParaWidth;

            parapCol.Name = strParaName;
            parapCol.Caption = strParaName;

            // UseTextOptions must be on for the header's HAlignment to take effect; this alignment
            // touches the header only, not the cells.
            parapCol.AppearanceHeader.Options.UseTextOptions = true;
            parapCol.AppearanceHeader.TextOptions.HAlignment = praraHAlignment;
            // Sets how the auto-filter row matches typed text; Equals is used unless the caller
            // passes another condition.
            parapCol.OptionsFilter.AutoFilterCondition = autoFilterCondition;
        }

        // 필터 된 쿼리 문 리턴
        // strArrDateTypeColumn : 필터 대상중 date 타입의 컬럼 이름들
        // strParaErrMsg              : 필터 변경 시 이상 이나 바로 처리 출력이 필요한 경우 
        public static string GetFilterQueryString(GridView vwPara, string[] strArrDateTypeColumn,out string strParaErrMsg)
        {
            // Builds one condition per active column filter, each appended as " AND field ...".
            // The result is therefore empty or starts with " AND ", ready to follow an existing
            // WHERE clause. A date parse error sets strParaErrMsg and returns an empty string,
            // which drops conditions built for earlier filters.
            strParaErrMsg = "";

            if(vwPara.ActiveFilter.Count < 0)
                return "";

            string strRtnQueryString = "";

            foreach (ViewColumnFilterInfo item in vwPara.ActiveFilter)
            {
                // Filters whose value is empty or null (a checked list or custom criteria) are
                // skipped and add no condition.
                if (!string.IsNullOrEmpty(item.Filter.Value?.ToString()))
                {
                    //date 타입인지 vs 아닌지 나누기
                    bool bDateType = false;
                    // A column is treated as a date only when its FieldName exactly matches one of
                    // strArrDateTypeColumn. The comparison is case-sensitive, and a null array
                    // throws here.
                    for (int i = 0; i < strArrDateTypeColumn.Length; i++)
                    {
                        if (item.Column.FieldName == strArrDateTypeColumn[i])
                        {
                            bDateType = true;
                            break;
                        }
                    }
                    if (bDateType)
                    {
                        //yyyy-mm-dd 부분
                        string[] strFormat = new string[] { "yyyyMMdd", "yyyy-MM-dd", "yyyy.MM.dd" };

                        //범위 검색
                        //ex) 20061231 ~ 20070102
                        int nRamge = item.Filter.Value.ToString().IndexOf("~");
                        // A '~' splits a range. Example '19990101~1999.01.31' gives " AND COL
                        // BETWEEN '1999-01-01 00:00:00' AND '1999-01-31 23:59:59' ", so both end
                        // days are included whole. The parts are parsed with DateTimeStyles.None,
                        // which accepts no whitespace around them.
                        if (nRamge > -1)
                        {
                            string str2 = "";

                            string str1 = item.Filter.Value.ToString().Substring(0, nRamge);
                            str2 = item.Filter.Value.ToString().Substring(nRamge + 1);

                            DateTime dtparse;
                            // Any of the three formats is accepted, and the date is rewritten as
                            // yyyy-MM-dd, so '1999.01.01' and '19990101' give the same condition.
                            if (!DateTime.TryParseExact(str1, strFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtparse))
                            {
                                strParaErrMsg = "The date format is invalid or the value entered is not accurate. (Ex : '19990101', '1999-01-01', '1999.01.01')";
                                return "";
                            }
                            DateTime dtparse2;
                            // The second part fails with a shorter message than the first, without
                            // the format examples.
                            if (!DateTime.TryParseExact(str2, strFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtparse2))
                            {
                                strParaErrMsg = "The date format is invalid or the value entered is not accurate.";
                                return "";
                            }


                            strRtnQueryString = string.Format("{0} AND {1} BETWEEN '{2} 00:00:00' AND '{3} 23:59:59' "
                                                                            , strRtnQueryString
                                                                            , item.Column.FieldName
                                                                            , dtparse.ToString("yyyy-MM-dd"), dtparse2.ToString("yyyy-MM-dd"));

                        }
                        else
                        {
                            DateTime dtparse;
                            // A single date, e.g. '1999.01.01', becomes " AND COL = '1999-01-01'
                            // ", an equality on the date text with no time part.
                            if (!DateTime.TryParseExact(item.Filter.Value.ToString(), strFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtparse))
                            {
                                strParaErrMsg = "The date format is invalid or the value entered is not accurate.";
                                return "";
                            }
                            strRtnQueryString = string.Format("{0} AND {1} = '{2}' ", strRtnQueryString, item.Column.FieldName, dtparse.ToString("yyyy-MM-dd"));
                        }
                    }
                    else
                    {
                        // A '*' or '%' anywhere makes a LIKE condition, with '*' turned into the
                        // SQL wildcard '%'. For example, 'ab*' gives " AND NAME LIKE 'ab%' ".
                        // Single quotes in the value are doubled in both branches.
                        if (item.Filter.Value.ToString().IndexOf("*") > -1 || item.Filter.Value.ToString().IndexOf("%") > -1)
                        {
                            strRtnQueryString = string.Format("{0} AND {1} LIKE '{2}' ", strRtnQueryString, item.Column.FieldName, item.Filter.Value.ToString().Replace("*", "%").Replace("'", "''"));
                        }
                        else
                        { 
                            // Without wildcards the value is compared by equality as quoted text.
                            strRtnQueryString = string.Format("{0} AND {1} = '{2}' ", strRtnQueryString, item.Column.FieldName, item.Filter.Value.ToString().Replace("*", "%").Replace("'", "''"));
                        }
                    }
                }
            }

            // Empty when no active filter held a value.
            return strRtnQueryString;
        }


        /// <summary>
        /// Has the same signature as GridCtrlSetDataBinding, so the method can pass itself to
        /// Form.Invoke. All five arguments are passed explicitly on that path, so these defaults
        /// are not used there.
        /// </summary>
        private delegate void DelegateSetGridCtrlDataBinding(Form frm, GridControl grc, DataTable dtPara, string strParaSetting = "", bool bFilterSearch = false);
        public static void GridCtrlSetDataBinding(Form frm, GridControl grc, DataTable dtPara, string strParaSetting = "", bool bFilterSearch = false)
        {
            // Checks the grid's thread but invokes through the form, so frm must belong to the
            // same UI thread as the grid. Once the marshalled call returns, this call does nothing
            // more.
            if (grc.InvokeRequired)
            {
                DelegateSetGridCtrlDataBinding CtrlDataBinding = new DelegateSetGridCtrlDataBinding(GridCtrlSetDataBinding);
                frm.Invoke(CtrlDataBinding, new object[] { frm, grc, dtPara, strParaSetting, bFilterSearch });
                return;
            }
            GridView vw = (GridView)grc.MainView;
            if (bFilterSearch)
            {
                // BeginUpdate and EndUpdate wrap the filter clear and the new source, so the view
                // applies the filter change once, after the new data is in place.
                vw.ActiveFilter.BeginUpdate();
                vw.ClearColumnsFilter();
                grc.DataSource = dtPara;
                vw.ActiveFilter.EndUpdate();
            }
            else
                grc.DataSource = dtPara;
            
            
            // A saved layout is restored only when a path is given and the file exists. It runs
            // after binding, so it is applied to the view that already shows the new source.
            if (!string.IsNullOrEmpty(strParaSetting) && File.Exists(strParaSetting))
            {
                vw.RestoreLayoutFromXml(strParaSetting);
            }
        }

        #endregion

        #region 컨트롤 invoke 처리

        /// <summary>
        /// Each setter below pairs with a delegate of its own signature. Off the UI thread it calls
        /// itself again through Control.Invoke, which blocks until the UI thread has run it. The
        /// return value is true on every path, so it does not report whether anything changed.
        /// </summary>
        public delegate bool DelegateSetSuperToolTip(Control ctrl, SuperToolTip toolTip);
        public static bool SetSuperToolTip(Control ctrl, SuperToolTip toolTip)
        {
            if (ctrl.InvokeRequired)
            {
                DelegateSetSuperToolTip SuperToolTip = new DelegateSetSuperToolTip(SetSuperToolTip);

                ctrl.Invoke(SuperToolTip, new object[] { ctrl, toolTip });
            }
            else
            {
                // Dispatch is by exact runtime type name, so only SimpleButton, CheckButton and
                // PictureEdit get the tooltip. A subclass with another name, or any other control,
                // is left unchanged without error.
                if (ctrl.GetType().Name.Equals("SimpleButton"))
                {
                    SimpleButton simple = (SimpleButton)ctrl;
                    simple.SuperTip = toolTip;
                }
                else if (ctrl.GetType().Name.Equals("CheckButton"))
                {
                    CheckButton checkbutton = (CheckButton)ctrl;
                    checkbutton.SuperTip = toolTip;
                }
                else if (ctrl.GetType().Name.Equals("PictureEdit"))
                {
                    PictureEdit picedit = (PictureEdit)ctrl;

                    picedit.SuperTip = toolTip;
                }

            }
            return true;
        }

        public delegate bool DelegateSetToolTip(Control ctrl, string strToolTip);
        public static bool SetToolTip(Control ctrl, string strToolTip)
        {
            if (ctrl.InvokeRequired)
            {
                DelegateSetToolTip ToolTip = new DelegateSetToolTip(SetToolTip);

                ctrl.Invoke(ToolTip, new object[] { ctrl, strToolTip });
            }
            else
            {
                // Uses the same name-based dispatch as SetSuperToolTip, for the plain text
                // tooltip.
                if (ctrl.GetType().Name.Equals("SimpleButton"))
                {
                    SimpleButton simple = (SimpleButton)ctrl;
                    simple.ToolTip = strToolTip;
                }
                else if (ctrl.GetType().Name.Equals("CheckButton"))
                {
                    CheckButton checkbutton = (CheckButton)ctrl;
                    checkbutton.ToolTip = strToolTip;
                }
                else if (ctrl.GetType().Name.Equals("PictureEdit"))
                {
                    PictureEdit picedit = (PictureEdit)ctrl;
                    picedit.ToolTip = strToolTip;
                }
            }
            return true;
        }

        public delegate bool DelegateSetImage(Control ctrl, Image img);
        public static bool SetImage(Control ctrl, Image img)
        {
            if (ctrl.InvokeRequired)
            {
                DelegateSetImage image = new DelegateSetImage(SetImage);

                ctrl.Invoke(image, new object[] { ctrl, img });
            }
            else
            {
                // Uses the same name-based dispatch; other control types are ignored and true is
                // still returned.
                if (ctrl.GetType().Name.Equals("SimpleButton"))
                {
                    SimpleButton simple = (SimpleButton)ctrl;
                    simple.Image = img;
                }
                else if (ctrl.GetType().Name.Equals("CheckButton"))
                {
                    // The CheckButton is held in a SimpleButton variable, which compiles because
                    // CheckButton derives from SimpleButton. Image is set through the shared
                    // property.
                    SimpleButton checkbutton = (CheckButton)ctrl;
                    checkbutton.Image = img;
                }
                else if (ctrl.GetType().Name.Equals("PictureEdit"))
                {
                    PictureEdit picedit = (PictureEdit)ctrl;

                    picedit.Image = img;
                }
            }
            return true;
        }

        public delegate bool DelegateSetBackColor(Control ctrlBtn, Color col);
        public static bool SetBackColor(Control ctrl, Color col)
        {
            if (ctrl.InvokeRequired)
            {
                DelegateSetBackColor Backcolor = new DelegateSetBackColor(SetBackColor);

                ctrl.Invoke(Backcolor, new object[] { ctrl, col });
            }
            else
            {
                // Unlike the setters above, any Control is accepted, since BackColor is defined on
                // Control itself.
                ctrl.BackColor = col;
            }

            return true;
        }

        public delegate bool DelegateSetTextEditNullText(TextEdit CtrlTxtEdit, string strParaText);
        public static bool SetTextEditNullText(TextEdit CtrlTxtEdit, string strParaText)
        {
            if (CtrlTxtEdit.InvokeRequired)
            {
                DelegateSetTextEditNullText TextEditNullText = new DelegateSetTextEditNullText(SetTextEditNullText);

                CtrlTxtEdit.Invoke(TextEditNullText, new object[] { CtrlTxtEdit, strParaText });
            }
            else
            {
                // NullText is what the editor shows while its value is null; the edit value itself
                // does not change.
                CtrlTxtEdit.Properties.NullText = strParaText;
            }

            return true;
        }

        public delegate bool DelegateSetZoomTrackBarCtrlEditValue(ZoomTrackBarControl CtrlZoomTrackBar, string strParaText);
        public static bool SetZoomTrackBarCtrlEditValue(ZoomTrackBarControl CtrlZoomTrackBar, string strParaText)
        {
            if (CtrlZoomTrackBar.InvokeRequired)
            {
                DelegateSetZoomTrackBarCtrlEditValue ZoomTrackBarEditValue = new DelegateSetZoomTrackBarCtrlEditValue(SetZoomTrackBarCtrlEditValue);

                CtrlZoomTrackBar.Invoke(ZoomTrackBarEditValue, new object[] { CtrlZoomTrackBar, strParaText });
            }
            else
            {
                // The string goes to EditValue as is, with no parsing here.
                CtrlZoomTrackBar.EditValue = strParaText;
            }

            return true;
        }

        public delegate bool DelegateSetGridLookUpEditEditValue(GridLookUpEdit CtrlGridLookupEdit, string strParaText);
        public static bool SetGridLookUpEditEditValue(GridLookUpEdit CtrlGridLookupEdit, string strParaText)
        {
            if (CtrlGridLookupEdit.InvokeRequired)
            {
                DelegateSetGridLookUpEditEditValue GridLookupEdit = new DelegateSetGridLookUpEditEditValue(SetGridLookUpEditEditValue);

                CtrlGridLookupEdit.Invoke(GridLookupEdit, new object[] { CtrlGridLookupEdit, strParaText });
            }
            else
            {
                // The text is stored as the edit value without conversion or lookup here.
                CtrlGridLookupEdit.EditValue = strParaText;
            }

            return true;
        }

        public delegate bool DelegateSetLookUpEditEditValue(LookUpEdit CtrlLookupEdit, string strParaText);
        public static bool SetLookUpEditEditValue(LookUpEdit CtrlLookupEdit, string strParaText)
        {
            if (CtrlLookupEdit.InvokeRequired)
            {
                DelegateSetLookUpEditEditValue LookupEdit = new DelegateSetLookUpEditEditValue(SetLookUpEditEditValue);

                CtrlLookupEdit.Invoke(LookupEdit, new object[] { CtrlLookupEdit, strParaText });
            }
            else
            {
                // Same as the grid lookup setter: the text is assigned to EditValue directly.
                CtrlLookupEdit.EditValue = strParaText;
            }

            return true;
        }

        public delegate bool DelegateSetChecked(CheckButton CtrlCheckBtn, bool bParaChecked);
        public static bool SetChecked(CheckButton CtrlCheckBtn, bool bParaChecked)
        {
            if (CtrlCheckBtn.InvokeRequired)
            {
                DelegateSetChecked Checked = new DelegateSetChecked(SetChecked);

                CtrlCheckBtn.Invoke(Checked, new object[] { CtrlCheckBtn, bParaChecked });
            }
            else
            {
                // Assigns Checked on the UI thread, where the button's own checked-state handling
                // runs.
                CtrlCheckBtn.Checked = bParaChecked;
            }

            return true;
        }

        public delegate bool DelegateSetCheckEditChecked(CheckEdit CtrlCheckEdit, bool bParaChecked);
        public static bool SetCheckEditChecked(CheckEdit CtrlCheckEdit, bool bParaChecked)
        {
            if (CtrlCheckEdit.InvokeRequired)
            {
                DelegateSetCheckEditChecked CheckEditChecked = new DelegateSetCheckEditChecked(SetCheckEditChecked);

                CtrlCheckEdit.Invoke(CheckEditChecked, new object[] { CtrlCheckEdit, bParaChecked });
            }
            else
            {
                // Same pattern for a CheckEdit; the bool is assigned directly.
                CtrlCheckEdit.Checked = bParaChecked;
            }

            return true;
        }

        // 새로운 binding을 위한 처리
        private delegate void SetLookupEditDataBinding(Form frm, LookUpEdit lookupEdit, DataTable dtPara, string strParaDisplayMember, string strParaValueMember);
        /// <summary>
        /// Unlike the other setters, this is an instance method, so callers need an EM_DevExpress
        /// object. When marshalling, it checks the editor's thread but invokes through frm, and
        /// then returns at once.
        /// </summary>
        public void SetBindingLookupEdit(Form frm, LookUpEdit lookupEdit, DataTable dtPara, string strParaDisplayMember, string strParaValueMember)
        {
            if (lookupEdit.InvokeRequired)
            {
                SetLookupEditDataBinding BindingLookupEdit = new SetLookupEditDataBinding(SetBindingLookupEdit);
                frm.Invoke(BindingLookupEdit, new object[] { frm, lookupEdit, dtPara, strParaDisplayMember, strParaValueMember });
                return;
            }

            lookupEdit.Properties.DataSource = dtPara;
            lookupEdit.Properties.DisplayMember = strParaDisplayMember;
            lookupEdit.Properties.ValueMember = strParaValueMember;
            // Selects the first row only after the data source and both members are set, so the
            // selection resolves against the new table.
            lookupEdit.ItemIndex = 0;
        }

        public delegate bool DelegateSetDateEditEditValue(DateEdit dtEdit, string strParaText);
        public static bool SetDateEditEditValue(DateEdit dtEdit, string strParaText)
        {
            if (dtEdit.InvokeRequired)
            {
                DelegateSetDateEditEditValue SetEditValue = new DelegateSetDateEditEditValue(SetDateEditEditValue);

                dtEdit.Invoke(SetEditValue, new object[] { dtEdit, strParaText });
            }
            else
            {
                DateTime dtparse;
                string[] strFormat = new string[] { "yyyyMMdd", "yyyy-MM-dd", "yyyy.MM.dd" };

                // Accepts the same three formats as the grid date filter. Any other text,
                // including null or empty, falls back to today's date, so this path always assigns
                // a DateTime.
                if (!DateTime.TryParseExact(strParaText, strFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtparse))
                {
                    dtparse = DateTime.Today;
                }
                    
                dtEdit.EditValue = dtparse;
            }
            return true;
        }

        public delegate bool DelegateSetRadioGroupEditValue(RadioGroup dtRgp, string strParaText);
        public static bool SetRadioGroupEditValue(RadioGroup dtRgp, string strParaText)
        {
            if (dtRgp.InvokeRequired)
            {
                DelegateSetRadioGroupEditValue SetEditValue = new DelegateSetRadioGroupEditValue(SetRadioGroupEditValue);

                dtRgp.Invoke(SetEditValue, new object[] { dtRgp, strParaText });
            }
            else
            {
                // The string becomes EditValue directly, so an item is selected only if its value
                // equals that string.
                dtRgp.EditValue = strParaText;
            }
           
            return true;
        }
        #endregion
    }
}
