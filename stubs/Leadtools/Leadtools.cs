// Stand-in for the LEADTOOLS imaging API, which no registry serves here: only the members that src/ calls,
// doing the image work with SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Leadtools
{
    public class RasterImage : IDisposable
    {
        internal SKBitmap Bitmap;

        internal RasterImage(SKBitmap bitmap) => Bitmap = bitmap;

        public int Width => Bitmap.Width;
        public int Height => Bitmap.Height;
        public int BitsPerPixel => Bitmap.BytesPerPixel * 8;

        internal void Replace(SKBitmap bitmap)
        {
            Bitmap.Dispose();
            Bitmap = bitmap;
        }

        public void Dispose() => Bitmap.Dispose();
    }
}

namespace Leadtools.Codecs
{
    public enum RasterImageFormat { Jpeg }

    public class RasterCodecs : IDisposable
    {
        public static void Startup() { }
        public static void Shutdown() { }

        public RasterImage Load(Stream stream) =>
            new RasterImage(SKBitmap.Decode(stream) ?? throw new InvalidDataException("Not a picture."));

        public RasterImage Load(string fileName)
        {
            using FileStream stream = File.OpenRead(fileName);
            return Load(stream);
        }

        /// <summary>
        /// Always writes a JPEG at quality 90 and ignores the format and bitsPerPixel it is given,
        /// unlike LEADTOOLS, which saves in the requested format and bit depth.
        /// </summary>
        public void Save(RasterImage image, string fileName, RasterImageFormat format, int bitsPerPixel)
        {
            using SKData data = image.Bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
            File.WriteAllBytes(fileName, data.ToArray());
        }

        public void Dispose() { }
    }
}

namespace Leadtools.ImageProcessing
{
    public enum RasterSizeFlags { Bicubic }
    public enum RotateCommandFlags { None, Resize }

    public class RotateCommand
    {
        /// <summary>Clockwise, in hundredths of a degree.</summary>
        public int Angle { get; set; }
        /// <summary>Without Resize the picture keeps its size, so a turned one is cropped and padded.</summary>
        public RotateCommandFlags Flags { get; set; }

        public void Run(RasterImage image)
        {
            double radians = Angle / 100.0 * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            bool resize = Flags == RotateCommandFlags.Resize;
            int width = resize ? (int)Math.Round(image.Width * cos + image.Height * sin) : image.Width;
            int height = resize ? (int)Math.Round(image.Width * sin + image.Height * cos) : image.Height;
            SKBitmap turned = new SKBitmap(width, height);
            using (SKCanvas canvas = new SKCanvas(turned))
            {
                canvas.Clear(SKColors.White);
                canvas.Translate(width / 2f, height / 2f);
                canvas.RotateDegrees(Angle / 100f);
                canvas.DrawBitmap(image.Bitmap, -image.Width / 2f, -image.Height / 2f);
            }
            image.Replace(turned);
        }
    }

    public class SizeCommand
    {
        readonly int width, height;

        /// <summary>Bicubic is the only flag there is, so the picture is always resampled bicubically.</summary>
        public SizeCommand(int width, int height, RasterSizeFlags flags)
        {
            this.width = width;
            this.height = height;
        }

        public void Run(RasterImage image) =>
            image.Replace(image.Bitmap.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKCubicResampler.Mitchell)));
    }
}
