/*
 * Brief notice that shows a message at the top of the last screen, then after one second plays the
 * HideWindow storyboard and closes when it finishes. The constructor positions the window and
 * starts the timer; Show opens it modally and swallows any exception.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// ShowMouseMode.xaml 的交互逻辑
    /// </summary>
    public partial class ShowMouseMode : Window
    {
        private DispatcherTimer timer;
        public ShowMouseMode()
        {
            InitializeComponent();
        }

        public ShowMouseMode(string content)
        {
            InitializeComponent();
            this.ContentText.Text = content;
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            // Converts device pixels to WPF units; at 144 DPI the factor is 96/144 ≈ 0.667.
            double dDpiWidthFactor = 96.0 / g.DpiX;
            g.Dispose();

            this.Top = 0;
            if (System.Windows.Forms.Screen.AllScreens.Count() > 0)
            {
                // Horizontal center of the last screen in WPF units, minus 90; for example, bounds
                // left 1920 and width 1920 at 96 DPI give 1920 + 960 - 90 = 2790.
                this.Left = System.Windows.Forms.Screen.AllScreens[System.Windows.Forms.Screen.AllScreens.Count() - 1].Bounds.Left * dDpiWidthFactor
                + System.Windows.Forms.Screen.AllScreens[System.Windows.Forms.Screen.AllScreens.Count() - 1].Bounds.Width * dDpiWidthFactor / 2 - 90;
            }
            
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(timer1_Tick);
            timer.Start();
        }

        public static void Show(Window ower, string content)
        {
            try
            {
                new ShowMouseMode(content) { Owner = ower }.ShowDialog();
            }
            catch (Exception) { }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so the tick fires only once.
            timer.Stop();
            Storyboard story = (Storyboard)this.Resources["HideWindow"];
            if (story != null)
            {
                story.Completed += (h, k) =>
                {
                    this.Close();
                };
                story.Begin(this);
            }
        }
    }
}
