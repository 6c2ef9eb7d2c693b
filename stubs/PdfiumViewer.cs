// Stand-in for PdfiumViewer, which NuGet does not serve: the members SendPDFToPrinter calls. The
// rendering is handed to the PDFium library of the package bblanchon.PDFium.Linux (libpdfium.so,
// copied beside this assembly for the machine's own architecture).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private const string Pdfium = "pdfium";
        private IntPtr _document;

        [DllImport(Pdfium)] private static extern void FPDF_InitLibrary();
        [DllImport(Pdfium)] private static extern IntPtr FPDF_LoadDocument([MarshalAs(UnmanagedType.LPStr)] string path, string password);
        [DllImport(Pdfium)] private static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Pdfium)] private static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport(Pdfium)] private static extern int FPDF_GetPageSizeByIndex(IntPtr document, int index, out double width, out double height);
        [DllImport(Pdfium)] private static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport(Pdfium)] private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Pdfium)] private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr buffer, int stride);
        [DllImport(Pdfium)] private static extern void FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, ulong color);
        [DllImport(Pdfium)] private static extern void FPDFBitmap_Destroy(IntPtr bitmap);
        [DllImport(Pdfium)] private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int left, int top, int width, int height, int rotate, int flags);

        static PdfDocument()
        {
            FPDF_InitLibrary();
        }

        private PdfDocument(IntPtr document)
        {
            _document = document;
            for (var i = 0; i < FPDF_GetPageCount(document); i++)
            {
                FPDF_GetPageSizeByIndex(document, i, out var width, out var height);
                PageSizes.Add(new SizeF((float)width, (float)height));
            }
        }

        /// <summary>
        /// The size of each page in points.
        /// </summary>
        public IList<SizeF> PageSizes { get; } = new List<SizeF>();

        public static PdfDocument Load(string path)
        {
            var document = FPDF_LoadDocument(path, null);
            if (document == IntPtr.Zero)
                throw new Exception($"Não foi possível abrir o PDF [{path}].");
            return new PdfDocument(document);
        }

        /// <summary>
        /// A document that prints every page, shrunk to fit within the margins.
        /// </summary>
        public PrintDocument CreatePrintDocument()
        {
            var document = new PrintDocument();
            var next = 0;
            document.BeginPrint += (sender, e) => next = 0;
            document.PrintPage += (sender, e) =>
            {
                using (var image = Render(next, 200))
                {
                    // Mono's libgdiplus misplaces and misscales images on a printer page; this
                    // scale draws them where they belong.
                    if (Type.GetType("Mono.Runtime") != null)
                        e.Graphics.ScaleTransform(0.72f, 0.72f);
                    var bounds = e.MarginBounds;
                    var scale = Math.Min(bounds.Width / (float)image.Width, bounds.Height / (float)image.Height);
                    e.Graphics.DrawImage(image, bounds.Left, bounds.Top, image.Width * scale, image.Height * scale);
                }
                e.HasMorePages = ++next < PageSizes.Count;
            };
            return document;
        }

        /// <summary>
        /// The page drawn on white at that many dots per inch.
        /// </summary>
        private Bitmap Render(int index, int dpi)
        {
            var width = (int)(PageSizes[index].Width / 72 * dpi);
            var height = (int)(PageSizes[index].Height / 72 * dpi);
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, image.PixelFormat);
            var page = FPDF_LoadPage(_document, index);
            // Format 4 is BGRA, the layout of Format32bppArgb in memory.
            var bitmap = FPDFBitmap_CreateEx(width, height, 4, data.Scan0, data.Stride);
            FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
            // 0x01 draws annotations, 0x800 renders for printing.
            FPDF_RenderPageBitmap(bitmap, page, 0, 0, width, height, 0, 0x801);
            FPDFBitmap_Destroy(bitmap);
            FPDF_ClosePage(page);
            image.UnlockBits(data);
            return image;
        }

        public void Dispose()
        {
            if (_document != IntPtr.Zero)
                FPDF_CloseDocument(_document);
            _document = IntPtr.Zero;
        }
    }
}
