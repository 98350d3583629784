// Stand-in for a TWAIN scanner, which this machine does not have: the virtual sources that the
// Vintasoft.Twain and EZTwain stand-ins both drive. Their sheets are the image files, in name
// order, of the folder named by SCANHOST_PAGES (duplex: two images a sheet); without it one blank
// sheet lies on the glass. A scan renders each page at the set size, resolution and colour type.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using BitMiracle.LibTiff.Classic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace VirtualTwain
{
    public class VirtualSource
    {
        /// <summary>
        /// TWAIN page-size codes of the sizes the sources offer, with their names and sizes in inches.
        /// </summary>
        public static readonly Dictionary<int, Tuple<string, float, float>> Sizes = new Dictionary<int, Tuple<string, float, float>>
        {
            { 1, Tuple.Create("A4", 8.27f, 11.69f) },
            { 3, Tuple.Create("USLetter", 8.5f, 11f) },
            { 4, Tuple.Create("USLegal", 8.5f, 14f) },
            { 5, Tuple.Create("A5", 5.83f, 8.27f) },
            { 11, Tuple.Create("A3", 11.69f, 16.54f) }
        };

        private static readonly Dictionary<string, ImageFormat> Formats = new Dictionary<string, ImageFormat>
        {
            { ".bmp", ImageFormat.Bmp }, { ".jpg", ImageFormat.Jpeg }, { ".jpeg", ImageFormat.Jpeg }, { ".png", ImageFormat.Png }
        };

        public string Name;
        public bool CanDuplex;
        public float[] Resolutions;
        public int[] PageSizes;
        public string[] ColorTypes = { "BW", "Gray", "Color" };
        public string[] Sources;
        public int[] Rotations = { 0, 90, 180, 270 };

        /// <summary>
        /// Threshold, contrast, brightness and JPEG quality: minimum, maximum, step and default.
        /// </summary>
        public Dictionary<string, int[]> Ranges;

        // The settings as last set, where they can be read back; a scan uses them.
        public float Resolution = 100, Width = 8.5f, Height = 11f;
        public string ColorType = "Color", Source = "Flatbed", TransferType = "Native";
        /// <summary>
        /// Duplex, Deskew, Crop and ShowUI here, like Contrast and Brightness below, are only
        /// stored to be read back, and no page changes with them. A TWAIN source that supports them
        /// scans both sides, straightens and crops pages, shows its own dialog and adjusts contrast
        /// and brightness.
        /// </summary>
        public bool Duplex, Deskew, Crop, Invert, ShowUI, Config;
        public int PageSize, Threshold = 128, Contrast, Brightness, Rotation, JpegQuality = 75;
        private Queue<string> sheets;

        public static List<T> Create<T>() where T : VirtualSource, new()
        {
            return new List<T>
            {
                new T { Name = "Virtual Flatbed", Resolutions = new float[] { 75, 150, 300, 600 }, PageSizes = new[] { 1, 3, 5 }, Sources = new[] { "Flatbed" },
                        Ranges = new Dictionary<string, int[]> { { "Threshold", new[] { 0, 255, 1, 128 } }, { "Contrast", new[] { -100, 100, 1, 0 } }, { "Brightness", new[] { -100, 100, 1, 0 } }, { "JpegQuality", new[] { 1, 100, 1, 75 } } } },
                new T { Name = "Virtual Feeder", CanDuplex = true, Resolutions = new float[] { 100, 200, 300 }, PageSizes = new[] { 1, 3, 4, 11 }, Sources = new[] { "Flatbed", "Feeder" },
                        Ranges = new Dictionary<string, int[]> { { "Threshold", new[] { 0, 255, 1, 128 } }, { "Contrast", new[] { -1000, 1000, 10, 0 } }, { "Brightness", new[] { -1000, 1000, 10, 0 } }, { "JpegQuality", new[] { 1, 100, 1, 75 } } } }
            };
        }

        public void SetPageSize(int code)
        {
            PageSize = code;
            Width = Sizes[code].Item2;
            Height = Sizes[code].Item3;
        }

        /// <summary>
        /// The next page: from the glass one sheet a scan, from the feeder every sheet; null when
        /// there is none left.
        /// </summary>
        public Bitmap NextPage()
        {
            if (sheets == null)
            {
                string folder = Environment.GetEnvironmentVariable("SCANHOST_PAGES");
                IEnumerable<string> files = string.IsNullOrEmpty(folder) ? (IEnumerable<string>)new string[] { null }
                    : Directory.GetFiles(folder).Where(f => Regex.IsMatch(f, @"\.(bmp|gif|jpe?g|png|tiff?)$", RegexOptions.IgnoreCase)).OrderBy(f => f, StringComparer.Ordinal);
                sheets = new Queue<string>((Source == "Feeder") ? files : files.Take(1));
            }
            if (sheets.Count == 0)
            {
                sheets = null;
                return null;
            }
            return Render(sheets.Dequeue());
        }

        private Bitmap Render(string file)
        {
            Bitmap page = new Bitmap((int)Math.Round(Width * Resolution), (int)Math.Round(Height * Resolution), PixelFormat.Format24bppRgb);
            page.SetResolution(Resolution, Resolution);
            using (Graphics graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                if (file != null)
                {
                    using (Image image = Image.FromFile(file))
                    {
                        graphics.DrawImage(image, 0, 0, page.Width, page.Height);
                    }
                }
            }
            ForEachPixel(page, (bytes, i) =>
            {
                int gray = (bytes[i] * 114 + bytes[i + 1] * 587 + bytes[i + 2] * 299) / 1000;
                for (int c = 0; c < 3; c++)
                {
                    // Black-and-white and gray pages stay 24-bit RGB here, with three equal
                    // channels; a TWAIN source sends black and white at one bit per pixel.
                    int value = (ColorType == "Color") ? bytes[i + c] : (ColorType == "Gray") ? gray : (gray < Threshold) ? 0 : 255;
                    bytes[i + c] = (byte)(Invert ? 255 - value : value);
                }
            });
            page.RotateFlip((RotateFlipType)(Rotation / 90 % 4));
            return page;
        }

        /// <summary>
        /// A page is blank when at most the given percent of its pixels are dark.
        /// </summary>
        public static bool IsBlank(Bitmap page, int percent)
        {
            int dark = 0;
            ForEachPixel(page, (bytes, i) => dark += (bytes[i] + bytes[i + 1] + bytes[i + 2] < 384) ? 1 : 0);
            return dark * 100.0 / (page.Width * page.Height) <= percent;
        }

        private static void ForEachPixel(Bitmap page, Action<byte[], int> visit)
        {
            BitmapData data = page.LockBits(new Rectangle(Point.Empty, page.Size), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte[] bytes = new byte[data.Stride * page.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            for (int y = 0; y < page.Height; y++)
            {
                for (int i = y * data.Stride; i < y * data.Stride + page.Width * 3; i += 3)
                {
                    visit(bytes, i);
                }
            }
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            page.UnlockBits(data);
        }

        /// <summary>
        /// Writes the pages in the format that the file's extension names; only PDF and TIFF hold
        /// more than one.
        /// </summary>
        public void Save(List<Bitmap> pages, string file)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".pdf")
            {
                PdfDocument document = new PdfDocument();
                foreach (Bitmap page in pages)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromInch(page.Width / page.HorizontalResolution);
                    pdfPage.Height = XUnit.FromInch(page.Height / page.VerticalResolution);
                    MemoryStream stream = new MemoryStream();
                    page.Save(stream, ImageFormat.Png);
                    using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        graphics.DrawImage(XImage.FromStream(stream), 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                    }
                }
                document.Save(file);
            }
            else if (extension == ".tif" || extension == ".tiff")
            {
                using (Tiff tiff = Tiff.Open(file, "w"))
                {
                    foreach (Bitmap page in pages)
                    {
                        tiff.SetField(TiffTag.IMAGEWIDTH, page.Width);
                        tiff.SetField(TiffTag.IMAGELENGTH, page.Height);
                        tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                        tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                        tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                        tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
                        tiff.SetField(TiffTag.XRESOLUTION, page.HorizontalResolution);
                        tiff.SetField(TiffTag.YRESOLUTION, page.VerticalResolution);
                        tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                        tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                        byte[] row = new byte[page.Width * 3];
                        int pixel = 0;
                        ForEachPixel(page, (bytes, i) =>
                        {
                            int x = pixel++ % page.Width * 3;
                            row[x] = bytes[i + 2];
                            row[x + 1] = bytes[i + 1];
                            row[x + 2] = bytes[i];
                            if (x == row.Length - 3)
                            {
                                tiff.WriteScanline(row, pixel / page.Width - 1);
                            }
                        });
                        tiff.WriteDirectory();
                    }
                }
            }
            else if (!Formats.ContainsKey(extension))
            {
                throw new NotSupportedException("Unsupported file type: " + extension);
            }
            else if (pages.Count > 1)
            {
                throw new NotSupportedException(extension + " files hold one page");
            }
            else
            {
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)JpegQuality);
                pages[0].Save(file, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == Formats[extension].Guid), parameters);
            }
        }
    }
}
