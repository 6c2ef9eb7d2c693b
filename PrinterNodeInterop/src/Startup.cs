/*
 * Exposes printer operations to a host as Func<object, Task<object>> delegates that read named
 * properties from a loosely typed input object. Startup builds one Printer, which takes a snapshot
 * of the installed printer names when it is constructed, and Invoke hands back its methods in an
 * InteropStructure. Printing goes three ways: DANFE reports through DanfeInterop, files through
 * the shell print verb or PdfiumViewer, and plain text drawn onto a PrintDocument. PrintDANFE,
 * SendPDFToPrinter and StringToPrinter return an empty string on success and a message otherwise.
 * SendToPrinter and PrinterExists return booleans.
 */
using System.Threading.Tasks;
using System;
using System.Threading;
using System.Drawing.Printing;
using System.Diagnostics;
using PdfiumViewer;
using System.Collections.Generic;
using System.Linq;
using InteropTools;

namespace PrinterNodeInterop
{
    public class Startup
    {
        public Printer PrinterInterop { get; set; }

        /// <summary>
        /// The single Printer, and so its printer list, lives as long as this Startup.
        /// </summary>
        public Startup()
        {
            PrinterInterop = new Printer();
        }

        /// <summary>
        /// The input is ignored; each call returns a new structure whose delegates are all bound to
        /// the same Printer instance.
        /// </summary>
        public async Task<object> Invoke(object input)
        {
            return await Task.FromResult(
                new InteropStructure()
                {
                    SendToPrinter = PrinterInterop.SendToPrinter,
                    StringToPrinter = PrinterInterop.StringToPrinter,
                    PrintDANFE = PrinterInterop.PrintDANFE,
                    PrinterExists = PrinterInterop.PrinterExists,
                    SendPDFToPrinter = PrinterInterop.SendPDFToPrinter,
                    GenerateGuid = PrinterInterop.GenerateGuid,
                });
        }
    }

    public struct InteropStructure
    {
        public Func<object, Task<object>> SendToPrinter { get; set; }

        public Func<object, Task<object>> StringToPrinter { get; set; }

        public Func<object, Task<object>> PrintDANFE { get; set; }

        public Func<object, Task<object>> PrinterExists { get; set; }

        public Func<object, Task<object>> SendPDFToPrinter { get; set; }

        public Func<object, Task<object>> GenerateGuid { get; set; }
    }

    public class Printer
    {
        /// <summary>
        /// Holds installed printer names keyed from 1 in enumeration order. It is filled only in
        /// the constructor, so IsAvailablePrinter does not know a printer installed later until a
        /// new Printer is built.
        /// </summary>
        Dictionary<int, string> _printers = new Dictionary<int, string>();

        public Printer()
        {
            var i = 0;
            foreach (var printer in PrinterSettings.InstalledPrinters)
            {
                i++;
                this._printers.Add(i, printer.ToString());
            }
        }

        public async Task<object> PrintDANFE(object input)
        {
            var danfeInterop = new DanfeInterop();
            string printerName = input.GetPropValue("printerName");
            var errorMsg = "";

            // Only a name found in the snapshot goes on to DanfeInterop, so the DANFE path never
            // runs with a blank printer name.
            if (IsAvailablePrinter(printerName))
            {
                // docType is parsed before DanfeInterop's try block, so a non-numeric value throws
                // out of this method instead of producing an error message.
                var result = await danfeInterop.PrintDANFE
                       (
                           printerName,
                           int.Parse(input.GetPropValue("docType")), // 0- NFCe, 1- CFe SAT, 2- NFCe Cancel, 3- CFe SAT Cancel
                           input.GetPropValue("xml"), // Documento XML gerado
                           input.GetPropValue("cStat"), // Status da sefaz, M9999 -> contingência
                           input.GetPropValue("authUrl"), // Url para exibir no QRCode em caso de contingência, a consulta na URL deve deve retornar o XML
                           input.GetPropValue("cancelUrl"), // Url para exibir no QRCode em caso de cancelamento, a consulta na URL deve retronar o XML
                           input.GetPropValue("mensagem"),
                           input.GetPropValue("margins"),
                           input.GetPropValue("impDestConsumidor")
                       );

                if (!result)
                {
                    errorMsg = "Problemas encontrados ao enviar impressão para [" + printerName + "].";
                }
                
            }
            else
            {
                errorMsg = "Impressora [" + printerName + "] não localizada.";
            }

            // An empty string means the report was sent; any other text is a message for the
            // caller.
            return errorMsg;
        }
        /// <summary>
        /// Prints a file through the shell "print" verb, so the application associated with the
        /// file type does the printing; no printer name is read from the input. Once that
        /// application goes idle it gets three seconds, then it is asked to close its main window
        /// and is killed if that request cannot be sent. Returns true when this sequence finishes
        /// and false on any exception, such as a process with no message loop for WaitForInputIdle.
        /// </summary>
        public async Task<object> SendToPrinter(object input)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var info = new ProcessStartInfo();
                    info.Verb = "print";
                    info.FileName = input.GetPropValue("filePath");
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.CreateNoWindow = true;

