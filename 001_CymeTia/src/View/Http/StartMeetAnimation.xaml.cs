/*
 * Shows a start animation that closes itself when its GIF finishes. The GIF is Chinese when the UI
 * culture is zh-cn and English otherwise. The window is centred on the second screen when more
 * than one screen exists, and on the primary screen otherwise.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using F = System.Windows.Forms;

namespace CymeTia.View.Http
{
    /// <summary>
    /// StartMeetAnimation.xaml 的交互逻辑
    /// </summary>
    public partial class StartMeetAnimation : Window
    {
        /// <summary>
        /// Screen bounds are in pixels, so they are divided by the DPI scale and offset by half of
        /// 320 on each axis. For example, a 1920-pixel-wide second screen at 144 DPI gives a scale
        /// of 1.5 and a width of 1280. Left is then the screen's left / 1.5 + (1280 - 320) / 2,
        /// which is 480 past its left edge.
        /// </summary>
        void InitViewSetting()
        {
            if (F.Screen.AllScreens.Length >1)
            {
                var interop = new System.Windows.Interop.WindowInteropHelper(this);
                System.Drawing.Graphics grap = System.Drawing.Graphics.FromHwnd(interop.Handle);
                double dpix = grap.DpiX / 96.0f;
                grap.Dispose();
                this.Top = ((F.Screen.AllScreens[1].Bounds.Top/dpix) + (F.Screen.AllScreens[1].Bounds.Height/dpix - 320) / 2);
                this.Left = ((F.Screen.AllScreens[1].Bounds.Left/dpix) + (F.Screen.AllScreens[1].Bounds.Width/dpix - 320) / 2);
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        public StartMeetAnimation()
        {
            InitializeComponent();
            if (Thread.CurrentThread.CurrentUICulture.Name.ToLower() == "zh-cn")
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(image, new BitmapImage(new System.Uri("pack://application:,,,/Images/record/start.gif")));
            else
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(image, new BitmapImage(new System.Uri("pack://application:,,,/Images/record/start_en.gif")));
            InitViewSetting();
            
        }

        /// <summary>
        /// Closing here ends the window as soon as the animated source reports completion.
        /// </summary>
        private void Image_AnimationCompleted(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
