/*
 * Decodes a base64, gzip-compressed fiscal document XML into one or more Telerik report sources
 * and prints each one on an 80 mm roll. PrintDANFE picks a layout type from the status code and
 * asks InstanceReportSource for the reports. InstanceReportSource first calls DecodeFromZIP, then
 * the generator that matches the DanfeType. PrintDANFE then sets paper size and margins on each
 * report and prints them in order through one ReportProcessor. Margins come from GetMargin when a
 * margins string is given, otherwise from defaults keyed on the printer name, and any exception is
 * written to the console and reported as false.
 */
using InteropTools;
using Linx.Nfe.DanfeGenerator;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace PrinterNodeInterop
{

    /// <summary>
    /// The member order fixes the integer values 0 to 3 that PrintDANFE receives as docType and
    /// casts to this enum.
    /// </summary>
    public enum DanfeType
    {
        DanfeNFCe,
        DanfeCFe,
        DanfeNFCeCanc,
        DanfeCFeCanc
    }

    public class DanfeInterop
    {
        /// <summary>
        /// Values are millimetres, since PrintDANFE passes each one through Unit.Mm; all four start
        /// at zero.
        /// </summary>
        public class PrinterMargin
        {
            public double Left { get; set; } = 0;
            public double Top { get; set; } = 0;
            public double Right { get; set; } = 0;
            public double Bottom { get; set; } = 0;
        }

        /// <summary>
        /// Returns true once every report source has been sent to the printer. A docType outside 0
        /// to 3 matches no case in InstanceReportSource, so the list is empty and the method
        /// returns true without printing anything.
        /// </summary>
        public async Task<bool> PrintDANFE(string printerName, int docType, string xml, string cStat, string authUrl, string urlCancelamento, string mensagem, string margins, string impDestConsumidor)
        {
            try
            {
                // The five listed status codes select layout type 2 and every other code selects
                // type 1; the value reaches the generators as DadosDanfe.Tipo.
                int statType = cStat.InList(new string[] { "MC015", "M0015", "999", "M9999", "MC034" }) ? 2 : 1;

                var reportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
                reportProcessor.PrintController = new StandardPrintController();
                // A new PrinterSettings targets the system default printer, so when printerName is
                // blank the name checks below test the default printer's name.
                var printer = new PrinterSettings();
                printer.DefaultPageSettings.Margins.Left = 0;
                printer.DefaultPageSettings.Margins.Top = 0;
                printer.DefaultPageSettings.Margins.Bottom = 0;
                printer.DefaultPageSettings.Margins.Right = 0;
                if (!string.IsNullOrWhiteSpace(printerName))
                    printer.PrinterName = printerName;
                var instanceReportSourceList = InstanceReportSource((DanfeType)docType, xml, statType, authUrl, urlCancelamento, mensagem, impDestConsumidor);

                foreach (var item in instanceReportSourceList)
                {
                    item.ReportDocument.DocumentName = "Danfe_" + DateTime.Now.ToString("ddMMyyyy_hhmmss");
                    // Every report gets the same fixed 80 mm by 297 mm page, whatever the printer.
                    item.ReportDocument.PageSettings.PaperSize = new SizeU(Unit.Mm(80), Unit.Mm(297));
                    // An explicit margins string wins over the name-based defaults, and its Left,
                    // Right, Top and Bottom go to MarginsU in that order.
                    if (!margins.IsNullOrEmpty())
                    {
                        var marginContract = GetMargin(margins);
                        item.ReportDocument.PageSettings.Margins = new MarginsU(Unit.Mm(marginContract.Left), Unit.Mm(marginContract.Right), Unit.Mm(marginContract.Top), Unit.Mm(marginContract.Bottom));
                    }
                    else
                    {
                        // This is a case-insensitive substring test on the printer name. The first
                        // of three brand strings found sets the left and right margins, and all
                        // four branches share a 5 mm top and 3 mm bottom. A name with none of the
                        // three gets 0 mm left and 4.2 mm right.
                        if (!string.IsNullOrWhiteSpace(printer.PrinterName) && printer.PrinterName.ToUpper().Contains("EPSON"))
                            item.ReportDocument.PageSettings.Margins = new MarginsU(Unit.Mm(1.73), Unit.Mm(1.46), Unit.Mm(5), Unit.Mm(3));
                        else if (!string.IsNullOrWhiteSpace(printer.PrinterName) && printer.PrinterName.ToUpper().Contains("ELGIN"))
                            item.ReportDocument.PageSettings.Margins = new MarginsU(Unit.Mm(2.7), Unit.Mm(1.4), Unit.Mm(5), Unit.Mm(3));
                        else if (!string.IsNullOrWhiteSpace(printer.PrinterName) && printer.PrinterName.ToUpper().Contains("SWEDA"))
                            item.ReportDocument.PageSettings.Margins = new MarginsU(Unit.Mm(0.4), Unit.Mm(3.7), Unit.Mm(5), Unit.Mm(3));
                        else
                            item.ReportDocument.PageSettings.Margins = new MarginsU(Unit.Mm(0), Unit.Mm(4.2), Unit.Mm(5), Unit.Mm(3));
                    }
                    // The blocking print runs on a pool thread, and awaiting it inside the loop
                    // keeps the reports printing one after another in list order.
                    await Task.Run(() =>
                    {
                        reportProcessor.PrintReport(item, printer);
                    });
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return false;
        }

        /// <summary>
        /// Parses up to four comma-separated numbers: fields past the fourth are ignored and
        /// missing ones stay 0. For example, "2.5,1" gives Left 2.5, Right 1, Top 0, Bottom 0.
        /// </summary>
        public PrinterMargin GetMargin(string marginsString)
        {
            try
            {
                // The comma splits the fields and the dot is the decimal separator, whatever the
                // current culture, so "1,5" is two fields and not 1.5.
                var margins = marginsString.Split(',');
                return new PrinterMargin()
                {
                    Left = margins.Length > 0 ? double.Parse(margins[0], CultureInfo.InvariantCulture) : 0,
                    Right = margins.Length > 1 ? double.Parse(margins[1], CultureInfo.InvariantCulture) : 0,
                    Top = margins.Length > 2 ? double.Parse(margins[2], CultureInfo.InvariantCulture) : 0,
                    Bottom = margins.Length > 3 ? double.Parse(margins[3], CultureInfo.InvariantCulture) : 0,
                };
            }
            catch
            {
                // Any unparsable field, such as in "2.5,x" or an empty string, discards the whole
                // string and yields all-zero margins rather than a partial result.
                return new PrinterMargin();
            }
        }

        /// <summary>
        /// The NFCe generator returns a list of sources, and the other three types add one source
        /// each. Only the two sale types use statTipo and impDestConsumidor, and only NFCe uses
        /// mensagem and sets GerarValoresItens. The two cancellation types use only the decoded XML
        /// and both URLs.
        /// </summary>
        private List<InstanceReportSource> InstanceReportSource(DanfeType tipoDanfe, string xml, int statTipo, string urlAutorizacao, string urlCancelamento, string mensagem = null, string impDestConsumidor = "")
        {
            var instanceList = new List<InstanceReportSource>();
            // Decoding happens before the switch, so a bad payload throws for every type, and
            // PrintDANFE turns that into false.
            var decodedXML = DecodeFromZIP(xml);
            switch (tipoDanfe)
            {
                case DanfeType.DanfeNFCe:
                    using (var danfe = new NFCeDanfe())
                    {
                        var danVendaCaptura = new DadosDanfe
                        {
                            Xml = decodedXML,
                            UrlAutorizacao = urlAutorizacao,
                            Tipo = statTipo,
                            GerarValoresItens = true
                        };

                        // A blank value is not copied, so the property keeps whatever DadosDanfe
                        // initialises it to.
                        if (!string.IsNullOrWhiteSpace(impDestConsumidor))
                        {
                            danVendaCaptura.impDestConsumidor = impDestConsumidor;
                        }

                        if (!string.IsNullOrWhiteSpace(mensagem))
                        {
                            danVendaCaptura.Mensagem = mensagem;
                        }

                        instanceList = danfe.GerarNFCeLista(danVendaCaptura);
                    }

                    break;
                case DanfeType.DanfeCFe:
                    using (var danfe = new CFeDanfe("DeOlhoNaNota"))
                    {
                        var danVendaCaptura = new DadosDanfe
                        {
                            Xml = decodedXML,
                            UrlAutorizacao = urlAutorizacao,
                            Tipo = statTipo
                        };

                        if (!string.IsNullOrWhiteSpace(impDestConsumidor))
                        {
                            danVendaCaptura.impDestConsumidor = impDestConsumidor;
                        }

                        instanceList.Add(danfe.GerarCFe(danVendaCaptura));
                    }
                    break;
                case DanfeType.DanfeNFCeCanc:
                    using (var danfe = new CFeDanfeCanc())
                    {
                        instanceList.Add(danfe.GerarCFeCanc(decodedXML, urlAutorizacao, urlCancelamento));
                    }

                    break;
                case DanfeType.DanfeCFeCanc:
                    using (var danfe = new CFeDanfeCanc("DeOlhoNaNota"))
                    {
                        instanceList.Add(danfe.GerarCFeCanc(decodedXML, urlAutorizacao, urlCancelamento));
                    }

                    break;
            }
            return instanceList;
        }

        /// <summary>
        /// Reverses base64 and then gzip, and reads the result as text with StreamReader's default
        /// UTF-8 decoding, which also honours a byte-order mark. Invalid base64 raises
        /// FormatException and data that is not gzip raises InvalidDataException; both go up to the
        /// caller.
        /// </summary>
        private static string DecodeFromZIP(string binario)
        {
            string xmlString = string.Empty;

            using (var memoryStream = new MemoryStream(Convert.FromBase64String(binario)))
            {
                using (var stream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    using (var sr = new StreamReader(stream))
                    {
                        xmlString = sr.ReadToEnd();
                    }
                }
            }
            return xmlString;
        }
    }
}