                    using Process p = new Process();
                    p.StartInfo = info;
                    p.Start();

                    p.WaitForInputIdle();
                    Thread.Sleep(3000);
                    if (!p.CloseMainWindow())
                        p.Kill();

                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(new Exception("Exception Occured While Printing", ex));
                }

                return false;
            });
        }

        public async Task<object> GenerateGuid(object input)
        {
            // Ignores the input and returns a new GUID in its default 36-character hyphenated
            // form.
            return await Task.Run(() => Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Unlike PrintDANFE and StringToPrinter, this does not check the printer name against the
        /// snapshot. Any failure, including one raised while printing, comes back as the exception
        /// message, and an empty string means success.
        /// </summary>
        public async Task<object> SendPDFToPrinter(object input)
        {
            return await Task.Run(() =>
            {
                var excMsg = "";
                try
                {
                    string filePath = input.GetPropValue("filePath");
                    string printerName = input.GetPropValue("printerName");
                    using (var document = PdfiumViewer.PdfDocument.Load(filePath))
                    {
                        using (var printDocument = document.CreatePrintDocument())
                        {
                            printDocument.PrinterSettings.PrinterName = printerName;
                            // With OriginAtMargins on and zero margins, drawing starts at the
                            // page's top-left corner.
                            printDocument.OriginAtMargins = true;
                            
                            printDocument.PrinterSettings.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                            printDocument.DefaultPageSettings.Landscape = false;
                            printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                            // PaperSize takes hundredths of an inch, so width 295 is 2.95 in,
                            // about 75 mm. The height is the first page's height times 1.3,
                            // rounded, so a page 600 high gives 780.
                            printDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", 295, (int)Math.Round((document.PageSizes[0].Height * 1.3)));
                            printDocument.Print();
                        }
                    }
                    return excMsg;
                }
                catch (Exception ex)
                {
                    excMsg = ex.Message;
                    Console.WriteLine(new Exception("Exception Occured While Printing", ex));
                }

                return excMsg;
            });
        }

        private bool IsAvailablePrinter(string printerName)
        {
            // Exact, case-sensitive match against the snapshot taken in the constructor; a null or
            // blank name is never available.
            return !string.IsNullOrWhiteSpace(printerName) && _printers.Values.Contains(printerName);
        }

        public async Task<object> PrinterExists(object input)
        {
            return await Task.Run(() =>
            {
                string printerName = input.GetPropValue("printerName");
                return IsAvailablePrinter(printerName);
            });
        }

        /// <summary>
        /// Draws the whole string in 8-point Courier New on a single page, because the handler
        /// never sets HasMorePages. The text is laid out inside the printable-area rectangle, and
        /// any text that does not fit is clipped.
        /// </summary>
        public async Task<object> StringToPrinter(object input)
        {
            return await Task.Run(() =>
            {
                // String that will be printed
                string sValue = input.GetPropValue("value");
                string printerName = input.GetPropValue("printerName");
                string result = "";

                if (IsAvailablePrinter(printerName)) // Impressora encontrada
                {
                    var pDoc = new PrintDocument();
                    pDoc.PrintController = new StandardPrintController();

                    pDoc.PrintPage += new PrintPageEventHandler((sender1, e1) =>
                    {
                        // The font and brush are created and disposed on each page-print event.
                        using var font = new System.Drawing.Font("Courier New", 8);
                        using var brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                        e1.Graphics.DrawString
                        (
                            sValue,
                            font,
                            brush,
                            new System.Drawing.RectangleF(0, 0, pDoc.DefaultPageSettings.PrintableArea.Width, pDoc.DefaultPageSettings.PrintableArea.Height)
                        );
                    });
                    if (!string.IsNullOrWhiteSpace(printerName))
                    {
                        pDoc.PrinterSettings.PrinterName = printerName;
                    }

                    try
                    {
                        pDoc.Print();
                    }
                    catch (Exception printEx)
                    {
                        result = printEx.Message;
                    }
                }
                else // Impressora não encontrada
                {
                    result = "Impressora [" + printerName + "] não localizada!";
                }

                // Returns an empty string on success, the print exception's message on failure, or
                // the not-found message.
                return result;
            });
        }
    }
}
