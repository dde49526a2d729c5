using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The splash window shown while the program starts: the splash bitmap with a progress bar. StartTimer
    /// lets the bar run to its end, after which the window closes itself; Halt closes it at once.
    /// </summary>
    public class SplashForm : Form
    {
        private const int TimerInterval = 50;

        private readonly ProgressBar m_oProgressBar;
        private readonly Timer m_oTimer;

        public SplashForm()
        {
            Bitmap oSplash = Properties.Resources.SplashScreen;

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Text = GlobalStrings.ST_PROGRAM_TITLE;
            BackgroundImage = oSplash;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = oSplash != null && oSplash.Width > 1 ? oSplash.Size : new Size(480, 300);

            m_oProgressBar = new ProgressBar { Dock = DockStyle.Bottom, Height = 12, Minimum = 0, Maximum = 20, Step = 1 };
            Controls.Add(m_oProgressBar);

            m_oTimer = new Timer { Interval = TimerInterval };
            m_oTimer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Starts the progress bar; the window closes when it is full.
        /// </summary>
        public void StartTimer()
        {
            m_oTimer.Start();
        }

        /// <summary>
        /// Stops the timer and closes the window.
        /// </summary>
        public void Halt()
        {
            m_oTimer.Stop();
            Close();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            m_oProgressBar.PerformStep();
            if (m_oProgressBar.Value >= m_oProgressBar.Maximum)
            {
                Halt();
            }
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                m_oTimer.Dispose();
            }
            base.Dispose(bDisposing);
        }
    }
}
