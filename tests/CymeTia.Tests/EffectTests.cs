/*
 * Checks that Effect.UsmSharpen cuts the rectangle it gets by ref to the bitmap's bounds and, on a
 * two-tone image, pushes the pixels on each side of the edge further apart while pixels away from
 * the edge keep their value.
 */
using System.Drawing;
using CymeTia.View;
using Xunit;

namespace CymeTia.Tests
{
    public class EffectTests
    {
        [Fact]
        public void UsmSharpenStrengthensAStrongEdgeAndLeavesFlatAreas()
        {
            // 左半暗（40），右半亮（250），边缘在 x=10
            Bitmap bmp = new Bitmap(20, 8);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 20; x++)
                    bmp.SetPixel(x, y, x < 10 ? Color.FromArgb(40, 40, 40) : Color.FromArgb(250, 250, 250));
            // Sticks out 5 pixels to the left and 75 to the right of the 20×8 bitmap, so the first
            // assert can see it cut to (0, 0, 20, 8).
            Rectangle rect = new Rectangle(-5, 0, 100, 8);

            Effect.UsmSharpen(bmp, ref rect, 20, 80);

            Assert.Equal(new Rectangle(0, 0, 20, 8), rect);
            Assert.True(bmp.GetPixel(9, 4).R < 40);    // 边缘暗侧更暗
            Assert.True(bmp.GetPixel(10, 4).R > 250);  // 边缘亮侧更亮
            Assert.Equal(40, bmp.GetPixel(2, 4).R);    // 平坦区不变
            Assert.Equal(250, bmp.GetPixel(17, 4).R);
        }
    }
}
