/*
 * Checks the RyImage extension methods on in-memory bitmaps filled with one color. The tests cover
 * loading and saving by type or extension, rotation and transparency, image and text watermarks,
 * and zoom, crop and resize. Each test gets its own GUID-named temp folder, created in the
 * constructor and deleted recursively in Dispose. Filled, Count and IsRed do the pixel checks.
 * Counting red pixels turns a watermark's drawn area into a number: a 20 by 10 mark gives 200.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using quadaDex.sType;
using Xunit;

namespace quadaDex.Tests
{
    public class ImageTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ImageTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Clears the whole new bitmap to one color and releases the Graphics before returning the
        /// bitmap.
        /// </summary>
        internal static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap b = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(color);
            }
            return b;
        }

        /// <summary>
        /// Reads every pixel with GetPixel, so the cost grows with width times height.
        /// </summary>
        private static int Count(Bitmap b, Func<Color, bool> match)
        {
            int n = 0;
            for (int x = 0; x < b.Width; x++)
            {
                for (int y = 0; y < b.Height; y++)
                {
                    if (match(b.GetPixel(x, y)))
                    {
                        n++;
                    }
                }
            }
            return n;
        }

        private static bool IsRed(Color c)
        {
            // Accepts any strongly red, weakly green color, so pixels slightly off pure red after
            // drawing still match.
            return c.R > 200 && c.G < 50;
        }

        [Fact]
        public void LoadsAndSavesByTypeOrExtension()
        {
            string png = Path.Combine(dir, "a.png");
            Bitmap source = Filled(30, 20, Color.Red);
            Assert.True(source.SaveHighQualityImage(png));
            using (Image loaded = RyImage.LoadPic(png))
            {
                Assert.Equal(new Size(30, 20), loaded.Size);
            }
            // A missing file gives null rather than an image.
            Assert.Null(RyImage.LoadPic(Path.Combine(dir, "missing.png")));

            // The type wins over the extension.
            string jpegAsPng = Path.Combine(dir, "b.png");
            source.SaveHighQualityImage(jpegAsPng, ImageType.Jpeg);
            // FF D8 is the JPEG start-of-image marker, so the Jpeg type argument decided the
            // format despite the .png name.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new ArraySegment<byte>(File.ReadAllBytes(jpegAsPng), 0, 2));

            // The upper-case .BMP extension is still recognised, and the written BMP starts with
            // 'B'.
            Assert.True(((Image)source).SaveHighQualityImage(Path.Combine(dir, "c.BMP")));
            Assert.Equal((byte)'B', File.ReadAllBytes(Path.Combine(dir, "c.BMP"))[0]);
            // The ".jpeg" extension is not accepted: the save returns false and writes no file.
            Assert.False(source.SaveHighQualityImage(Path.Combine(dir, "d.jpeg")));
            Assert.False(File.Exists(Path.Combine(dir, "d.jpeg")));
        }

        [Fact]
        public void RotatesAndFindsTransparency()
        {
            Bitmap b = Filled(100, 50, Color.Blue);
            // A 90 degree turn swaps width and height; 360 degrees gives back the original size.
            Assert.Equal(new Size(50, 100), b.Rotate(90).Size);
            Assert.Equal(new Size(100, 50), b.Rotate(360).Size);
            Assert.False(b.HasTransparentPixel());
            // A 45 degree turn leaves empty corners, which count as transparent. So does a new
            // Bitmap, whose pixels start with zero alpha.
            Assert.True(b.Rotate(45).HasTransparentPixel());
            Assert.True(new Bitmap(3, 3).HasTransparentPixel());
        }

        [Fact]
        public void DrawsAnImageWatermarkAtPositionsWithOffsets()
        {
            Bitmap image = Filled(100, 100, Color.White);
            Bitmap mark = Filled(20, 10, Color.Red);

            // With no offset, the 20 by 10 mark sits flush in the corner, covering x 80 to 99 and
            // y 90 to 99. So (90,95) is inside it and exactly 200 pixels are red. The result is a
            // new bitmap, and the source stays white.
            Bitmap corner = image.DrawWatermark(mark, WatermarkPosition.BottomRightCorner, 1f);
            Assert.True(IsRed(corner.GetPixel(90, 95)));
            Assert.Equal(200, Count(corner, IsRed));
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(90, 95).ToArgb());

            // Offsets move the mark inward from its anchor corner, so (5,5) is the mark's top-left
            // pixel and (4,4) is just outside.
            Bitmap moved = image.DrawWatermark(mark, WatermarkPosition.TopLeftCorner, 5, 5, 1f);
            Assert.True(IsRed(moved.GetPixel(5, 5)));
            Assert.False(IsRed(moved.GetPixel(4, 4)));
            // An offset that pushes the mark out of the image skips it.
            Assert.Equal(0, Count(image.DrawWatermark(mark, WatermarkPosition.BottomRightCorner, 1, 0, 1f), IsRed));
            // Opacity 0 draws nothing visible.
            Assert.Equal(0, Count(image.DrawWatermark(mark, WatermarkPosition.Center, 0f), IsRed));

            // A mark larger than the image is scaled down to fit.
            Assert.Equal(100 * 50, Count(image.DrawWatermark(Filled(400, 200, Color.Red), WatermarkPosition.TopLeftCorner, 1f), IsRed));

            // Each position in the list gets one mark, so two corners give 2 × 200 = 400 red
            // pixels.
            Bitmap two = image.DrawWatermark(mark, new List<WatermarkPosition> { WatermarkPosition.TopLeftCorner, WatermarkPosition.BottomLeftCorner }, 0, 0, 1f);
            Assert.Equal(400, Count(two, IsRed));
        }

        [Fact]
        public void TilesTheWatermarkOverTheImage()
        {
            Bitmap tiled = Filled(400, 400, Color.White).DrawWatermark(Filled(20, 10, Color.Red), WatermarkPosition.FullScreenTile, 1f);
            // Tiling covers the image with many copies, far more red than a single mark. A pixel
            // near the left edge, at (8,75), falls inside a tile.
            Assert.True(Count(tiled, IsRed) > 4 * 150);
            Assert.True(IsRed(tiled.GetPixel(8, 75)));
        }

        [Fact]
        public void DrawsATextWatermarkInTheCorner()
        {
            // The dark pixels are the text. The top-left 100 by 50 quarter contains none, so the
            // text is drawn away from that corner.
            Bitmap text = Filled(200, 100, Color.White).DrawWatermark("Mark", "DejaVu Sans", Color.Black, 40, 1f);
            Func<Color, bool> dark = c => c.R < 128;
            Assert.True(Count(text, dark) > 20);
            Assert.Equal(0, Count((Bitmap)text.Clone(new Rectangle(0, 0, 100, 50), text.PixelFormat), dark));
        }

        [Fact]
        public void ZoomsCropsAndResizes()
        {
            Bitmap image = Filled(400, 300, Color.Green);
            // Zoom stretches to exactly the size asked for, so 400 by 300 becomes 30 by 40
            // whatever the aspect ratio.
            Assert.Equal(new Size(30, 40), image.Zoom(30, 40).Size);
            Assert.Equal(new Size(30, 40), image.Zoom(30, 40, InterpolationMode.NearestNeighbor).Size);

            // WidthFirst keeps the whole width and pads above and below; HeightFirst cuts the sides.
            Bitmap padded = (Bitmap)image.ReSize(100, 100, ResizeMode.WidthFirst);
            Assert.Equal(0, padded.GetPixel(50, 3).A);
            Assert.Equal(255, padded.GetPixel(3, 50).A);
            // Fitting by height gives about 133 by 100, and the sides are cut off, so even the top
            // row is opaque.
            Bitmap cut = (Bitmap)image.ReSize(100, 100, ResizeMode.HeightFirst);
            Assert.Equal(255, cut.GetPixel(50, 3).A);
            // Crop fills the whole 100 by 100 square with no transparent band.
            Bitmap cropped = (Bitmap)image.Crop(100, 100, InterpolationMode.Bilinear);
            Assert.Equal(new Size(100, 100), cropped.Size);
            Assert.Equal(255, cropped.GetPixel(50, 3).A);
            // A target width of zero throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => image.ReSize(0, 10, ResizeMode.WidthFirst));

            // ReSizeW and ReSizeH keep the 4:3 ratio: 200 wide gives 150 high, and 150 high gives
            // 200 wide. The ResizeMax calls only shrink, so a 500 limit leaves 400 by 300.
            Assert.Equal(new Size(200, 150), image.ReSizeW(200).Size);
            Assert.Equal(new Size(200, 150), image.ReSizeH(150).Size);
            Assert.Equal(new Size(200, 150), image.ResizeMaxW(200).Size);
            Assert.Equal(new Size(400, 300), image.ResizeMaxW(500).Size);
            Assert.Equal(new Size(200, 150), image.ResizeMaxH(150).Size);
            // Even when no resize is needed, a new Image comes back rather than the original.
            Image same = image.ResizeMaxH(300);
            Assert.NotSame(image, same);
            Assert.Equal(new Size(400, 300), same.Size);
        }

        [Fact]
        public void ConvertToIconRefusesNull()
        {
            // The second argument turns the null-argument exception into a null result.
            Assert.Throws<ArgumentNullException>(() => RyImage.ConvertToIcon(null));
            Assert.Null(RyImage.ConvertToIcon(null, true));
        }
    }
}
