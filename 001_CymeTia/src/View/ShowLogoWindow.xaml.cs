using CymeTia.Common;
using CymeTia.Helper;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Screen = CymeTia.Helper.Screen;

namespace CymeTia.View
{
    /// <summary>
    /// ShowLogoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowLogoWindow : Window
    {
      
        private DispatcherTimer timer;
        public ShowLogoWindow(string logoFile, Screen.RECT rECT)
        {
            Topmost = true;
            InitializeComponent();
            var g = Graphics.FromHwnd(IntPtr.Zero);
            var dpix = g.DpiX;
            g.Dispose();
            // DPI of the screen device context over 96, e.g. 144 dpi gives 1.5.
            var ratioX = dpix / 96f;

            var bitmap = System.Drawing.Image.FromFile(logoFile);
            Width = bitmap.Width;
            Height = bitmap.Height;
            // Wider logos are scaled to 150 wide with integer math keeping the aspect ratio, e.g.
            // 300x199 gives 150*199/300 = 99.
            if (bitmap.Width > 150)
            {
                Width = 150;
                Height = 150 * bitmap.Height / bitmap.Width;
            }
            bitmap.Dispose();

            if (System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                // Places the logo 20 right of and 20 below the second screen's top-left corner. Its
                // bounds are in pixels, so they are divided by the DPI ratio into WPF units, e.g.
                // 1920 / 1.5 + 20 = 1300.
                Left = System.Windows.Forms.Screen.AllScreens[1].Bounds.Left / ratioX + 20;
                Top = System.Windows.Forms.Screen.AllScreens[1].Bounds.Top / ratioX + 20;
            }
            else
            {
                Left = 20;
                Top = 20;
            }
            image.Source = new BitmapImage(new Uri(logoFile));
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += timer1_Tick;
            timer.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            const int MOUSEEVENTF_LEFTDOWN = 0x0002;
            const int MOUSEEVENTF_LEFTUP = 0x0004;
            // Fires once, 100 ms after construction; zero dx/dy without a move flag clicks at the
            // current cursor position, and the release keeps the button from staying held.
            WindowsApi.mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
            WindowsApi.mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
            timer.Stop();
        }
    }
}
