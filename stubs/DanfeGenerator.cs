// Stand-in for the DANFE generator library that DanfeInterop imports, which cannot be had here.
// It reads the NFC-e or CF-e SAT XML it is given and lays the receipt out as text lines of a
// report for the report engine stand-in (Reporting.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Telerik.Reporting;

namespace Linx.Nfe.DanfeGenerator
{
    public class DadosDanfe
    {
        public string Xml { get; set; }
        public string UrlAutorizacao { get; set; }
        /// <summary>
        /// 1 normal issue, 2 contingency.
        /// </summary>
        public int Tipo { get; set; }
        public bool GerarValoresItens { get; set; }
        /// <summary>
        /// "N", "0" or "false" leaves the consumer out of the receipt.
        /// </summary>
        public string impDestConsumidor { get; set; }
        public string Mensagem { get; set; }
    }

    public class NFCeDanfe : DanfeLayout
    {
        /// <summary>
        /// One receipt, or in contingency the consumer's and the establishment's copies.
        /// </summary>
        public List<InstanceReportSource> GerarNFCeLista(DadosDanfe dados)
        {
            var copies = dados.Tipo == 2 ? new[] { "Via Consumidor", "Via Estabelecimento" } : new[] { "" };
            return copies.Select(copy => Gerar(dados, copy)).ToList();
        }

        private InstanceReportSource Gerar(DadosDanfe dados, string copy)
        {
            Load(dados.Xml);
            Issuer();
            Center("DANFE NFC-e - Documento Auxiliar da Nota Fiscal de Consumidor Eletrônica");
            Contingency(dados.Tipo);
            Items(dados.GerarValoresItens);
            Totals("vDesc", "vNF", "detPag", "tPag", "vPag");
            Rule();
            Center("Consulte pela Chave de Acesso em");
            Center(Value("urlChave") ?? dados.UrlAutorizacao);
            Center(AccessKey());
            Rule();
            Consumer(dados.impDestConsumidor);
            Center($"NFC-e nº {Value("nNF")} Série {Value("serie")} {Value("dhEmi")}");
            if (Value("nProt") != null)
                Center($"Protocolo de autorização: {Value("nProt")} {Value("dhRecbto")}");
            Line("QR Code:");
            Line(Value("qrCode") ?? dados.UrlAutorizacao);
            Line(dados.Mensagem);
            Center(copy);
            return Report();
        }
    }

    public class CFeDanfe : DanfeLayout
    {
        private readonly string _app;

        public CFeDanfe(string app)
        {
            _app = app;
        }

        public InstanceReportSource GerarCFe(DadosDanfe dados)
        {
            Load(dados.Xml);
            Issuer();
            Center($"Extrato Nº {Value("nCFe")}");
            Center("CUPOM FISCAL ELETRÔNICO - SAT");
            Contingency(dados.Tipo);
            Consumer(dados.impDestConsumidor);
            Items(dados.GerarValoresItens);
            Totals("vDescSubtot", "vCFe", "MP", "cMP", "vMP");
            Line(Value("infCpl"));
            Rule();
            Center($"SAT Nº {Value("nserieSAT")} {Value("dEmi")} {Value("hEmi")}");
            Center(AccessKey());
            Center($"Consulte o QR Code pelo aplicativo \"{_app}\"");
            Line("QR Code:");
            Line(dados.UrlAutorizacao);
            return Report();
        }
    }

    public class CFeDanfeCanc : DanfeLayout
    {
        private readonly string _app;

        public CFeDanfeCanc() : this(null) { }

        public CFeDanfeCanc(string app)
        {
            _app = app;
        }

        /// <summary>
        /// The cancelled document comes from chCanc (CF-e) or chNFe (NF-e event), else from the
        /// XML's own access key.
        /// </summary>
        public InstanceReportSource GerarCFeCanc(string xml, string urlAutorizacao, string urlCancelamento)
        {
            Load(xml);
            var cancelled = Attribute("chCanc") ?? Value("chNFe") ?? AccessKey();
            Issuer();
            Center(_app == null ? "NFC-e - CANCELAMENTO" : "CUPOM FISCAL ELETRÔNICO - SAT - CANCELAMENTO");
            Center("DADOS DO DOCUMENTO CANCELADO");
            Consumer(null);
            Line($"TOTAL R$ {Money(Value("vCFe") ?? Value("vNF"))}");
            Center(Group(Digits(cancelled)));
            Line("Consulta:");
            Line(urlAutorizacao);
            Rule();
            Center("DADOS DO CANCELAMENTO");
            Center(AccessKey());
            Line("Consulta do cancelamento:");
            Line(urlCancelamento);
            if (_app != null)
                Center($"Consulte o QR Code pelo aplicativo \"{_app}\"");
            return Report();
        }
    }

    /// <summary>
    /// The receipt under construction: lines of at most Width characters read from the XML.
    /// </summary>
    public abstract class DanfeLayout : IDisposable
    {
        private const int Width = 48;
        private static readonly CultureInfo Brazil = new CultureInfo("pt-BR");
        private static readonly Dictionary<string, string> PaymentNames = new Dictionary<string, string>
        {
            { "01", "Dinheiro" }, { "02", "Cheque" }, { "03", "Cartão de Crédito" }, { "04", "Cartão de Débito" },
            { "05", "Crédito Loja" }, { "10", "Vale Alimentação" }, { "11", "Vale Refeição" }, { "12", "Vale Presente" },
            { "13", "Vale Combustível" }, { "15", "Boleto Bancário" }, { "17", "PIX" }, { "90", "Sem pagamento" }, { "99", "Outros" }
        };

