/*
 * Sets common properties of WinForms controls from any thread. When the caller is not on the
 * control's thread, each setter calls itself again through Control.Invoke and then sets the
 * property there. Invoke is synchronous, so the caller waits until the change is applied. Every
 * setter returns true.
 */
using System.Windows.Forms;

namespace MinoLix
{
    public class EM_Control
    {
        #region Control Set 함수 추가 : 2012/12/23
        /// <summary>
        /// Delegate types such as this one match their setter's signature so the setter can be
        /// passed to Invoke.
        /// </summary>
        public delegate bool DelegateSetText(Control ctrl, string strParaText);

        public static bool SetText(Control ctrl, string strParaText)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                // The re-entered call runs on the owning thread, where InvokeRequired is false, so
                // it takes the else branch.
                ctrl.Invoke(new DelegateSetText(SetText), new object[] { ctrl, strParaText });
            }
            else
            {
                ctrl.Text = strParaText;
                // Update repaints the control right away, so the new text shows even if the UI
                // thread is busy, for example inside WaitForComplete.
                ctrl.Update();
            }
            // True is returned on both paths, so the result carries no information.
            return true;
        }

        public delegate bool DelegateSetTag(Control ctrl, object strParaObject);
        public static bool SetTag(Control ctrl, object strParaObject)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                ctrl.Invoke(new DelegateSetTag(SetTag), new object[] { ctrl, strParaObject });
            }
            else
            {
                // The object is stored as it is. Invoke marshals only the call, not the value.
                ctrl.Tag = strParaObject;
            }
            return true;
        }

        public delegate bool DelegateSetEnable(Control ctrl, bool bParaEnabled);
        public static bool SetEnable(Control ctrl, bool bParaEnabled)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                ctrl.Invoke(new DelegateSetEnable(SetEnable), new object[] { ctrl, bParaEnabled });

            }
            else
            {
                ctrl.Enabled = bParaEnabled;
            }
            return true;
        }

        // 컨트롤의 Visible를 Setting하고자 할 때 해당 함수를 호출하면 Thread Safe 하게 값을 설정한다.
        public delegate bool DelegateSetVisible(Control ctrl, bool bParaVisible);
        public static bool SetVisible(Control ctrl, bool bParaVisible)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                ctrl.Invoke(new DelegateSetVisible(SetVisible), new object[] { ctrl, bParaVisible });
            }
            else
            {
                // Runs on the control's thread, where changing Visible can trigger layout and
                // events.
                ctrl.Visible = bParaVisible;
            }
            return true;
        }

        public delegate bool DelegateSetBackColor(Control ctrl, System.Drawing.Color col);
        public static bool SetBackColor(Control ctrl, System.Drawing.Color col)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                ctrl.Invoke(new DelegateSetBackColor(SetBackColor), new object[] { ctrl, col });
            }
            else
            {
                ctrl.BackColor = col;
            }
            return true;
        }

        public delegate bool DelegateSetWidth(Control ctrl, int nWidth);
        public static bool SetWidth(Control ctrl, int nWidth)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                ctrl.Invoke(new DelegateSetWidth(SetWidth), new object[] { ctrl, nWidth });

            }
            else
            {
                // Width and height go through the control's bounds, so a parent's layout logic can
                // still adjust them later.
                ctrl.Width = nWidth;
            }
            return true;
        }

        public delegate bool DelegateSetHeight(Control ctrl, int nHeight);
        public static bool SetHeight(Control ctrl, int nHeight)
        {
            if (ctrl.InvokeRequired)//invoke(cross thread관련) 선언 가능한지 체크
            {
                ctrl.Invoke(new DelegateSetHeight(SetHeight), new object[] { ctrl, nHeight });
            }
            else
            {
                ctrl.Height = nHeight;
            }
            return true;
        }

        #endregion
    }
}
