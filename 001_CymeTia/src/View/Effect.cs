/*
 * Sharpens a region of a bitmap in place with an unsharp mask. UsmSharpen clips the rectangle to
 * the image, locks it as 32-bit ARGB and copies the bytes into an array. It blurs the first three
 * bytes of each pixel (blue, green, red) with a box filter of width 2×Radius+1, horizontally and
 * then vertically. It then pushes each of those channels further from its blurred value where the
 * two differ by more than the threshold, and writes the array back. Alpha is left as read.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CymeTia.View
{
    /// <summary>
    /// 图像效果
    /// </summary>
    public static class Effect
    {
        /// <summary>
        /// 模糊半径（像素），USM 以此模糊图与原图的差值来加强边缘
        /// </summary>
        private const int Radius = 2;

        /// <summary>
        /// USM 锐化（非锐化掩模）
        /// </summary>
        /// <param name="image">图像，原地修改</param>
        /// <param name="rect">处理区域，返回时裁到图像范围内</param>
        /// <param name="amount">数量（百分比）：差值加回原图的比例</param>
        /// <param name="threshold">阈值（0-255）：原图与模糊图的差值超过它的像素才锐化</param>
        public static void UsmSharpen(Bitmap image, ref Rectangle rect, int amount, int threshold)
        {
            rect = Rectangle.Intersect(rect, new Rectangle(0, 0, image.Width, image.Height));
            // An empty intersection, such as a rectangle wholly outside the image, returns with
            // rect empty and the image untouched.
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            int w = rect.Width, h = rect.Height;
            BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                int stride = data.Stride;
                // Rows are stride bytes long, which can exceed w*4. Only the first w*4 bytes of
                // each row are changed, and the rest are written back as read.
                byte[] src = new byte[stride * h];
                Marshal.Copy(data.Scan0, src, 0, src.Length);

                // 可分离的方框模糊：先横向，再纵向，边缘取最近的像素
                float[] tmp = new float[w * h * 3];
                float[] blur = new float[w * h * 3];
                // n is 5 for Radius 2. Past an edge the nearest pixel repeats, so at x=0 the
                // horizontal window is pixels 0, 0, 0, 1, 2.
                int n = Radius * 2 + 1;
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        for (int c = 0; c < 3; c++)
                        {
                            int sum = 0;
                            for (int k = -Radius; k <= Radius; k++)
                            {
                                int xx = Math.Min(w - 1, Math.Max(0, x + k));
                                sum += src[y * stride + xx * 4 + c];
                            }
                            tmp[(y * w + x) * 3 + c] = (float)sum / n;
                        }
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        for (int c = 0; c < 3; c++)
                        {
                            float sum = 0;
                            for (int k = -Radius; k <= Radius; k++)
                            {
                                int yy = Math.Min(h - 1, Math.Max(0, y + k));
                                sum += tmp[(yy * w + x) * 3 + c];
                            }
                            blur[(y * w + x) * 3 + c] = sum / n;
                        }

                // 差值超过阈值的通道按比例加回差值
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        for (int c = 0; c < 3; c++)
                        {
                            int i = y * stride + x * 4 + c;
                            float diff = src[i] - blur[(y * w + x) * 3 + c];
                            if (Math.Abs(diff) > threshold)
                            {
                                // With amount 50, threshold 10, source 120 and blurred 100, diff
                                // is 20, so the value becomes 120 + 10 = 130. Results are clamped
                                // to 0–255.
                                int v = (int)Math.Round(src[i] + diff * amount / 100f);
                                src[i] = (byte)Math.Min(255, Math.Max(0, v));
                            }
                        }
                Marshal.Copy(src, 0, data.Scan0, src.Length);
            }
            finally
            {
                image.UnlockBits(data);
            }
        }
    }
}