        private XDocument _xml;
        private List<string> _lines;

        protected void Load(string xml)
        {
            _xml = XDocument.Parse(xml);
            _lines = new List<string>();
        }

        protected IEnumerable<XElement> Elements(string name) => _xml.Descendants().Where(e => e.Name.LocalName == name);

        protected string Value(string name) => Value(_xml.Root, name);

        protected static string Value(XElement parent, string name) =>
            parent?.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;

        protected string Attribute(string name) =>
            _xml.Descendants().Select(e => e.Attribute(name)?.Value).FirstOrDefault(v => v != null);

        /// <summary>
        /// The 44 digits of the infNFe/infCFe Id, in groups of four.
        /// </summary>
        protected string AccessKey()
        {
            var id = Elements("infNFe").Concat(Elements("infCFe")).Concat(Elements("infEvento"))
                .Select(e => e.Attribute("Id")?.Value).FirstOrDefault(v => v != null) ?? "";
            return Group(Digits(id));
        }

        protected static string Digits(string text) => new string(text.Where(char.IsDigit).ToArray());

        protected static string Group(string digits) =>
            string.Join(" ", Enumerable.Range(0, (digits.Length + 3) / 4).Select(i => digits.Substring(i * 4, Math.Min(4, digits.Length - i * 4))));

        protected static string Money(string value) =>
            decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) ? number.ToString("N2", Brazil) : value;

        protected void Line(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            for (var i = 0; i < text.Length; i += Width)
                _lines.Add(text.Substring(i, Math.Min(Width, text.Length - i)));
        }

        protected void Center(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            foreach (var part in Wrap(text))
                _lines.Add(part.PadLeft((Width + part.Length) / 2));
        }

        /// <summary>
        /// The text broken between words into lines that fit.
        /// </summary>
        private static IEnumerable<string> Wrap(string text)
        {
            var line = "";
            foreach (var word in text.Split(' '))
            {
                if (line.Length > 0 && line.Length + word.Length + 1 > Width)
                {
                    yield return line;
                    line = "";
                }
                line = line.Length == 0 ? word : line + " " + word;
            }
            yield return line;
        }

        protected void Columns(string left, string right) =>
            _lines.Add(left.PadRight(Width - right.Length - 1).Substring(0, Width - right.Length - 1) + " " + right);

        protected void Rule() => _lines.Add(new string('-', Width));

        protected void Issuer()
        {
            var emit = Elements("emit").FirstOrDefault();
            Center(Value(emit, "xNome"));
            Center($"CNPJ: {Value(emit, "CNPJ")} IE: {Value(emit, "IE")}");
            if (Value(emit, "xLgr") != null)
                Center($"{Value(emit, "xLgr")}, {Value(emit, "nro")} - {Value(emit, "xBairro")} - {Value(emit, "xMun")}");
            Rule();
        }

        protected void Contingency(int tipo)
        {
            if (tipo != 2)
                return;
            Center("EMITIDA EM CONTINGÊNCIA");
            Center("Pendente de autorização");
        }

        protected void Consumer(string impDestConsumidor)
        {
            var dest = Elements("dest").FirstOrDefault();
            var document = Value(dest, "CPF") ?? Value(dest, "CNPJ");
            if (impDestConsumidor != null && impDestConsumidor.Trim().ToUpperInvariant() is "N" or "0" or "FALSE")
                return;
            Center(document == null ? "CONSUMIDOR NÃO IDENTIFICADO" : $"CONSUMIDOR CPF/CNPJ: {document} {Value(dest, "xNome")}");
        }

        protected void Items(bool withValues)
        {
            Rule();
            var items = Elements("det").ToList();
            foreach (var item in items)
            {
                Line($"{item.Attribute("nItem")?.Value} {Value(item, "cProd")} {Value(item, "xProd")}");
                if (withValues)
                    Columns($"   {Value(item, "qCom")} {Value(item, "uCom")} x {Money(Value(item, "vUnCom"))}", Money(Value(item, "vProd")));
            }
            Rule();
            Columns("Qtde. total de itens", items.Count.ToString());
        }

        protected void Totals(string discountName, string totalName, string payment, string kind, string value)
        {
            var totals = Elements("total").FirstOrDefault();
            var total = Value(totals, totalName);
            var discount = Value(totals, discountName);
            Columns("Valor total R$", Money(Value(totals, "vProd") ?? total));
            if (discount != null && decimal.TryParse(discount, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) && d != 0)
                Columns("Descontos R$", Money(discount));
            Columns("Valor a pagar R$", Money(total));
            Columns("FORMA PAGAMENTO", "VALOR PAGO R$");
            foreach (var pay in Elements(payment))
            {
                var code = Value(pay, kind);
                Columns(PaymentNames.TryGetValue(code ?? "", out var name) ? name : code, Money(Value(pay, value)));
            }
            if (Value("vTroco") != null)
                Columns("Troco R$", Money(Value("vTroco")));
        }

        protected InstanceReportSource Report()
        {
            var report = new Report();
            report.Lines.AddRange(_lines);
            return new InstanceReportSource { ReportDocument = report };
        }

        public void Dispose()
        {
        }
    }
}
