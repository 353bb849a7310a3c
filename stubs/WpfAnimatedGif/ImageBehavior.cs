// Stand-in for the WpfAnimatedGif package (its ImageBehavior class), which is not available here.
// Only what the program uses: SetAnimatedSource(Image, ImageSource) shows a GIF's frames in turn
// (GifBitmapDecoder + a DispatcherTimer, each frame for its own delay, as often as the GIF's loop
// count says: no count plays once, 0 plays forever) and then raises the attached AnimationCompleted
// event; any other image is shown as it is.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly RoutedEvent AnimationCompletedEvent =
            EventManager.RegisterRoutedEvent("AnimationCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageBehavior));

        public static void AddAnimationCompletedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.AddHandler(AnimationCompletedEvent, handler);
        }

        public static void RemoveAnimationCompletedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(AnimationCompletedEvent, handler);
        }

        // The timer that animates an Image, so a new source stops the old animation.
        private static readonly DependencyProperty TimerProperty =
            DependencyProperty.RegisterAttached("Timer", typeof(DispatcherTimer), typeof(ImageBehavior));

        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            (image.GetValue(TimerProperty) as DispatcherTimer)?.Stop();
            image.ClearValue(TimerProperty);
            image.Source = value;

            GifBitmapDecoder decoder = OpenGif(value);
            if (decoder == null)
                return;

            var frames = new List<BitmapSource>();
            var delays = new List<TimeSpan>();
            ComposeFrames(decoder, frames, delays);
            int loops = LoopCount(decoder);

            int index = 0, played = 1;
            image.Source = frames[0];
            var timer = new DispatcherTimer(DispatcherPriority.Render, image.Dispatcher) { Interval = delays[0] };
            timer.Tick += (s, e) =>
            {
                index = (index + 1) % frames.Count;
                if (index == 0 && loops != 0 && played++ >= loops)
                {
                    timer.Stop();
                    image.RaiseEvent(new RoutedEventArgs(AnimationCompletedEvent, image));
                    return;
                }
                image.Source = frames[index];
                timer.Interval = delays[index];
            };
            image.SetValue(TimerProperty, timer);
            timer.Start();
        }

        /// <summary>
        /// The GIF decoder of a BitmapImage made from a GIF (uri or stream); null for anything else.
        /// </summary>
        private static GifBitmapDecoder OpenGif(ImageSource value)
        {
            if (!(value is BitmapImage bitmap))
                return null;
            try
            {
                BitmapDecoder decoder;
                if (bitmap.StreamSource != null)
                {
                    bitmap.StreamSource.Position = 0;
                    decoder = BitmapDecoder.Create(bitmap.StreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                else if (bitmap.UriSource != null)
                {
                    Uri uri = bitmap.UriSource;
                    if (!uri.IsAbsoluteUri && bitmap.BaseUri != null)
                        uri = new Uri(bitmap.BaseUri, uri);
                    decoder = BitmapDecoder.Create(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                else
                    return null;
                return decoder as GifBitmapDecoder;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Each GIF frame drawn over what the frames before it leave on the logical screen.
        /// </summary>
        private static void ComposeFrames(GifBitmapDecoder decoder, List<BitmapSource> frames, List<TimeSpan> delays)
        {
            int width = Query(decoder.Metadata, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
            int height = Query(decoder.Metadata, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
            var screen = new Rect(0, 0, width, height);
            BitmapSource below = null;
            Rect cleared = Rect.Empty;

            foreach (BitmapFrame frame in decoder.Frames)
            {
                var meta = frame.Metadata as BitmapMetadata;
                var area = new Rect(Query(meta, "/imgdesc/Left", 0), Query(meta, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
                var visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    if (below != null)
                    {
                        if (!cleared.IsEmpty)
                            dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(screen), new RectangleGeometry(cleared)));
                        dc.DrawImage(below, screen);
                        if (!cleared.IsEmpty)
                            dc.Pop();
                    }
                    dc.DrawImage(frame, area);
                }
                var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                bitmap.Freeze();
                frames.Add(bitmap);

                // Delay in 1/100 s; browsers show a delay under 2 as 10.
                int delay = Query(meta, "/grctlext/Delay", 0);
                delays.Add(TimeSpan.FromMilliseconds((delay < 2 ? 10 : delay) * 10));

                // Disposal 2 clears the frame's area, 3 puts back what was there before it.
                int disposal = Query(meta, "/grctlext/Disposal", 0);
                if (disposal == 3)
                    continue;
                below = bitmap;
                cleared = disposal == 2 ? area : Rect.Empty;
            }
        }

        /// <summary>
        /// NETSCAPE2.0 loop count (0: forever); a GIF without it plays once.
        /// </summary>
        private static int LoopCount(GifBitmapDecoder decoder)
        {
            try
            {
                BitmapMetadata meta = decoder.Metadata;
                if (meta != null && meta.GetQuery("/appext/Data") is byte[] data && data.Length >= 4)
                    return data[2] | (data[3] << 8);
            }
            catch (NotSupportedException)
            {
            }
            return 1;
        }

        private static int Query(BitmapMetadata meta, string query, int fallback)
        {
            try
            {
                object value = meta?.GetQuery(query);
                return value == null ? fallback : Convert.ToInt32(value);
            }
            catch (NotSupportedException)
            {
                return fallback;
            }
        }
    }
}
