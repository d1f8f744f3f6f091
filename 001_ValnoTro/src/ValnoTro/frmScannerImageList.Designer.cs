namespace ValnoTro
{
    partial class frmScannerImageList
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmScannerImageList));
            this.Pan_MainDock_Top = new DevExpress.XtraEditors.PanelControl();
            this.Btn_Close = new DevExpress.XtraEditors.SimpleButton();
            this.Grc_ImageList = new DevExpress.XtraGrid.GridControl();
            this.Grv_ImageList = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.Pan_MainDock_Top)).BeginInit();
            this.Pan_MainDock_Top.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Grc_ImageList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grv_ImageList)).BeginInit();
            this.SuspendLayout();
            // 
            // Pan_MainDock_Top
            // 
            this.Pan_MainDock_Top.Controls.Add(this.Grc_ImageList);
            this.Pan_MainDock_Top.Dock = System.Windows.Forms.DockStyle.Top;
            this.Pan_MainDock_Top.Location = new System.Drawing.Point(0, 0);
            this.Pan_MainDock_Top.Name = "Pan_MainDock_Top";
            this.Pan_MainDock_Top.Size = new System.Drawing.Size(684, 568);
            this.Pan_MainDock_Top.TabIndex = 14;
            // 
            // Btn_Close
            // 
            this.Btn_Close.AllowFocus = false;
            this.Btn_Close.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopLeft;
            this.Btn_Close.Location = new System.Drawing.Point(303, 574);
            this.Btn_Close.Name = "Btn_Close";
            this.Btn_Close.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.Btn_Close.Size = new System.Drawing.Size(75, 75);
            this.Btn_Close.TabIndex = 1;
            this.Btn_Close.Text = "Close";
            this.Btn_Close.Click += new System.EventHandler(this.Btn_Close_Click);
            // 
            // Grc_ImageList
            // 
            this.Grc_ImageList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grc_ImageList.Location = new System.Drawing.Point(2, 2);
            this.Grc_ImageList.MainView = this.Grv_ImageList;
            this.Grc_ImageList.Name = "Grc_ImageList";
            this.Grc_ImageList.Size = new System.Drawing.Size(680, 564);
            this.Grc_ImageList.TabIndex = 0;
            this.Grc_ImageList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.Grv_ImageList});
            // 
            // Grv_ImageList
            // 
            this.Grv_ImageList.GridControl = this.Grc_ImageList;
            this.Grv_ImageList.Name = "Grv_ImageList";
            this.Grv_ImageList.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.Grv_ImageList.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.Grv_ImageList.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.False;
            this.Grv_ImageList.OptionsBehavior.Editable = false;
            this.Grv_ImageList.OptionsCustomization.AllowFilter = false;
            this.Grv_ImageList.OptionsCustomization.AllowGroup = false;
            this.Grv_ImageList.OptionsCustomization.AllowQuickHideColumns = false;
            this.Grv_ImageList.OptionsCustomization.AllowSort = false;
            this.Grv_ImageList.OptionsFilter.AllowColumnMRUFilterList = false;
            this.Grv_ImageList.OptionsFilter.AllowFilterEditor = false;
            this.Grv_ImageList.OptionsFilter.AllowFilterIncrementalSearch = false;
            this.Grv_ImageList.OptionsFilter.AllowMRUFilterList = false;
            this.Grv_ImageList.OptionsFilter.AllowMultiSelectInCheckedFilterPopup = false;
            this.Grv_ImageList.OptionsFilter.FilterEditorUseMenuForOperandsAndOperators = false;
            this.Grv_ImageList.OptionsFilter.ShowAllTableValuesInCheckedFilterPopup = false;
            this.Grv_ImageList.OptionsMenu.EnableFooterMenu = false;
            this.Grv_ImageList.OptionsMenu.EnableGroupPanelMenu = false;
            this.Grv_ImageList.OptionsMenu.ShowAutoFilterRowItem = false;
            this.Grv_ImageList.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            this.Grv_ImageList.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.Grv_ImageList.OptionsMenu.ShowSplitItem = false;
            this.Grv_ImageList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.Grv_ImageList.OptionsView.AllowHtmlDrawGroups = false;
            this.Grv_ImageList.OptionsView.ColumnAutoWidth = false;
            this.Grv_ImageList.OptionsView.ShowDetailButtons = false;
            this.Grv_ImageList.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.Grv_ImageList.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.Grv_ImageList.OptionsView.ShowGroupPanel = false;
            this.Grv_ImageList.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            this.Grv_ImageList.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.Grv_ImageList_PopupMenuShowing);
            this.Grv_ImageList.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.Gridview_CustomColumnDisplayText);
            this.Grv_ImageList.DoubleClick += new System.EventHandler(this.Grv_ImageList_DoubleClick);
            // 
            // frmScannerImageList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(684, 661);
            this.Controls.Add(this.Pan_MainDock_Top);
            this.Controls.Add(this.Btn_Close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmScannerImageList";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Image List";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmScannerImageList_FormClosed);
            this.Load += new System.EventHandler(this.frmScannerImageList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Pan_MainDock_Top)).EndInit();
            this.Pan_MainDock_Top.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Grc_ImageList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grv_ImageList)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.SimpleButton Btn_Close;
        private DevExpress.XtraGrid.GridControl Grc_ImageList;
        private DevExpress.XtraGrid.Views.Grid.GridView Grv_ImageList;
        private DevExpress.XtraEditors.PanelControl Pan_MainDock_Top;
    }
}
