/*
 * Shows a GIF's frames by animating the FrameIndex dependency property. The constructor decodes
 * all frames up front and shows the first. An Int32Animation runs FrameIndex from 0 to the last
 * frame forever, and each change swaps Source to that frame. StartAnimate attaches the animation
 * and StopAnimate removes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CymeTia.View.Tool
{
    /// <summary>
    /// 播放 GIF 文件的 Image（操作提示动画）
    /// </summary>
    public class GifImage : Image
    {
        private readonly GifBitmapDecoder decoder;
        private readonly Int32Animation animation;

        public static readonly DependencyProperty FrameIndexProperty =
            DependencyProperty.Register("FrameIndex", typeof(int), typeof(GifImage), new UIPropertyMetadata(0, OnFrameIndexChanged));

        public int FrameIndex
        {
            get { return (int)GetValue(FrameIndexProperty); }
            set { SetValue(FrameIndexProperty, value); }
        }

        public GifImage(string path)
        {
            decoder = new GifBitmapDecoder(new Uri(path), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            Source = decoder.Frames[0];
            //每帧 100ms，循环播放
            animation = new Int32Animation(0, decoder.Frames.Count - 1, new Duration(TimeSpan.FromMilliseconds(decoder.Frames.Count * 100)));
            animation.RepeatBehavior = RepeatBehavior.Forever;
        }

        private static void OnFrameIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            GifImage gif = (GifImage)obj;
            gif.Source = gif.decoder.Frames[(int)e.NewValue];
        }

        public void StartAnimate()
        {
            BeginAnimation(FrameIndexProperty, animation);
        }

        public void StopAnimate()
        {
            BeginAnimation(FrameIndexProperty, null);
        }
    }
}
