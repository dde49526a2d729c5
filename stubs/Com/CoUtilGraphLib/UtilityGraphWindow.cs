// Part of the stand-in for the utility graph COM library (CoUtilGraphLib): the window that plots the
// series of a UtilityGraph as lines over the iterations, with a legend.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CoUtilGraphLib
{
    internal sealed class UtilityGraphWindow : Form
    {
        private static readonly Color[] s_aoColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal };

        private readonly UtilityGraph m_oGraph;

        public UtilityGraphWindow(UtilityGraph oGraph)
        {
            m_oGraph = oGraph;
            ClientSize = new Size(480, 300);
            BackColor = Color.White;
            DoubleBuffered = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var oPlot = new Rectangle(50, 30, Math.Max(ClientSize.Width - 70, 10), Math.Max(ClientSize.Height - 60, 10));
            e.Graphics.DrawRectangle(Pens.Gray, oPlot);
            string strTitle;
            string[] astrNames;
            int[] alIterations;
            double[][] aadValues;
            m_oGraph.GetSnapshot(out strTitle, out astrNames, out alIterations, out aadValues);
            if (alIterations.Length == 0)
            {
                return;
            }

            double dMinX = alIterations.Min(), dMaxX = alIterations.Max();
            double dMinY = aadValues.SelectMany(a => a).DefaultIfEmpty(0).Min();
            double dMaxY = aadValues.SelectMany(a => a).DefaultIfEmpty(1).Max();
            if (dMaxX <= dMinX)
            {
                dMaxX = dMinX + 1;
            }
            if (dMaxY <= dMinY)
            {
                dMaxY = dMinY + 1;
            }
            e.Graphics.DrawString(dMaxY.ToString("G4"), Font, Brushes.Black, 2, oPlot.Top - 6);
            e.Graphics.DrawString(dMinY.ToString("G4"), Font, Brushes.Black, 2, oPlot.Bottom - 6);
            e.Graphics.DrawString(dMinX.ToString("G6"), Font, Brushes.Black, oPlot.Left, oPlot.Bottom + 4);
            e.Graphics.DrawString(dMaxX.ToString("G6"), Font, Brushes.Black, oPlot.Right - 30, oPlot.Bottom + 4);

            for (int s = 0; s < astrNames.Length; s++)
            {
                Color oColor = s_aoColors[s % s_aoColors.Length];
                var aoPoints = new PointF[alIterations.Length];
                for (int i = 0; i < aoPoints.Length; i++)
                {
                    float x = (float)(oPlot.Left + (alIterations[i] - dMinX) / (dMaxX - dMinX) * oPlot.Width);
                    float y = (float)(oPlot.Bottom - (aadValues[i][s] - dMinY) / (dMaxY - dMinY) * oPlot.Height);
                    aoPoints[i] = new PointF(x, y);
                }
                using (var oPen = new Pen(oColor))
                using (var oBrush = new SolidBrush(oColor))
                {
                    if (aoPoints.Length > 1)
                    {
                        e.Graphics.DrawLines(oPen, aoPoints);
                    }
                    e.Graphics.DrawString(astrNames[s], Font, oBrush, oPlot.Left + 100 * s, 8);
                }
            }
        }
    }
}
