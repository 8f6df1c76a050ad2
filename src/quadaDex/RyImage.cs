/*
 * Static helpers for GDI+ images: loading from a web address or a file, saving through a chosen
 * encoder at quality 100, rotating, testing for transparency, stamping image or text watermarks,
 * stretching or cropping to a size, and wrapping a picture as an Icon. Encoder lookup runs from an
 * image type to a MIME string and then to a scan of the installed encoders. Watermarking first
 * scales the mark with ScaleRectangleToFitBounds, then places each copy with
 * CalculateWatermarkPosition. Resizing runs ReSize, which chooses an intermediate size from the
 * ResizeMode, then CropOrFill, which centres the original on that size, then Zoom, which stretches
 * it to the target. The drawing methods return new bitmaps instead of changing their input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Drawing.Drawing2D;

namespace quadaDex
{
    public static class RyImage
    {
        /// <summary>
        /// 创建位图文件编码信息
        /// </summary>
        /// <returns></returns>
        private static EncoderParameters GetEncoderParameters()
        {
            // A fresh parameter set holding a single Quality entry is built for every save; that
            // setting mainly affects JPEG output.
            EncoderParameters encoderParameters;
            EncoderParameter encoderParameter;
            encoderParameters = new EncoderParameters(1);

            // Quality runs from 0 to 100, so this is the top setting.
            encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);

            encoderParameters.Param[0] = encoderParameter;
            return encoderParameters;
        }

        /// <summary>
        /// 获取编码定义
        /// </summary>
        /// <param name="mimeType"></param>
        /// <returns></returns>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            // The MIME comparison is an exact string match, so the first encoder whose MimeType
            // equals the argument wins.
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            // Null is returned when no installed encoder has that MIME type.
            return null;
        }

        private static ImageCodecInfo GetEncoderInfo(sType.ImageType type)
        {
            // Any enum value not listed below keeps this JPEG default.
            string mimeType = "image/jpeg";
            switch (type)
            {
                case sType.ImageType.Bmp: mimeType = "image/bmp"; break;
                case sType.ImageType.Jpeg: mimeType = "image/jpeg"; break;
                case sType.ImageType.Gif: mimeType = "image/gif"; break;
                case sType.ImageType.Tiff: mimeType = "image/tiff"; break;
                case sType.ImageType.Png: mimeType = "image/png"; break;
            }
            return GetEncoderInfo(mimeType);
        }

        public static Image LoadPic(string url)
        {
            // When IndexOfEx reports "http" at position 0, which covers https as well, the address
            // is fetched over the web; anything else is treated as a local path.
            if (url.IndexOfEx("http") == 0)
            {
                Image img = null;
                // A failure in the request, the response or the decoding is swallowed, and img
                // stays null.
                try
                {
                    HttpWebRequest httpReq = (HttpWebRequest)HttpWebRequest.Create(url);

                    HttpWebResponse httpResp = (HttpWebResponse)httpReq.GetResponse();

                    using (Stream stream = httpResp.GetResponseStream())
                    {
                        img = Image.FromStream(stream);

                        stream.Close();
                    }
                }
                catch { }
                // Null here means the download or the decoding failed.
                return img;
            }
            else
            {
                // A path that does not exist returns null without opening anything.
                if (File.Exists(url))
                {
                    try
                    {
                        // The file is read fully into memory and closed, so the returned image is
                        // decoded from a MemoryStream and does not hold the file open.
                        FileStream fs = new System.IO.FileStream(url, FileMode.Open, FileAccess.Read);
                        //设置图像为流数
                        Byte[] byData = new Byte[fs.Length];
                        fs.Read(byData, 0, byData.Length);
                        fs.Close();
                        MemoryStream mStream = new System.IO.MemoryStream(byData);
                        // The MemoryStream is not disposed here; it stays with the image built
                        // from it.
                        return Image.FromStream(mStream);
                    }
                    catch
                    {
                        // A failure while reading or decoding the file gives null, the same result
                        // as a missing file.
                        return null;
                    }
                }
                return null;
            }
        }

        public static void SaveHighQualityImage(this Bitmap m, String path, sType.ImageType type)
        {
            // The encoder comes from the type argument, not from the extension of path.
            m.Save(path, GetEncoderInfo(type), GetEncoderParameters());
        }

        public static void SaveHighQualityImage(this Bitmap m, System.IO.MemoryStream ms, sType.ImageType type)
        {
            // Writes to the caller's stream at the stream's current position; the stream is not
            // rewound afterwards.
            m.Save(ms, GetEncoderInfo(type), GetEncoderParameters());
        }

        public static void SaveHighQualityImage(this Image m, String path, sType.ImageType type)
        {
            m.Save(path, GetEncoderInfo(type), GetEncoderParameters());
        }

        public static bool SaveHighQualityImage(this Bitmap m, String path)
        {
            // The cast selects the Image overload below; without it this call would resolve to
            // this same Bitmap overload and call itself forever.
            return ((Image)m).SaveHighQualityImage(path);
        }
        public static bool SaveHighQualityImage(this Image m, String path)
        {
            // Only these five lowercase extensions are recognised, so ".jpeg", ".tiff" or a path
            // with no extension returns false without writing a file.
            switch (Path.GetExtension(path).ToLower())
            {
                case ".png": m.Save(path, GetEncoderInfo(sType.ImageType.Png), GetEncoderParameters()); break;
                case ".jpg": m.Save(path, GetEncoderInfo(sType.ImageType.Jpeg), GetEncoderParameters()); break;
                case ".bmp": m.Save(path, GetEncoderInfo(sType.ImageType.Bmp), GetEncoderParameters()); break;
                case ".gif": m.Save(path, GetEncoderInfo(sType.ImageType.Gif), GetEncoderParameters()); break;
                case ".tif": m.Save(path, GetEncoderInfo(sType.ImageType.Tiff), GetEncoderParameters()); break;
                default: return false;
            }
            return true;
        }

        /// <summary> 
        /// 将一个位图按照指定的角度进行旋转，超出的部分将会被剪裁，空白处将被填充为黑色。 
        /// </summary> 
        /// <param name="b">要旋转的图像。</param> 
        /// <param name="angle">要进行旋转的角度：[0, 360]。</param> 
        /// <returns></returns> 
        public static Bitmap Rotate(this System.Drawing.Bitmap b, int angle)
        {
            // C# remainder keeps the sign, so 450 becomes 90 while -90 stays -90.
            angle = angle % 360;

            //弧度转换 
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);

            //原图的宽和高 
            int w = b.Width;
            int h = b.Height;
            // W and H are the bounding box of the rotated picture, truncated to whole pixels. For
            // 100x50 at 90°, cos≈0 and sin=1, so W=max(|−50|,|50|)=50 and H=100; at 45° both come
            // out near 106.
            int W = (int)(Math.Max(Math.Abs(w * cos - h * sin), Math.Abs(w * cos + h * sin)));
            int H = (int)(Math.Max(Math.Abs(w * sin - h * cos), Math.Abs(w * sin + h * cos)));

            //目标位图 
            Bitmap dsImage = new Bitmap(W, H);
            // The corners that the rotated picture does not cover keep the new bitmap's initial
            // pixels.
            Graphics g = Graphics.FromImage(dsImage);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            //计算偏移量 
            Point Offset = new Point((W - w) / 2, (H - h) / 2);

            //构造图像显示区域：让图像的中心与窗口的中心点一致 
            Rectangle rect = new Rectangle(Offset.X, Offset.Y, w, h);
            Point center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            // Moving to the centre, rotating and moving back turns the drawing about the centre of
            // rect, which sits at the centre of the canvas.
            g.TranslateTransform(center.X, center.Y);
            // 360 − angle is the same turn as −angle; GDI+ turns positive angles clockwise on
            // screen, so a positive angle turns the picture counterclockwise.
            g.RotateTransform(360 - angle);

            //恢复图像在水平和垂直方向的平移 
            g.TranslateTransform(-center.X, -center.Y);
            g.DrawImage(b, rect);

            //重至绘图的所有变换 
            g.ResetTransform();

            g.Save();
            // The Graphics is disposed by hand because it is not in a using block.
            g.Dispose();

            return dsImage;
        }

        /// <summary>
        /// 是否包含透明像素
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool HasTransparentPixel(this Image i)
        {
            // Copying into a new Bitmap gives a 32-bit ARGB surface, so formats without an alpha
            // channel read as fully opaque.
            using (Bitmap bitmap = new Bitmap(i))
            {
                // The scan goes column by column and stops at the first pixel whose alpha is below
                // 255; an opaque image costs one GetPixel call for every pixel.
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        if (bitmap.GetPixel(x, y).A < 255)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 根据图片尺寸计算水印最大尺寸   这个函数是水印跟随图片尺寸进行适应的
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private static Size ScaleRectangleToFitBounds(Size bounds, Size rect)
        {
            // Only a mark strictly smaller on both axes is returned as it is; a mark equal to the
            // bounds on one axis goes on to the ratio below, which then equals 1.
            if (rect.Width < bounds.Width && rect.Height < bounds.Height)
            {
                return rect;
            }

            // Empty bounds give a zero size, which avoids dividing by zero; DrawWatermark treats a
            // zero size as nothing to draw.
            if (bounds.Width == 0 || bounds.Height == 0)
            {
                return new Size(0, 0);
            }

            // The larger ratio is the axis that overflows more, and dividing by it keeps the
            // aspect ratio. Bounds 800x600 and a mark of 1000x300 give ratios 1.25 and 0.5, so the
            // mark becomes 800x240. The ratio is never below 1 here, so the mark is never
            // enlarged.
            double wRatio = (double)rect.Width / bounds.Width;
            double hRatio = (double)rect.Height / bounds.Height;
            double ratio = Math.Max(wRatio, hRatio);

            return new Size
            {
                Width = (int)(rect.Width / ratio),
                Height = (int)(rect.Height / ratio)
            };
        }

        /// <summary>
        /// 计算水印绘制位置坐标
        /// </summary>
        /// <param name="watermarkPosition"></param>
        /// <param name="imageSize"></param>
        /// <param name="watermarkSize"></param>
        /// <returns></returns>
        private static Point CalculateWatermarkPosition(
            WatermarkPosition watermarkPosition,
            Size imageSize,
            Size watermarkSize)
        {
            // Positions with no case below, FullScreenTile among them, stay at (0,0).
            var pos = default(Point);
            switch (watermarkPosition)
            {
                case WatermarkPosition.TopLeftCorner:
                    pos.X = 0;
                    pos.Y = 0;
                    break;
                case WatermarkPosition.TopCenter:
                    // Halving uses integer division: an 801-wide image and a 200-wide mark give
                    // 400 − 100 = 300.
                    pos.X = (imageSize.Width / 2) - (watermarkSize.Width / 2);
                    pos.Y = 0;
                    break;
                case WatermarkPosition.TopRightCorner:
                    // The right edge sits flush with the image; this is negative only if the mark
                    // is wider than the image.
                    pos.X = imageSize.Width - watermarkSize.Width;
                    pos.Y = 0;
                    break;
                case WatermarkPosition.CenterLeft:
                    pos.X = 0;
                    pos.Y = (imageSize.Height / 2) - (watermarkSize.Height / 2);
                    break;
                case WatermarkPosition.Center:
                    pos.X = (imageSize.Width / 2) - (watermarkSize.Width / 2);
                    pos.Y = (imageSize.Height / 2) - (watermarkSize.Height / 2);
                    break;
                case WatermarkPosition.CenterRight:
                    pos.X = imageSize.Width - watermarkSize.Width;
                    pos.Y = (imageSize.Height / 2) - (watermarkSize.Height / 2);
                    break;
                case WatermarkPosition.BottomLeftCorner:
                    pos.X = 0;
                    pos.Y = imageSize.Height - watermarkSize.Height;
                    break;
                case WatermarkPosition.BottomCenter:
                    pos.X = (imageSize.Width / 2) - (watermarkSize.Width / 2);
                    pos.Y = imageSize.Height - watermarkSize.Height;
                    break;
                case WatermarkPosition.BottomRightCorner:
                    pos.X = imageSize.Width - watermarkSize.Width;
                    pos.Y = imageSize.Height - watermarkSize.Height;
                    break;
            }
            return pos;
        }

        /// <summary>
        /// 给图片添加透明水印 
        /// </summary>
        /// <param name="image">要添加水印的Image对象 </param>
        /// <param name="wmImg">用作水印的Image对象 </param>
        /// <param name="Position">水印位置 </param>
        /// <param name="opacity">指定水印的不透明度，可设置为0.0到1.0之间的值</param>
        /// <returns> </returns>
        public static System.Drawing.Bitmap DrawWatermark(this Image image, Bitmap wmImg, WatermarkPosition Position, float opacity)
        {
            // A single position is wrapped in a list, with zero offsets, and handled by the list
            // overload.
            return image.DrawWatermark(wmImg, new List<WatermarkPosition> { Position }, 0, 0, opacity);
        }

        public static System.Drawing.Bitmap DrawWatermark(this Image image, Bitmap wmImg, WatermarkPosition Position, int offset_x, int offset_y, float opacity)
        {
            // Same wrapping as above, but the caller's offsets are passed through.
            return image.DrawWatermark(wmImg, new List<WatermarkPosition> { Position }, offset_x, offset_y, opacity);
        }

        /// <summary>
        /// 给图片添加透明水印 
        /// </summary>
        /// <param name="image">要添加水印的Image对象 </param>
        /// <param name="wmImg">用作水印的Image对象 </param>
        /// <param name="PositionList">水印位置 </param>
        /// <param name="offset_x">水印横坐标偏移量 </param>
        /// <param name="offset_y">水印纵坐标偏移量 </param>
        /// <param name="opacity">指定水印的不透明度，可设置为0.0到1.0之间的值</param>
        /// <returns> </returns>
        public static System.Drawing.Bitmap DrawWatermark(this Image image, Bitmap wmImg, List<WatermarkPosition> PositionList, int offset_x, int offset_y, float opacity)
        {
            //创建一个与原图相同大小的副本
            var result = new System.Drawing.Bitmap(image);

            //从副本创建Graphics
            using (Graphics g = Graphics.FromImage(result))
            {
                //计算水印图宽高
                Size imgSize = ScaleRectangleToFitBounds(result.Size, wmImg.Size);

                // When the image has no area, the mark scales to zero and the unmarked copy is
                // returned; the using block still disposes g.
                if (imgSize.Width == 0 || imgSize.Height == 0)
                {
                    return result;
                }

                //根据上面的计算值进行缩放wmImg图片Bitmap重绘
                Bitmap tempWmImg = new Bitmap(imgSize.Width, imgSize.Height);

                // Opacity is applied once to this scaled copy, so every placement below reuses the
                // same faded pixels.
                using (Graphics g1 = Graphics.FromImage(tempWmImg))
                {
                    //设置ColorMatrix
                    ColorMatrix cMatrix = new ColorMatrix();
                    // Matrix33 scales alpha and the rest of the matrix stays identity, so 0.5
                    // halves every pixel's alpha; 1.0 leaves the mark unchanged.
                    cMatrix.Matrix33 = opacity;

                    //设置ImageAttributes
                    ImageAttributes iAttributes = new ImageAttributes();
                    iAttributes.SetColorMatrix(cMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    //以获取的缩放大小绘制水印
                    g1.DrawImage(wmImg, new Rectangle(0, 0, tempWmImg.Width, tempWmImg.Height), 0, 0, wmImg.Width, wmImg.Height, GraphicsUnit.Pixel, iAttributes);

                    //释放ImageAttributes
                    iAttributes.Dispose();
                }
                // Positions are drawn in list order; a repeated position draws the faded mark
                // again on top, which makes it more opaque.
                foreach (WatermarkPosition p in PositionList)
                {
                    if (p == WatermarkPosition.FullScreenTile)
                    {
                        // Gap in pixels left between tiles, both across and down.
                        int spacing = 100;//间隔
                        // For a 200x50 mark, 150/√2 ≈ 106.1 and √2·50 ≈ 70.7, so length ≈ 176.8.
                        double length = ((tempWmImg.Width - tempWmImg.Height) / Math.Sqrt(2)) + Math.Sqrt(2) * tempWmImg.Height;//对角线长
                        // With that 200x50 mark the first row starts near 127 − 50 = 77 plus
                        // offset_y, and each row moves down by the mark height plus the gap. Rows
                        // whose bottom edge falls past the image are dropped by the test below.
                        for (int y = (length - tempWmImg.Size.Height).ToInt() - 50 + offset_y; y < (image.Size.Height * 2); y += tempWmImg.Size.Height + spacing)
                        {
                            for (int x = offset_x; x < image.Size.Width; x += tempWmImg.Width + spacing)
                            {
                                // tempY is the row's bottom edge, which serves as the anchor for
                                // the rotated mark.
                                int tempY = y + tempWmImg.Size.Height;
                                // Turned −45° about its anchor, the mark rises up and to the right
                                // by about Width/√2 in each direction. A tile is drawn only if
                                // that span stays inside the image: for a 200-wide mark (≈141.4)
                                // on an 800x600 image, x must be at most about 658 and tempY
                                // between about 141 and 600.
                                if (x + tempWmImg.Width / Math.Sqrt(2) <= image.Size.Width && tempY - tempWmImg.Width / Math.Sqrt(2) >= 0 && tempY - tempWmImg.Width / Math.Sqrt(2) <= image.Size.Height && tempY <= image.Size.Height)
                                {
                                    // The origin moves to the anchor and the axes turn −45°, so
                                    // the mark is drawn at (0,0) in that turned frame.
                                    g.TranslateTransform(x, tempY);
                                    g.RotateTransform(-45);
                                    g.DrawImage(tempWmImg, new Rectangle(new Point(0, 0), tempWmImg.Size), 0, 0, tempWmImg.Width, tempWmImg.Height, GraphicsUnit.Pixel);
                                    g.TranslateTransform(-x, -tempY);
                                    g.RotateTransform(45);
                                    // ResetTransform returns g to the identity before the next
                                    // tile is drawn.
                                    g.ResetTransform();
                                }
                            }
                        }
                    }
                    else
                    {
                        // The placement uses the scaled mark size, and the caller's offsets are
                        // added afterwards.
                        Point p1 = CalculateWatermarkPosition(p, image.Size, imgSize);
                        p1.Offset(offset_x, offset_y);
                        // A placement that would reach past any edge is skipped entirely rather
                        // than clipped; for example, a bottom-right mark with a positive offset_x
                        // is not drawn.
                        if (p1.X >= 0 && p1.Y >= 0 && p1.X <= result.Width - imgSize.Width && p1.Y <= result.Height - imgSize.Height)
                        {
                            //绘制tempWmImg
                            g.DrawImage(tempWmImg, new Rectangle(p1, imgSize), 0, 0, imgSize.Width, imgSize.Height, GraphicsUnit.Pixel);
                        }
                    }
                }
                // Disposed only on this path; the early return above leaves before tempWmImg
                // exists.
                tempWmImg.Dispose();
            }
            return result;
        }

        /// <summary>
        /// 根据指定的宽度和高度，计算出适合文本的字体大小。
        /// </summary>
        /// <param name="text">要计算的文本。</param>
        /// <param name="fontName">字体名称。</param>
        /// <param name="maxTextSize">文本的大小。</param>
        /// <param name="g">GDI+ 画图面。</param>
        /// <returns></returns>
        private static int ComputeMaxFontSize(string text, int angle, string fontName, Size maxTextSize, Graphics g)
        {
            // The size starts at 2 and grows by one until the rotated text box exceeds either
            // limit, then the last size that fit is returned. When even size 2 is too big, or a
            // limit is zero, the result is 1.
            int fontSize = 2;
            while (true)
            {
                using (var f = new Font(fontName, fontSize, FontStyle.Bold))
                {

                    // A new Font is made and disposed for every step, so the cost grows with the
                    // final size.
                    var size = CalculateRotatedRectSize(g.MeasureString(text, f), angle);
                    if ((int)size.Width > maxTextSize.Width ||
                        (int)size.Height > maxTextSize.Height)
                    {
                        return fontSize - 1;
                    }
                }
                fontSize++;
            }
        }

        /// <summary>
        /// 计算旋转矩形的大小
        /// </summary>
        /// <param name="rectSize"></param>
        /// <param name="angleDeg"></param>
        /// <returns></returns>
        private static SizeF CalculateRotatedRectSize(SizeF rectSize, double angleDeg)
        {
            var angleRad = angleDeg * (Math.PI / 180);
            var absSin = Math.Abs(Math.Sin(angleRad));
            var absCos = Math.Abs(Math.Cos(angleRad));
            // Width and height of the box around the rotated rectangle. For 100x20 at 30° (sin
            // 0.5, cos ≈0.866) the box is 20·0.5 + 100·0.866 ≈ 96.6 wide and 20·0.866 + 100·0.5 ≈
            // 67.3 high.
            double width = rectSize.Height * absSin + rectSize.Width * absCos;
            double height = rectSize.Height * absCos + rectSize.Width * absSin;
            return new SizeF((float)width, (float)height);
        }

        public static System.Drawing.Bitmap DrawWatermark(this Image image,
            string wmText, string WatermarkFont, Color TextColor, int TextSize, int TextRotatedDegree, List<WatermarkPosition> PositionList, int x, int y, float opacity)
        {
            var result = new System.Drawing.Bitmap(image);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                var text = wmText;
                var angle = TextRotatedDegree;//倾斜角度

                // TextSize is a percentage of the image: an 800x600 image with TextSize 20 allows
                // a rotated text box of 160x120.
                var maxTextSize = new Size((int)(result.Width * (((double)TextSize) / 100)), (int)(result.Height * (((double)TextSize) / 100)));

                var fontSize = ComputeMaxFontSize(text, angle, WatermarkFont, maxTextSize, g);

                // The font is re-created at the chosen size because the Font used inside
                // ComputeMaxFontSize was disposed there.
                var font = new Font(WatermarkFont, fontSize, FontStyle.Bold);

                var textSize = g.MeasureString(text, font);

                var rectSize = CalculateRotatedRectSize(textSize, angle);

                // A 32-bit ARGB bitmap sized to the rotated box, so everything around the text
                // stays transparent.
                var waterbmp = new Bitmap((int)rectSize.Width, (int)rectSize.Height, PixelFormat.Format32bppArgb);

                using (Graphics gs = Graphics.FromImage(waterbmp))
                {
                    // Opacity becomes the brush's alpha: 0.1 gives 25. Color.FromArgb throws for
                    // an alpha outside 0–255, so opacity must stay within 0 to 1.
                    var brush = new SolidBrush(Color.FromArgb((int)(opacity * 255), TextColor));
                    // Turning about the bitmap's centre and then drawing the text centred on the
                    // origin keeps the rotated text centred in its box.
                    gs.TranslateTransform(rectSize.Width / 2, rectSize.Height / 2);
                    gs.RotateTransform(angle);
                    gs.DrawString(text, font, brush, -textSize.Width / 2, -textSize.Height / 2);
                    gs.ResetTransform();
                    brush.Dispose();
                }

                foreach (WatermarkPosition p in PositionList)
                {
                    //计算绘制位置
                    Point p1 = CalculateWatermarkPosition(p, result.Size, rectSize.ToSize());
                    // No bounds test is made here; the box fits inside the image when TextSize is
                    // at most 100.
                    g.DrawImage(waterbmp, p1); //绘制水印
                }
                //释放资源
                waterbmp.Dispose();
                font.Dispose();
            }

            return result;
        }

        public static System.Drawing.Bitmap DrawWatermark(this Image image,
            string wmText, string WatermarkFont, Color TextColor, int TextSize, int TextRotatedDegree, WatermarkPosition Position, int x, int y, float opacity)
        {
            // A single position is wrapped in a list, and the call is passed through unchanged.
            return image.DrawWatermark(wmText, WatermarkFont, TextColor, TextSize, TextRotatedDegree, new List<WatermarkPosition> { Position }, x, y, opacity);
        }

        public static System.Drawing.Bitmap DrawWatermark(this Image image,
            string wmText, string WatermarkFont, Color TextColor, int TextSize, int TextRotatedDegree, WatermarkPosition Position, float opacity)
        {
            // Zero offsets are passed along with the single position.
            return image.DrawWatermark(wmText, WatermarkFont, TextColor, TextSize, TextRotatedDegree, new List<WatermarkPosition> { Position }, 0, 0, opacity);
        }

        public static System.Drawing.Bitmap DrawWatermark(this Image image,
            string wmText, string WatermarkFont, Color TextColor, int TextSize, float opacity)
        {
            // Defaults: no rotation, bottom-right corner, zero offsets.
            return image.DrawWatermark(wmText, WatermarkFont, TextColor, TextSize, 0, new List<WatermarkPosition> { WatermarkPosition.BottomRightCorner }, 0, 0, opacity);
        }

        public static System.Drawing.Bitmap DrawWatermark(this Image image,
            string wmText, string WatermarkFont, Color TextColor, int TextSize)
        {
            // Same defaults as above, with opacity fixed at 0.1.
            return image.DrawWatermark(wmText, WatermarkFont, TextColor, TextSize, 0, new List<WatermarkPosition> { WatermarkPosition.BottomRightCorner }, 0, 0, 0.1f);
        }


        /// <summary>
        /// 放大缩小图片成指定大小
        /// 直接全部拉伸到指定大小
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static Image Zoom(this Image i, int width, int height, InterpolationMode mode)
        {
            // The whole source is stretched onto width×height without keeping the aspect ratio;
            // Bitmap throws for a non-positive size.
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = mode;
                // Color.Empty has all ARGB parts zero, so any uncovered pixel stays transparent.
                graphics.Clear(Color.Empty);
                graphics.DrawImage(i, new Rectangle(0, 0, width, height), new Rectangle(0, 0, i.Width, i.Height), GraphicsUnit.Pixel);
            }
            return bitmap;
        }

        /// <summary>
        /// 放大缩小图片成指定大小
        /// 直接全部拉伸到指定大小
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Image Zoom(this Image i, int width, int height)
        {
            // Same stretch as above, with HighQualityBicubic fixed as the interpolation mode.
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.Clear(Color.Empty);
                graphics.DrawImage(i, new Rectangle(0, 0, width, height), new Rectangle(0, 0, i.Width, i.Height), GraphicsUnit.Pixel);
            }
            return bitmap;
        }

        /// <summary>
        /// 获取指定大小的图片的起始点坐标
        /// </summary>
        /// <param name="oldLength"></param>
        /// <param name="newLength"></param>
        /// <returns></returns>
        private static int GetSrc(int oldLength, int newLength)
        {
            // Half the size difference, used as the start of a centred source rectangle. Going
            // from 400 to 300 gives 50, which trims 50 from each side; going from 300 to 400 gives
            // −50, which leaves a 50-pixel margin on each side.
            return (oldLength - newLength).FloatDivision(2).ToInt();
        }

        /// <summary>
        /// The mode picks which side of the original ReSize keeps. With crop set, a wider-or-equal
        /// original keeps its height, so the intermediate is narrower and the sides are trimmed;
        /// without crop the choice flips, so the intermediate is larger and margins are added
        /// instead.
        /// </summary>
        private static ResizeMode GetMode(int oldWidth, int oldHeight, int newWidth, int newHeight, bool crop)
        {
            float OldRatio = (float)oldWidth / oldHeight;//原图长宽比
            float NewRatio = (float)newWidth / newHeight;//新图长宽比
            if (crop)//剪裁?
            {
                // For example, 400x300 (ratio 1.33) cropped to 100x100 (ratio 1) gets HeightFirst,
                // a 300x300 intermediate and 50 pixels trimmed from each side.
                if (OldRatio >= NewRatio)//原图长度大于新图长度
                {
                    return ResizeMode.HeightFirst;//高度优先
                }
                else
                {
                    return ResizeMode.WidthFirst;
                }
            }
            else
            {
                if (OldRatio <= NewRatio)
                {
                    return ResizeMode.HeightFirst;
                }
                else
                {
                    return ResizeMode.WidthFirst;
                }
            }
        }

        private static Image CropOrFill(this Image image, int width, int height, Color background, InterpolationMode mode)
        {
            // The new bitmap is the intermediate size, not the final one; ReSize stretches it
            // afterwards.
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = mode;
                //计算图片起始坐标
                int src_x = GetSrc(image.Width, width);
                int src_y = GetSrc(image.Height, height);
                // Clearing first is what fills the margins when the source rectangle starts before
                // the image.
                graphics.Clear(background);
                // Source and destination are both width×height, so pixels are copied 1:1 from a
                // centred window of the original.
                graphics.DrawImage(image, new Rectangle(0, 0, width, height), src_x, src_y, width, height, GraphicsUnit.Pixel);
            }
            return bitmap;
        }

        /// <summary>
        /// 设置图片的长宽，剪裁超出位置
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="interpolationMode"></param>
        /// <returns></returns>
        public static Image Crop(this Image i, int width, int height, InterpolationMode interpolationMode)
        {
            // GetMode is called with crop set, so the result fills the whole target and the
            // overflow is trimmed, never padded.
            return i.ReSize(width, height, Color.Transparent, GetMode(i.Width, i.Height, width, height, true), interpolationMode);
        }

        /// <summary>
        /// 保持纵横比缩放图片
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        //把图片宽度变为传入的长度 高度自适应
        public static Image ReSizeW(this Image i, int width)
        {
            // The height keeps the aspect ratio: 400x300 at width 200 gives 150. Because the
            // ratios then match, ReSize normally takes its plain Zoom path.
            return i.ReSize(width, ((float)width / i.Width * i.Height).ToInt(), ResizeMode.WidthFirst);
        }
        //限制最大宽度 如果图片超过宽度将等比 如果比设置的尺寸小就保持原样
        public static Image ResizeMaxW(this Image i, int maxWidth)
        {
            if (i.Width > maxWidth)
            {
                // Only an image wider than the limit is scaled down.
                return i.ReSizeW(maxWidth);
            }
            else
            {
                // The clone means the caller always gets a separate image to dispose, even when
                // nothing changes.
                return i.Clone() as Image;
            }
        }
        //限制最大高度 如果图片超过高度将等比 如果比设置的尺寸小就保持原样
        public static Image ResizeMaxH(this Image i, int maxHeight)
        {
            if (i.Height > maxHeight)
            {
                return i.ReSizeH(maxHeight);
            }
            else
            {
                // Same as above: an image within the limit comes back as a separate clone.
                return i.Clone() as Image;
            }
        }
        //把图片高度变为传入的高度 宽度自适应
        public static Image ReSizeH(this Image i, int height)
        {
            // The width follows the aspect ratio: 400x300 at height 150 gives 200. WidthFirst only
            // matters if rounding makes the ratios differ.
            return i.ReSize(((float)height / i.Height * i.Width).ToInt(), height, ResizeMode.WidthFirst);
        }



        /// <summary>
        /// 设置图片的长宽
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="resizeMode"></param>
        /// <returns></returns>
        public static Image ReSize(this Image i, int width, int height, ResizeMode resizeMode)
        {
            // Uses a transparent background for any margins.
            return i.ReSize(width, height, Color.Transparent, resizeMode);
        }

        /// <summary>
        /// 设置图片的长宽
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="background"></param>
        /// <param name="resizeMode"></param>
        /// <returns></returns>
        public static Image ReSize(this Image i, int width, int height, Color background, ResizeMode resizeMode)
        {
            // Uses HighQualityBilinear as the default interpolation mode.
            return i.ReSize(width, height, background, resizeMode, InterpolationMode.HighQualityBilinear);
        }

        /// <summary>
        /// 设置图片的长宽
        /// </summary>
        /// <param name="i"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="background"></param>
        /// <param name="resizeMode"></param>
        /// <param name="interpolationMode"></param>
        /// <returns></returns>
        public static Image ReSize(this Image i, int width, int height, Color background, ResizeMode resizeMode, InterpolationMode interpolationMode)
        {
            // Non-positive sizes are rejected before any bitmap is made.
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException("新的图片尺寸的宽和高必须大于零");
            }
            // Same size returns a clone rather than redrawing the image.
            if (i.Width == width && i.Height == height)
            {
                return i.Clone() as Image;
            }
            float OldRatio = i.Width.FloatDivision(i.Height);//原图长宽比
            float NewRatio = width.FloatDivision(height);//新图长宽比

            // An exact float match goes straight to Zoom, which uses HighQualityBicubic and
            // ignores both interpolationMode and background. For example, 400x300 to 200x150 takes
            // this path.
            if (OldRatio == NewRatio)//如果已经是等比缩放，方法结束
            {
                return i.Zoom(width, height);
            }
            Size NewSize = new Size();
            // scale equals the target width/height ratio.
            float scale = width.FloatDivision(height);
            if (resizeMode == ResizeMode.WidthFirst)
            {
                NewSize.Width = i.Width;
                // WidthFirst keeps the original width: 400x300 to 100x100 gives a 400x400
                // intermediate, so CropOrFill adds 50-pixel background bands at top and bottom.
                NewSize.Height = (i.Width / scale).ToInt();
            }

            else
            {
                NewSize.Height = i.Height;
                // HeightFirst keeps the original height: 400x300 to 100x100 gives 300x300 with 50
                // pixels trimmed from each side.
                NewSize.Width = (i.Height * scale).ToInt();
            }
            // The intermediate is disposed once Zoom has drawn it into a new bitmap.
            using (Image intermediate = i.CropOrFill(NewSize.Width, NewSize.Height, background, interpolationMode))
            {
                return intermediate.Zoom(width, height, interpolationMode);
            }

        }

        /// <summary>
        /// 图片转Icon
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static Icon ConvertToIcon(Image image, bool nullTonull = false)
        {
            if (image == null)
            {
                // Null returns null only when nullTonull is set; otherwise it throws.
                if (nullTonull) return null;
                throw new ArgumentNullException("image");
            }
            using (MemoryStream inputMemoryStream = new MemoryStream()) // input stream
            {
                using (MemoryStream outputMemoryStream = new MemoryStream())
                {
                    // The whole picture is stored as PNG bytes, which become the single entry of
                    // the ICO file.
                    image.Save(inputMemoryStream, ImageFormat.Png);
                    using (BinaryWriter writer = new BinaryWriter(outputMemoryStream))
                    {
                        writer.Write((short)0);   // 0 : reserved
                        writer.Write((short)1);   // 1: image type (icon)  
                        writer.Write((short)1);   // number of images
                        // ICO stores each dimension in one byte, so the cast keeps the low 8 bits;
                        // 256 becomes 0, which ICO reads as 256.
                        writer.Write((byte)image.Width);   // width
                        writer.Write((byte)image.Height);   // height
                        writer.Write((byte)0);   // no pallete
                        writer.Write((byte)0);   // reserved
                        writer.Write((short)0);   // no color planes
                        writer.Write((short)32);   // 32 bpp
                        writer.Write((int)inputMemoryStream.Length); // image length
                        // The image data starts at offset 22: a 6-byte header plus one 16-byte
                        // directory entry.
                        writer.Write(22);   // image start
                        writer.Write(inputMemoryStream.ToArray());
                        writer.Flush();
                        // The stream is rewound because Icon reads from the current position. The
                        // Icon is built before the using blocks dispose both streams.
                        writer.Seek(0, SeekOrigin.Begin);
                        return new Icon(outputMemoryStream);
                    }
                }
            }

        }


    }
}
