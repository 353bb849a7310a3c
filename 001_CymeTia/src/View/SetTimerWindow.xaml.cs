/*
 * Shows a small window in the bottom-right corner with the reminder time as two digit images, then
 * runs a two-stage countdown on the UI dispatcher. timer1 waits four idle seconds, then timer2
 * flashes the window and counts down before asking MainWindow to close it. Update, SetTimer_Down
 * and SetTimer_Up redraw the digits from APSla.CoolMainContent.nReminderTime and reset both
 * stages, so any change cancels a running countdown and restarts the idle wait.
 */
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace CymeTia.View
{
    /// <summary>
    /// SetTimerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetTimerWindow : Window
    {
        /// <summary>
        /// timer1 drives the idle wait and timer2 the visible countdown. Only one runs at a time,
        /// because timer1 starts timer2 as it stops, and every reset stops timer2.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer1 = null;
        System.Windows.Threading.DispatcherTimer timer2 = null;
        /// <summary>
        /// time1 counts idle ticks up from 0 to 3; time2 counts down from 3 to 0 and is shown in
        /// tb_time with an s suffix.
        /// </summary>
        int time1 = 0;
        int time2 = 3;

        System.Windows.Media.Animation.Storyboard story;
        public SetTimerWindow()
        {
            InitializeComponent();
            this.Width = SystemParameters.PrimaryScreenWidth / 4;
            this.Height = SystemParameters.PrimaryScreenHeight / 4;
            this.Left = SystemParameters.PrimaryScreenWidth - this.Width;
            // Using the work-area height puts the window's bottom edge at the bottom of the work
            // area, above a taskbar docked at the bottom.
            this.Top = SystemParameters.WorkArea.Height - this.Height;

            // Splits the reminder time into tens and units: for example, 25 gives 2 and 5, which
            // select Images/Timer/2.png and 5.png.
            int one = APSla.CoolMainContent.nReminderTime / 10;
            int two = APSla.CoolMainContent.nReminderTime % 10;

            image1.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", one)));
            image2.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", two)));
            timer1 = new System.Windows.Threading.DispatcherTimer();
            timer1.Tick += Timering_Tick_1;
            timer1.Interval = TimeSpan.FromSeconds(1);
            timer2 = new System.Windows.Threading.DispatcherTimer();
            timer2.Tick += Timering_Tick_2;
            timer2.Interval = TimeSpan.FromSeconds(1);
            timer1.Start();
            // The lookup yields null if the resource is missing, so every use of story checks for
            // null first.
            this.story = (System.Windows.Media.Animation.Storyboard)this.Resources["FlashWindow"];
        }


        public void Update()
        {
            int one = APSla.CoolMainContent.nReminderTime / 10;
            int two = APSla.CoolMainContent.nReminderTime % 10;
            image1.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", one)));
            image2.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", two)));

            // Zeroing time1 between Stop and Start restarts the idle wait from a full count.
            // Stopping timer2 also cancels a countdown before it can close the window.
            timer1.Stop();
            time1 = 0;
            timer1.Start();
            timer2.Stop();
            time2 = 3;
            this.tb_time.Text = string.Format("{0}s", time2);
            this.sp_start.Visibility = Visibility.Hidden;
            if (this.story != null)
            {
                this.story.Stop(this);
                this.Opacity = 1;
            }
            
        }

        private void Timering_Tick_1(object sender, EventArgs e)
        {
            // Trace: the first three ticks raise time1 to 1, 2 and 3. The fourth tick finds 3, so
            // the countdown starts about four seconds after the last reset.
            if (time1 == 3)
            {
                timer1.Stop();
                time1 = 0;
                time2 = 3;
                timer2.Start();
            }
            else
            {
                time1++;
            }
        }

        private void Timering_Tick_2(object sender, EventArgs e)
        {
            // Begin runs on every tick and restarts the flash. The 0.5 s fade plus its
            // auto-reverse fills the one-second interval. It is begun controllable so that
            // Stop(this) can end it.
            if (story != null)
            {
                story.Begin(this, true);
            }
            // Trace from 3: the ticks show 2s, 1s and 0s. The fourth tick finds 0, resets the
            // label to 3s and has MainWindow close this window, so the flash runs four times.
            if (time2 == 0)
            {
                timer2.Stop();
                time2 = 3;
                this.tb_time.Text = string.Format("{0}s", time2);
                // This relies on the application's main window being a MainWindow; otherwise the
                // cast throws.
                MainWindow main = (MainWindow)Application.Current.MainWindow;
                main.CloseTimerWindow();

            }
            else
            {
                time2--;
                this.tb_time.Text = string.Format("{0}s", time2);
            }
        }

        public void SetTimer_Down(int setup = 1)
        {
            // IsReminder is cleared first and MainWindow shifts the reminder by setup.
            // nReminderTime is read only afterwards, so the digits show the new value.
            APSla.CoolMainContent.IsReminder = false;
            MainWindow o = (MainWindow)Application.Current.MainWindow;
            o.SetReminderDown(setup);
            int one = APSla.CoolMainContent.nReminderTime / 10;
            int two = APSla.CoolMainContent.nReminderTime % 10;
            image1.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", one)));
            image2.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", two)));

            timer1.Stop();
            time1 = 0;
            timer1.Start();
            timer2.Stop();
            time2 = 3;
            this.tb_time.Text = string.Format("{0}s", time2);
            this.sp_start.Visibility = Visibility.Hidden;
            if (this.story != null)
            {
                this.story.Stop(this);
                this.Opacity = 1;
            }
        }

        /// <summary>
        /// Same as SetTimer_Down but calls SetReminderUp; the rest of the reset matches Update.
        /// </summary>
        public void SetTimer_Up(int setup = 1)
        {
            APSla.CoolMainContent.IsReminder = false;
            MainWindow o = (MainWindow)Application.Current.MainWindow;
            o.SetReminderUp(setup);
            int one = APSla.CoolMainContent.nReminderTime / 10;
            int two = APSla.CoolMainContent.nReminderTime % 10;
            image1.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", one)));
            image2.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/Timer/{0}.png", two)));

            timer1.Stop();
            time1 = 0;
            timer1.Start();
            timer2.Stop();
            time2 = 3;
            this.tb_time.Text = string.Format("{0}s", time2);
            this.sp_start.Visibility = Visibility.Hidden;
            if (this.story != null)
            {
                this.story.Stop(this);
                this.Opacity = 1;
            }
        }
    }
}
