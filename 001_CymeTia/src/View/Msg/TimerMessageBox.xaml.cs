/*
 * Shows a short notice that closes itself. The content constructor picks a width from the text
 * length, sizes the height to the measured content, and starts a 1.5-second timer whose tick
 * closes the window. The static Show opens it modally, centered on screen when no owner is given,
 * and discards any exception raised while showing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// TimerMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class TimerMessageBox : Window
    {
        DispatcherTimer timer;

        public TimerMessageBox(){
            InitializeComponent();
        }

        public TimerMessageBox(string content)
        {
            InitializeComponent();

            ContentText.Text = content;
       
            // Width depends on the text length. Up to 10 characters gives 300, 11 to 15 gives 350,
            // and anything longer gives 400. For example, a 12-character message is 350 wide.
            if (content.Length <= 10)
            {
                Width = 300; ;
            }
            else if (content.Length > 10 && content.Length <= 15)
            {
                Width = 350;
            }
            else
            {
                Width = 400;
            }
            
             
              // Layout has not run yet, so the content is measured at the chosen width first.
              Grid_Content.Measure(new Size(Width, double.PositiveInfinity));
              Height = Grid_Content.DesiredSize.Height;

            //timer
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1500);
            timer.Tick += new EventHandler(timer1_Tick);
            timer.Start();
        }

        /// <summary>
        /// ShowDialog blocks the caller until the timer closes the window, about 1.5 seconds later.
        /// </summary>
        public static void Show(Window ower, string content)
        {
            try
            {
                TimerMessageBox dailog = new TimerMessageBox(content);
                if (ower == null)
                {
                    dailog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                dailog.Owner = ower;
                dailog.ShowDialog();
            }
            catch (Exception ex)
            {

            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first keeps it from ticking again for a window that is already
            // closed.
            timer.Stop();

            Close();
        }
    }
}
