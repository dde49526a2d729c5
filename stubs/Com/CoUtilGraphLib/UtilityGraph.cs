// Stands in for the UtilityGraph coclass of the utility graph COM library (CoUtilGraphLib): keeps
// the series an HB estimation reports, one value a series at each iteration, and plots them in a
// window (UtilityGraphWindow) that opens with the first point.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CoUtilGraphLib
{
    public class UtilityGraph : IUtilityGraph3, CoCBCHBEngineLib.IUtilityGraph2
    {
        private readonly List<int> m_oIterations = new List<int>();
        private readonly List<double[]> m_oValues = new List<double[]>();
        private string[] m_astrSeriesNames = new string[0];
        private string m_strTitle = "Iterations";
        private IntPtr m_hParent = IntPtr.Zero;
        private UtilityGraphWindow m_oWindow;

        public string Title { get { return m_strTitle; } }

        public IList<string> SeriesNames { get { return m_astrSeriesNames; } }

        public IList<int> Iterations { get { return m_oIterations; } }

        public IList<double[]> Values { get { return m_oValues; } }

        public void SetParentWindow(int hWnd)
        {
            m_hParent = new IntPtr(hWnd);
        }

        public void SetSeries(string bstrTitle, ref string[] astrSeriesNames)
        {
            m_strTitle = bstrTitle ?? "";
            m_astrSeriesNames = (string[])(astrSeriesNames ?? new string[0]).Clone();
            m_oIterations.Clear();
            m_oValues.Clear();
            Redraw();
        }

        public void AddPoint(int lIteration, ref double[] adValues)
        {
            double[] adPoint = adValues ?? new double[0];
            if (adPoint.Length != m_astrSeriesNames.Length)
            {
                throw new ArgumentException("A point needs one value for each of the " + m_astrSeriesNames.Length + " series.", "adValues");
            }
            m_oIterations.Add(lIteration);
            m_oValues.Add((double[])adPoint.Clone());
            Redraw();
        }

        public void CloseGraph()
        {
            if (m_oWindow != null)
            {
                m_oWindow.Close();
                m_oWindow.Dispose();
                m_oWindow = null;
            }
        }

        private void Redraw()
        {
            if (m_oIterations.Count == 0)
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
            m_oWindow.Text = m_strTitle;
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
