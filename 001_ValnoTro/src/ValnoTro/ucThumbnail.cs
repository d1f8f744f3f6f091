/*
 * A thumbnail tile pairing a zoomed, read-only picture with a checkbox docked above it. SCAN_IMAGE
 * reads and replaces the picture, and ACQUIRE_IMAGE reports the checkbox. Toggling the checkbox
 * notifies the owning frmMain, if one was given. Close disposes the held image.
 */
using System;
using System.Windows.Forms;

namespace ValnoTro
{
    public partial class ucThumbnail : DevExpress.XtraEditors.XtraUserControl
    {
        #region 멤버
        /// <summary>
        /// Main 폼
        /// </summary>
        private frmMain m_frmMain = null;


        /// <summary>
        /// 로그 파일 저장 소스
        /// </summary>
        private string m_strLogCSName = "ucThumbnail";
        #endregion // 멤버

        #region 생성자
        public ucThumbnail(Control ctrlParent)
        {
            InitializeComponent();

            // A null parent leaves m_frmMain null, so checkbox changes notify no one.
            if (ctrlParent != null)
            {
                // The cast throws InvalidCastException if the parent is any other control type.
                m_frmMain = (frmMain)ctrlParent;
            }
        }
        #endregion // 생성자

        #region 속성
        /// <summary>
        /// 이미지
        /// </summary>
        public System.Drawing.Image SCAN_IMAGE
        {
            get { return Pic_Image.Image; }

            set { Pic_Image.Image = value; }
        }

        /// <summary>
        /// 카메라 이미지 : 수집할 건지
        /// </summary>
        public bool ACQUIRE_IMAGE
        {
            // The designer sets the checkbox's EditValue to true, so this starts true.
            get { return Chk_Acquire.Checked; }
        }

        #endregion // 속성

        #region 이벤트
        private void ucThumbnail_Load(object sender, EventArgs e)
        {
        }
        #endregion // 이벤트

        #region Method

        /// <summary>
        /// 종료 처리
        /// </summary>
        public void Close()
        {
            try
            {
                if (Pic_Image.Image != null)
                {
                    // Setting the image to null after disposal stops a second Close from disposing
                    // it again.
                    Pic_Image.Image.Dispose();
                    Pic_Image.Image = null;
                }
            }
            catch (Exception err)
            {
                // Failures are logged and swallowed, so Close never throws.
                gMain.WriteLog(m_strLogCSName, "Close", err);
            }
        }
        #endregion // Method

        private void Chk_Acquire_CheckedChanged(object sender, EventArgs e)
        {
            if (m_frmMain != null)
            {
                m_frmMain.ChangeScanImageChecked();
            }
        }
    }
}
