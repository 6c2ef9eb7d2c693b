/*
 * Tests the printer interop against the printer named PDF, whose jobs NewPdfs collects as PDF
 * files. The files are read back with pdftotext and pdfinfo to check text, the left position of
 * the first word and the page count. The DANFE tests pass fixed NFC-e, CF-e and CF-e cancellation
 * XML, gzipped and Base64-encoded by Zip, through PrintDANFE. They then look for each field in the
 * rendered text. Error cases compare the returned message, and an empty string means success.
 */
using PrinterNodeInterop;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Tests.Host;

namespace Tests
{
    public class PrinterTests
    {
        /// <summary>
        /// Issuer and Item are shared by all three documents, so the same issuer and product line
        /// appear in each one.
        /// </summary>
        const string Issuer = "<emit><CNPJ>12345678000195</CNPJ><xNome>Farmacia Central</xNome><enderEmit><xLgr>Rua A</xLgr><nro>10</nro><xBairro>Centro</xBairro><xMun>Sao Paulo</xMun></enderEmit><IE>110042490114</IE></emit>";
        const string Item = "<det nItem=\"1\"><prod><cProd>789100</cProd><xProd>Dipirona 500mg</xProd><qCom>2.0000</qCom><uCom>UN</uCom><vUnCom>5.25</vUnCom><vProd>10.50</vProd></prod></det>";
        /// <summary>
        /// The Id carries a 44-digit key after its NFe prefix. On the receipt it is printed in
        /// eleven groups of four, as the layout test checks.
        /// </summary>
        const string NFCe = "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe><infNFe Id=\"NFe35241212345678000195650010000001231000001234\">" +
            "<ide><serie>1</serie><nNF>123</nNF><dhEmi>2024-12-14T10:00:00-03:00</dhEmi></ide>" + Issuer +
            "<dest><CPF>12345678909</CPF><xNome>Maria Souza</xNome></dest>" + Item +
            "<total><ICMSTot><vProd>10.50</vProd><vDesc>0.00</vDesc><vNF>10.50</vNF></ICMSTot></total>" +
            "<pag><detPag><tPag>01</tPag><vPag>20.00</vPag></detPag><vTroco>9.50</vTroco></pag></infNFe>" +
            "<infNFeSupl><qrCode>https://nfce.example/qr?p=3524</qrCode><urlChave>https://nfce.example/consulta</urlChave></infNFeSupl></NFe>" +
            "<protNFe><infProt><nProt>135240000000001</nProt><dhRecbto>2024-12-14T10:00:05</dhRecbto></infProt></protNFe></nfeProc>";
        /// <summary>
        /// The test expects the only payment of this CF-e to print as Cartão de Crédito, and its
        /// nCFe to print as the extract number.
        /// </summary>
        const string CFe = "<CFe><infCFe Id=\"CFe35241212345678000195590001234560001231234567\"><ide><nCFe>000123</nCFe><dEmi>20241214</dEmi><hEmi>100000</hEmi><nserieSAT>000123456</nserieSAT></ide>" +
            Issuer + "<dest><CPF>12345678909</CPF></dest>" + Item +
            "<total><ICMSTot><vProd>10.50</vProd></ICMSTot><vCFe>10.50</vCFe></total><pgto><MP><cMP>03</cMP><vMP>10.50</vMP></MP></pgto></infCFe></CFe>";
        /// <summary>
        /// chCanc repeats the Id of CFe above, so the cancellation printout shows both keys.
        /// </summary>
        const string CFeCanc = "<CFeCanc><infCFe Id=\"CFe35241212345678000195590001234560001241234568\" chCanc=\"CFe35241212345678000195590001234560001231234567\">" +
            Issuer + "<total><vCFe>10.50</vCFe></total></infCFe></CFeCanc>";

        /// <summary>
        /// The printer side takes no host callbacks.
        /// </summary>
        static async Task<InteropStructure> Start() => (InteropStructure)await new Startup().Invoke(null);

