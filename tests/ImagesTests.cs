/*
 * Checks two bitmap helpers on tiny images built pixel by pixel: grey conversion of a 24-bit
 * image, and an exact colour swap on a 32-bit image.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class ImagesTests
{
    // J28: a 24-bit image two pixels wide has rows padded to 8 bytes; every pixel turns grey by luma.
    [Fact]
    public void GrayScaleWeighsEveryPixelOfEveryRow()
    {
        using var bmp = new Bitmap(2, 2, PixelFormat.Format24bppRgb);
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 2; x++) bmp.SetPixel(x, y, Color.FromArgb(200, 100, 50));
        BitmapExt.ToGrayScale(bmp);
        // The expected 124 agrees with the Rec. 601 luma weights: 0.299·200 + 0.587·100 + 0.114·50
        // = 124.2.
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 2; x++) Assert.Equal(Color.FromArgb(124, 124, 124).ToArgb(), bmp.GetPixel(x, y).ToArgb());
    }

    [Fact]
    public void ChangeColourSwapsOnlyTheExactColour()
    {
        using var bmp = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
        bmp.SetPixel(0, 0, Color.FromArgb(255, 0, 0, 0));
        // This pixel differs from black only by one in blue, so it shows that the swap matches the
        // colour exactly, with no tolerance.
        bmp.SetPixel(1, 0, Color.FromArgb(255, 0, 0, 1));
        // Asks for pure black to become white.
        bmp.ChangeColour(0, 0, 0, 255, 255, 255);
        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
        Assert.Equal(Color.FromArgb(255, 0, 0, 1).ToArgb(), bmp.GetPixel(1, 0).ToArgb());
    }
}
