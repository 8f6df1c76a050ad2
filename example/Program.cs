using System;
using System.Drawing;
using quadaDex;

namespace quadaDex.Example
{
    /// <summary>
    /// Makes a 200-pixel-wide copy of an image with a text watermark, then compares two versions.
    /// Usage: quadaDex.Example.exe in.png out.png oldVersion newVersion
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: quadaDex.Example.exe <image> <copy.png|.jpg|.bmp> <old version> <new version>");
                return 2;
            }
            using (Image image = RyImage.LoadPic(args[0]))
            {
                if (image == null)
                {
                    Console.WriteLine("cannot read " + args[0]);
                    return 1;
                }
                using (Image small = image.ReSizeW(200))
                using (Bitmap marked = small.DrawWatermark("quadaDex", "DejaVu Sans", Color.White, 40, 0.8f))
                {
                    if (!marked.SaveHighQualityImage(args[1]))
                    {
                        Console.WriteLine("unknown image type: " + args[1]);
                        return 1;
                    }
                    Console.WriteLine("wrote " + args[1] + " (" + marked.Width + "x" + marked.Height + ")");
                }
            }
            int cmp = WelmeVel.CompareVer(args[2], args[3]);
            Console.WriteLine("CompareVer(" + args[2] + ", " + args[3] + ") = " + cmp
                + (cmp == 1 ? " (newer)" : cmp == -1 ? " (older)" : cmp == 0 ? " (same)" : " (bad format)"));
            return 0;
        }
    }
}