        /// <summary>
        /// PrintDANFE receives xml in this form: gzip first, then Base64.
        /// </summary>
        static string Zip(string xml)
        {
            var output = new MemoryStream();
            // Disposing the gzip stream writes its final block into output. ToArray still works
            // after the using block has closed output.
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                var bytes = Encoding.UTF8.GetBytes(xml);
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        /// <summary>
        /// Returns a thunk rather than a result, so PrintedText and Left can run it inside NewPdfs.
        /// Result blocks until the print call ends. Empty margins and impDestConsumidor keep the
        /// defaults.
        /// </summary>
        static Func<object> Danfe(InteropStructure printer, string printerName, int docType, string xml, string cStat = "100", string margins = "", string impDestConsumidor = "") =>
            () => printer.PrintDANFE(Input(("printerName", printerName), ("docType", docType), ("xml", Zip(xml)), ("cStat", cStat),
                ("authUrl", "https://sefaz.example/consulta"), ("cancelUrl", "https://sefaz.example/cancelamento"), ("mensagem", "Volte sempre"),
                ("margins", margins), ("impDestConsumidor", impDestConsumidor))).Result;

        /// <summary>
        /// Requires the empty success string and exactly copies PDF files. The texts are joined
        /// with form feeds, so a two-copy print is checked as one string.
        /// </summary>
        static string PrintedText(Func<object> print, int copies = 1)
        {
            object result = null;
            var pdfs = NewPdfs(() => result = print(), copies);
            Assert.Equal("", result);
            Assert.Equal(copies, pdfs.Count);
            return string.Join("\f", pdfs.Select(Text));
        }

        [Fact]
        public async Task PrinterExists_is_true_only_for_an_installed_printer()
        {
            var printer = await Start();
            Assert.True((bool)await printer.PrinterExists(Input(("printerName", "PDF"))));
            // An unknown name and an empty name both give false.
            Assert.False((bool)await printer.PrinterExists(Input(("printerName", "NoSuchPrinter"))));
            Assert.False((bool)await printer.PrinterExists(Input(("printerName", ""))));
        }

        [Fact]
        public async Task StringToPrinter_prints_the_text_or_names_the_missing_printer()
        {
            var printer = await Start();
            var text = PrintedText(() => printer.StringToPrinter(Input(("value", "Pedido 4711 pronto"), ("printerName", "PDF"))).Result);
            Assert.Contains("Pedido 4711 pronto", text);
            // For an unknown printer, StringToPrinter ends its message with "!", while PrintDANFE
            // ends its message with ".".
            Assert.Equal("Impressora [Nada] não localizada!", await printer.StringToPrinter(Input(("value", "x"), ("printerName", "Nada"))));
        }

        [Fact]
        public async Task PrintDANFE_lays_the_NFCe_out_from_its_xml()
        {
            var text = PrintedText(Danfe(await Start(), "PDF", 0, NFCe));
            // Whitespace is collapsed because the grouped key may be split across lines of the
            // receipt.
            Assert.Contains("3524 1212 3456 7800 0195 6500 1000 0001 2310 0000 1234", Regex.Replace(text, @"\s+", " "));
            foreach (var expected in new[] { "Farmacia Central", "CNPJ: 12345678000195", "Dipirona 500mg", "5,25", "Valor a pagar R$", "10,50",
                "Dinheiro", "20,00", "Troco R$", "9,50", "Maria Souza",
                "135240000000001", "https://nfce.example/qr?p=3524", "Volte sempre" })
                Assert.Contains(expected, text);
            // With the default cStat, no contingency notice is printed.
            Assert.DoesNotContain("CONTINGÊNCIA", text);
        }

        [Fact]
        public async Task PrintDANFE_in_contingency_prints_the_consumer_and_establishment_copies()
        {
            // With cStat M9999 the print produces two PDF files, one for each copy.
            var text = PrintedText(Danfe(await Start(), "PDF", 0, NFCe, "M9999"), 2);
            Assert.Contains("Via Consumidor", text);
            Assert.Contains("Via Estabelecimento", text);
            Assert.Contains("EMITIDA EM CONTINGÊNCIA", text);
        }

        [Fact]
        public async Task PrintDANFE_lays_out_a_CFe_without_item_values_and_leaves_the_consumer_out_when_asked()
        {
            // docType 1 selects the CF-e layout. Unit prices are left out, and with
            // impDestConsumidor "N" so is the consumer's CPF.
            var text = PrintedText(Danfe(await Start(), "PDF", 1, CFe, impDestConsumidor: "N"));
            Assert.Contains("Extrato Nº 000123", text);
            Assert.Contains("Dipirona 500mg", text);
            Assert.DoesNotContain("5,25", text);
            Assert.Contains("Cartão de Crédito", text);
            Assert.DoesNotContain("12345678909", text);
            Assert.Contains("DeOlhoNaNota", text);
        }

        [Fact]
        public async Task PrintDANFE_of_a_cancellation_shows_the_cancelled_document_and_the_cancel_url()
        {
            // docType 3 selects the cancellation layout. CANCELAMENTO is checked before whitespace
            // is collapsed, and the keys after.
            var text = PrintedText(Danfe(await Start(), "PDF", 3, CFeCanc));
            Assert.Contains("CANCELAMENTO", text);
            text = Regex.Replace(text, @"\s+", " ");
            Assert.Contains("3524 1212 3456 7800 0195 5900 0123 4560 0012 3123 4567", text);
            Assert.Contains("3524 1212 3456 7800 0195 5900 0123 4560 0012 4123 4568", text);
            Assert.Contains("https://sefaz.example/cancelamento", text);
        }

        [Fact]
        public async Task PrintDANFE_reports_an_unknown_printer_and_a_document_it_cannot_read()
        {
            var printer = await Start();
            Assert.Equal("Impressora [Nada] não localizada.", Danfe(printer, "Nada", 0, NFCe)());
            // XML that cannot be read returns the send-failure message instead of throwing.
            Assert.Equal("Problemas encontrados ao enviar impressão para [PDF].", Danfe(printer, "PDF", 0, "<nfeProc")());
        }

        /// <summary>
        /// Where the first line of the receipt starts, in points from the page's left edge.
        /// </summary>
        static double Left(Func<object> print)
        {
            // Takes the first word box that pdftotext lists and parses its xMin attribute with the
            // invariant culture.
            var pdf = NewPdfs(() => print()).Single();
            var word = Run("pdftotext", $"-bbox \"{pdf}\" -").Split('\n').First(l => l.Contains("<word"));
            var xMin = word.Substring(word.IndexOf("xMin=\"") + 6);
            return double.Parse(xMin.Substring(0, xMin.IndexOf('"')), System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public async Task PrintDANFE_takes_the_callers_margins_before_the_brand_margins()
        {
            var printer = await Start();
            var plain = Left(Danfe(printer, "PDF", 3, CFeCanc));
            // The brand-named queue gets a default left margin that the PDF queue lacks.
            var epson = Left(Danfe(printer, "EPSON_TM", 3, CFeCanc));
            var given = Left(Danfe(printer, "EPSON_TM", 3, CFeCanc, margins: "10,0,5,3"));
            // 1.73 mm and 10 mm are about 4.9 and 28.3 points.
            Assert.InRange(epson - plain, 3, 7);
            // Given margins replace the brand margin instead of adding to it. If they were added,
            // the shift would be about 28.3 + 4.9 = 33.2 points, which lies outside 26 to 31.
            Assert.InRange(given - plain, 26, 31);
        }

        [Fact]
        public void GetMargin_reads_left_right_top_bottom_and_drops_all_on_a_bad_value()
        {
            var danfe = new DanfeInterop();
            // The values are read in the order left, right, top, bottom: "2,1.5,5,3" gives Left 2,
            // Right 1.5, Top 5, Bottom 3.
            var margins = danfe.GetMargin("2,1.5,5,3");
            Assert.Equal(new[] { 2, 1.5, 5, 3 }, new[] { margins.Left, margins.Right, margins.Top, margins.Bottom });
            // The dot is the decimal separator whatever the culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try { Assert.Equal(1.5, danfe.GetMargin("2,1.5,5,3").Right); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            // Missing trailing values become zero. A single unreadable value, as in "2,x", zeroes
            // all four.
            margins = danfe.GetMargin("2");
            Assert.Equal(new[] { 2.0, 0, 0, 0 }, new[] { margins.Left, margins.Right, margins.Top, margins.Bottom });
            margins = danfe.GetMargin("2,x");
            Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { margins.Left, margins.Right, margins.Top, margins.Bottom });
        }

        [Fact]
        public async Task SendPDFToPrinter_prints_every_page_or_returns_the_error()
        {
            // A two-page PDF, made by the queue itself.
            var source = NewPdfs(() =>
            {
                // StandardPrintController prints without the status dialog that a default
                // PrintDocument shows.
                var document = new PrintDocument { PrintController = new StandardPrintController() };
                document.PrinterSettings.PrinterName = "PDF";
                var page = 0;
                document.PrintPage += (s, e) =>
                {
                    e.Graphics.DrawString($"Pagina {++page}", new Font(FontFamily.GenericMonospace, 20), Brushes.Black, 50, 50);
                    // HasMorePages is true after page 1 and false after page 2, so the source has
                    // exactly two pages.
                    e.HasMorePages = page < 2;
                };
                document.Print();
            }).Single();

            var printer = await Start();
            object result = null;
            var printed = NewPdfs(() => result = printer.SendPDFToPrinter(Input(("filePath", source), ("printerName", "PDF"))).Result).Single();
            Assert.Equal("", result);
            // pdfinfo must report two pages for the reprinted file. A missing source file returns
            // a non-empty error string instead.
            Assert.Matches(@"Pages:\s+2\n", Run("pdfinfo", $"\"{printed}\""));
            Assert.NotEqual("", await printer.SendPDFToPrinter(Input(("filePath", "/nowhere.pdf"), ("printerName", "PDF"))));
        }

        [Fact]
        public async Task GenerateGuid_returns_a_new_guid()
        {
            var printer = await Start();
            var guid = (string)await printer.GenerateGuid(null);
            Assert.True(Guid.TryParse(guid, out _));
            // Two calls must give different values.
            Assert.NotEqual(guid, await printer.GenerateGuid(null));
        }
    }
}
