/*
 * A picker window that lists scanned images in a read-only grid and reports which one the user
 * double-clicks. The constructor builds an empty six-column string DataTable, binds it to the
 * grid, then sets captions, widths and a fixed descending sort on image date; nothing in this
 * class adds rows, and the table is exposed through DT_IMAGE_LIST. A double-click on an accepted
 * row stores that row's NUMBER in IMAGE_INDEX, sets DialogResult to OK and closes, while the Close
 * button leaves IMAGE_INDEX at -1. The INDEX column holds no data of its own and is painted from
 * the row position when the grid draws it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Leadtools;
using Leadtools.Codecs;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Data;
using DevExpress.Utils;


namespace ValnoTro
{
    public partial class frmScannerImageList : XtraForm
    {
        /// <summary>
        /// Set only when a parent is passed to the constructor; the cast throws
        /// InvalidCastException if that parent is any other control type.
        /// </summary>
        public frmMain m_frmMain;

        /// <summary>
        /// Stays -1, meaning nothing chosen, unless a double-click gets past the row check.
        /// </summary>
        private int m_nImageIndex = -1;
        public int IMAGE_INDEX { get { return m_nImageIndex; } }

        /// <summary>
        /// Every column is typed as string, so the IMAGE_DATE sort compares text and matches time
        /// order only if the date text is written in that order.
        /// </summary>
        private DataTable m_dtImageList;
        public DataTable DT_IMAGE_LIST { get { return m_dtImageList; } }



        #region ===================== | DEFAULT | =====================

        public frmScannerImageList(Control pParent = null)
        {
            if (pParent != null)
            { m_frmMain = (frmMain)pParent; }

            #region WinForm Default
            // Must run before InitDataTable, which binds Grc_ImageList and reads
            // Grv_ImageList.Columns; both are still null until this call.
            InitializeComponent();
            #endregion

            #region Init DataTable
            InitDataTable();
            #endregion
        }

        private void frmScannerImageList_Load(object sender, EventArgs e)
        {
        }

        private void frmScannerImageList_FormClosed(object sender, FormClosedEventArgs e)
        {
  
        }

        #endregion




        #region ===================== | EVENTS | =====================

        private void Btn_Close_Click(object sender, EventArgs e)
        {
            #region Logic
            Close();
            #endregion
        }

        private void Grv_ImageList_DoubleClick(object sender, EventArgs e)
        {
            GridView gv = (GridView)sender;
            // Returns before anything changes when the helper rejects the focused row, so
            // IMAGE_INDEX and DialogResult stay as they were.
            if (!MinoLix.EM_DevExpress.GridViewRowClickValidation(gv, -1)) { return; }

            #region Logic
            // NUMBER is stored as text and converted here; an empty or non-numeric cell makes
            // Convert.ToInt32 throw.
            m_nImageIndex = Convert.ToInt32(gv.GetFocusedRowCellValue("NUMBER"));

            // Set before Close so that a caller waiting in ShowDialog receives OK.
            DialogResult = DialogResult.OK;
            Close();
            #endregion
        }

        private void Grv_ImageList_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Cancels every grid context menu, whatever part of the grid was clicked.
            e.Allow = false;
        }
        private void Gridview_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            #region ROW Index
            // Shows the visible position plus one: row handle 0 shows "1" and handle 4 shows "5",
            // so the numbers follow the date sort rather than the order of rows in the table.
            if (e.Column.FieldName == "INDEX")
            { e.DisplayText = Convert.ToString(e.RowHandle + 1); }
            #endregion
        }

        #endregion ===================== | EVENTS | =====================



        #region ===================== | FUNCTIONS | =====================

        private void InitDataTable()
        {
            #region 기존 데이터 삭제
            // Skipped on the first call from the constructor, because the field is still null
            // then.
            if (m_dtImageList != null)
            {
                m_dtImageList.Clear();
                m_dtImageList.Dispose();
                m_dtImageList = null;
            }
            #endregion

            #region Datatable Columns Set
            m_dtImageList = new DataTable();
            m_dtImageList.Columns.Add(new DataColumn("INDEX", typeof(string)));
            m_dtImageList.Columns.Add(new DataColumn("NUMBER", typeof(string)));
            m_dtImageList.Columns.Add(new DataColumn("PATIENT_NAME", typeof(string)));
            m_dtImageList.Columns.Add(new DataColumn("IMAGE_DATE", typeof(string)));
            m_dtImageList.Columns.Add(new DataColumn("IMAGE_MODE", typeof(string)));
            m_dtImageList.Columns.Add(new DataColumn("IP_SIZE", typeof(string)));

            // Binding comes before the column setup below, because the lookups by field name use
            // the columns the grid creates from this table.
            SetGridCtrlDataBinding(Grc_ImageList, m_dtImageList);
            #endregion

            #region GridView Column Set

            /// <summary>
            /// GridView Id Col
            /// </summary>
            MinoLix.EM_DevExpress.GridViewSetColumn(Grv_ImageList.Columns["INDEX"]
                                                , " "
                                                , true
                                                , 80
                                                , HorzAlignment.Center
                                                , AutoFilterCondition.Equals);

            /// <summary>
            /// GridView Column
            /// </summary>
            MinoLix.EM_DevExpress.GridViewSetColumn(Grv_ImageList.Columns["NUMBER"]
                                                , "Number"
                                                , false
                                                , 80
                                                , HorzAlignment.Center
                                                , AutoFilterCondition.Equals);

            MinoLix.EM_DevExpress.GridViewSetColumn(Grv_ImageList.Columns["PATIENT_NAME"]
                                                , "Name"
                                                , true
                                                , 280
                                                , HorzAlignment.Center
                                                , AutoFilterCondition.Equals);

            MinoLix.EM_DevExpress.GridViewSetColumn(Grv_ImageList.Columns["IMAGE_DATE"]
                                                , "Image Date"
                                                , true
                                                , 160
                                                , HorzAlignment.Center
                                                , AutoFilterCondition.Equals);

            MinoLix.EM_DevExpress.GridViewSetColumn(Grv_ImageList.Columns["IMAGE_MODE"]
                                                , "Image Mode"
                                                , true
                                                , 80
                                                , HorzAlignment.Center
                                                , AutoFilterCondition.Equals);

            MinoLix.EM_DevExpress.GridViewSetColumn(Grv_ImageList.Columns["IP_SIZE"]
                                                , "IP Size"
                                                , false
                                                , 80
                                                , HorzAlignment.Center
                                                , AutoFilterCondition.Equals);

            // Replaces any existing sort with IMAGE_DATE descending; AllowSort is off, so the user
            // cannot change this order.
            Grv_ImageList.SortInfo.ClearAndAddRange(
                new GridColumnSortInfo[] { new GridColumnSortInfo(Grv_ImageList.Columns["IMAGE_DATE"]
                                                       , ColumnSortOrder.Descending) });
            #endregion
        }
        #region GridControl DataBinding

        private delegate void DelegateSetGridCtrlDataBinding(GridControl grc, DataTable dtPara);
        /// <summary>
        /// When called from another thread, Invoke runs this same method on the form's UI thread
        /// and blocks the caller until it returns; on that thread InvokeRequired is false, so the
        /// call ends in the else branch.
        /// </summary>
        public void SetGridCtrlDataBinding(GridControl grc, DataTable dtPara)
        {
            if (grc.InvokeRequired)
            {
                DelegateSetGridCtrlDataBinding threadDelegate = new DelegateSetGridCtrlDataBinding(SetGridCtrlDataBinding);
                this.Invoke(threadDelegate, new object[] { grc, dtPara });
            }
            else
            {
                grc.DataSource = dtPara;
            }
        }
        #endregion

        #region GridControl DataRefresh

        private delegate void DelegateSetGridCtrlDataRefresh(GridControl grc);
        /// <summary>
        /// Uses the same thread hand-off as the binding method; RefreshData makes the view read the
        /// bound table again, so later changes to DT_IMAGE_LIST show up.
        /// </summary>
        public void SetGridCtrlDataRefresh(GridControl grc)
        {
            if (grc.InvokeRequired)
            {
                DelegateSetGridCtrlDataRefresh threadDelegate = new DelegateSetGridCtrlDataRefresh(SetGridCtrlDataRefresh);
                this.Invoke(threadDelegate, new object[] { grc });
            }
            else
            {
                grc.MainView.RefreshData();
            }
        }

        #endregion
        #endregion ===================== | FUNCTIONS | =====================
    }
}
