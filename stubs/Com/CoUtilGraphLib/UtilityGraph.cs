// Stands in for the UtilityGraph coclass of the utility graph COM library (CoUtilGraphLib): keeps
// the series an HB estimation reports, one value a series at each iteration, and plots them in a
// window (UtilityGraphWindow) that opens with the first point. Points may come from a worker
// thread; the window is then drawn on the thread that created the graph, when that thread has a
// window message loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace CoUtilGraphLib
{
    public class UtilityGraph : IUtilityGraph3, CoCBCHBEngineLib.IUtilityGraph2
    {
        private readonly object m_oLock = new object();
        private readonly List<int> m_oIterations = new List<int>();
        private readonly List<double[]> m_oValues = new List<double[]>();
        private string[] m_astrSeriesNames = new string[0];
        private string m_strTitle = "Iterations";
        private IntPtr m_hParent = IntPtr.Zero;
        private UtilityGraphWindow m_oWindow;
        private readonly SynchronizationContext m_oUiContext = SynchronizationContext.Current;

        public void SetParentWindow(int hWnd)
        {
            m_hParent = new IntPtr(hWnd);
        }

        public void SetSeries(string bstrTitle, ref string[] astrSeriesNames)
        {
            lock (m_oLock)
            {
                m_strTitle = bstrTitle ?? "";
                m_astrSeriesNames = (string[])(astrSeriesNames ?? new string[0]).Clone();
                m_oIterations.Clear();
                m_oValues.Clear();
            }
            Redraw();
        }

        public void AddPoint(int lIteration, ref double[] adValues)
        {
            double[] adPoint = (double[])(adValues ?? new double[0]).Clone();
            lock (m_oLock)
            {
                if (adPoint.Length != m_astrSeriesNames.Length)
                {
                    throw new ArgumentException("A point needs one value for each of the " + m_astrSeriesNames.Length + " series.", "adValues");
                }
                m_oIterations.Add(lIteration);
                m_oValues.Add(adPoint);
            }
            Redraw();
        }

        public void CloseGraph()
        {
            if (m_oUiContext != null && SynchronizationContext.Current != m_oUiContext)
            {
                m_oUiContext.Post(o => CloseGraph(), null);
                return;
            }
            if (m_oWindow != null)
            {
                m_oWindow.Close();
                m_oWindow.Dispose();
                m_oWindow = null;
            }
        }

        /// <summary>
        /// A copy of the title, series names, iterations and values, for drawing.
        /// </summary>
        internal void GetSnapshot(out string strTitle, out string[] astrSeriesNames, out int[] alIterations, out double[][] aadValues)
        {
            lock (m_oLock)
            {
                strTitle = m_strTitle;
                astrSeriesNames = (string[])m_astrSeriesNames.Clone();
                alIterations = m_oIterations.ToArray();
                aadValues = m_oValues.ToArray();
            }
        }

        private void Redraw()
        {
            if (m_oUiContext != null && SynchronizationContext.Current != m_oUiContext)
            {
                m_oUiContext.Post(o => Redraw(), null);
                return;
            }
            string strTitle;
            string[] astrNames;
            int[] alIterations;
            double[][] aadValues;
            GetSnapshot(out strTitle, out astrNames, out alIterations, out aadValues);
            if (alIterations.Length == 0)
            {
                if (m_oWindow != null)
                {
                    m_oWindow.Invalidate();
                }
                return;
            }
            if (m_oWindow == null || m_oWindow.IsDisposed)
            {
                m_oWindow = new UtilityGraphWindow(this);
                if (m_hParent != IntPtr.Zero)
                {
                    m_oWindow.Show(new NativeWindowOwner(m_hParent));
                }
                else
                {
                    m_oWindow.Show();
                }
            }
            m_oWindow.Text = strTitle;
            m_oWindow.Invalidate();
            m_oWindow.Update();
        }

        /// <summary>
        /// Lets a window handle own the graph window.
        /// </summary>
        private sealed class NativeWindowOwner : IWin32Window
        {
            public NativeWindowOwner(IntPtr hWnd)
            {
                Handle = hWnd;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
