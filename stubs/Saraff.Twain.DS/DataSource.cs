// Stand-in for Saraff.Twain.DS: the data-source base with its TWAIN state, and the entry that a
// TWAIN application reaches through the DSM: open, capabilities, enable, native transfers, end of
// transfers, reset, disable and close, in TWAIN's order. A triplet out of that order fails with
// a sequence error, and the source's messages (transfer ready, close request) go to the
// application's callback.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Saraff.Twain.DS.Capabilities;

namespace Saraff.Twain.DS
{
    /// <summary>Closed; Open (states 4 and 5: no transfer pending); Ready (6); Transferring (7).</summary>
    public enum DataSourceState { Closed, Open, Ready, Transferring }

    public class XferEnvironment
    {
        /// <summary>The transfers still pending for the application.</summary>
        public ushort PendingXfers { get; set; }
    }

    public class DataSourceFactory
    {
        public T CreateInstance<T>() => Activator.CreateInstance<T>();
    }

    public abstract class DataSource
    {
        private Action<TwMSG> m_Application;
        private bool m_bEnabled;

        public DataSourceState State { get; private set; } = DataSourceState.Closed;
        public XferEnvironment XferEnvironment { get; } = new XferEnvironment();
        public DataSourceFactory Factory { get; } = new DataSourceFactory();

        /// <summary>Loads the data source that an assembly holds, as the DSM does.</summary>
        public static DataSource Load(string assemblyPath)
        {
            Type type = Assembly.LoadFrom(assemblyPath).GetTypes().First(t => typeof(DataSource).IsAssignableFrom(t) && !t.IsAbstract);
            return (DataSource)Activator.CreateInstance(type);
        }

        /// <summary>MSG_OPENDS: the application's callback receives the source's messages.</summary>
        public void OpenDS(Action<TwMSG> application)
        {
            Expect(State == DataSourceState.Closed);
            m_Application = application;
            State = DataSourceState.Open;
        }

        /// <summary>MSG_GET of a capability the source declares with a CapabilityAttribute.</summary>
        public object GetCapability(TwCap capability)
        {
            Expect(State != DataSourceState.Closed);
            foreach (CapabilityAttribute attribute in GetType().GetCustomAttributes<CapabilityAttribute>())
            {
                DataSourceCapability cap = (DataSourceCapability)Activator.CreateInstance(attribute.Type);
                if (cap.Capability == capability)
                {
                    cap.DataSource = this;
                    return cap.Value;
                }
            }
            throw new DataSourceException(TwRC.Failure, TwCC.CapUnsupported, string.Format("{0} is not supported.", capability));
        }

        /// <summary>MSG_ENABLEDS, with or without the source's user interface.</summary>
        public void EnableDS(bool showUI, bool modalUI, IntPtr hwnd)
        {
            Expect(State == DataSourceState.Open && !m_bEnabled);
            OnEnableDS(showUI, modalUI, hwnd);
        }

        /// <summary>MSG_ENDXFER: one transfer less is pending; at none the source is back to Open.</summary>
        public ushort EndXfer()
        {
            Expect(State == DataSourceState.Transferring);
            XferEnvironment.PendingXfers--;
            if (XferEnvironment.PendingXfers == 0)
            {
                State = DataSourceState.Open;
                OnEndXfer();
            }
            else
            {
                State = DataSourceState.Ready;
            }
            return XferEnvironment.PendingXfers;
        }

        /// <summary>MSG_RESET of the pending transfers: none is pending and the source is back to Open.</summary>
        public void ResetXfers()
        {
            Expect(State == DataSourceState.Ready);
            XferEnvironment.PendingXfers = 0;
            State = DataSourceState.Open;
        }

        /// <summary>MSG_DISABLEDS.</summary>
        public void DisableDS()
        {
            Expect(State == DataSourceState.Open && m_bEnabled);
            OnDisableDS(IntPtr.Zero);
        }

        /// <summary>MSG_CLOSEDS.</summary>
        public void CloseDS()
        {
            Expect(State == DataSourceState.Open && !m_bEnabled);
            m_Application = null;
            State = DataSourceState.Closed;
        }

        protected virtual void OnEnableDS(bool showUI, bool modalUI, IntPtr hwnd)
        {
            m_bEnabled = true;
        }

        protected virtual void OnDisableDS(IntPtr hwnd)
        {
            m_bEnabled = false;
        }

        /// <summary>Asks the application to disable and close the source.</summary>
        protected virtual void OnCloseDSReq()
        {
            m_Application?.Invoke(TwMSG.CloseDSReq);
        }

        /// <summary>Tells the application that PendingXfers images wait to be transferred.</summary>
        protected virtual void OnXferReady()
        {
            if (!m_bEnabled || XferEnvironment.PendingXfers == 0 || State == DataSourceState.Transferring)
            {
                return;
            }
            bool notify = State == DataSourceState.Open;
            State = DataSourceState.Ready;
            if (notify)
            {
                m_Application?.Invoke(TwMSG.XferReady);
            }
        }

        protected virtual void OnEndXfer()
        {
        }

        internal void BeginXfer()
        {
            Expect(State == DataSourceState.Ready);
            State = DataSourceState.Transferring;
        }

        private void Expect(bool sequence)
        {
            if (!sequence)
            {
                throw new DataSourceException(TwRC.Failure, TwCC.SeqError, string.Format("Out of sequence in state {0}.", State));
            }
        }
    }
}

namespace Saraff.Twain.DS.BitmapSource
{
    /// <summary>A source whose images are bitmaps, transferred natively.</summary>
    public abstract class BitmapDataSource : DataSource
    {
        /// <summary>DAT_IMAGENATIVEXFER: the next image, made by Acquire.</summary>
        public Bitmap ImageNativeXfer()
        {
            BeginXfer();
            return Acquire() ?? throw new DataSourceException(TwRC.Failure, TwCC.OperationError, "The source gave no image.");
        }

        protected abstract Bitmap Acquire();
    }
}
