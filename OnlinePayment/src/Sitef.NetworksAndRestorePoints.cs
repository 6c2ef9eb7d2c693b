/*
 * Supplies the lookup tables for SiTef authorizing networks and card brands, and builds restore
 * points from the field values of the current operation. CreateRestorePoint reads OperationData,
 * keyed by CliSiTef field code, and maps the network and brand codes through the two tables. It
 * then saves a PendingTransaction under a name derived from the current fiscal receipt, and as a
 * side effect it sets AdministratorDocument from the network table. RemoveRestorePoint derives the
 * name the same way, so it must be given the same receipt that was current when the point was
 * created.
 */
using System;
using System.Collections.Generic;
using System.Security;
using InteropTools;
using System.Diagnostics.Contracts;

namespace OnlinePayment
{
    public partial class Sitef : OnlinePaymentBase
    {
        #region Redes Autorizadoras
        /// <summary>
        /// Built on first access and kept in the static backing field, so every Sitef instance
        /// shares one table. CreateRestorePoint matches the Rede field's text against these keys
        /// exactly, so "4" would not find "00004".
        /// </summary>
        public static Dictionary<string, SitefRedesAutorizadoras> RedesAutorizadoras
        {
            get
            {
                if (_RedesAutorizadoras != null)
                {
                    return _RedesAutorizadoras;
                }
                // Entry "00000" has an empty Cnpj, so a restore point with that network sets
                // AdministratorDocument to empty text.
                _RedesAutorizadoras = new Dictionary<string, SitefRedesAutorizadoras>()
                {
                    { "00000", new SitefRedesAutorizadoras() { Code = "00000", Name = "Não definida."   , Description = "Não definida."                 , Cnpj = "" }},
                    { "00001", new SitefRedesAutorizadoras() { Code = "00001", Name = "Tecban"          , Description = "Tecban"                          , Cnpj = "51427102029968" }},
                    { "00004", new SitefRedesAutorizadoras() { Code = "00004", Name = "Visanet"         , Description = "Visanet - Especificação 200001"  , Cnpj = "31551765000143" }},
                    { "00005", new SitefRedesAutorizadoras() { Code = "00005", Name = "Rede"            , Description = "Redecard"                        , Cnpj = "01425787000104" }},
                    { "00006", new SitefRedesAutorizadoras() { Code = "00006", Name = "Amex"            , Description = "Amex"                            , Cnpj = "60419645000195" }},
                    { "00021", new SitefRedesAutorizadoras() { Code = "00021", Name = "Banrisul"        , Description = "Banrisul"                        , Cnpj = "92702067000196" }},
                    { "00031", new SitefRedesAutorizadoras() { Code = "00031", Name = "Ticket combustível", Description = "Ticket combustível"             , Cnpj = "47866934000174" }},
                    { "00082", new SitefRedesAutorizadoras() { Code = "00082", Name = "GetNet"          , Description = "GetNet"                          , Cnpj = "10440482000154" }},
                    { "00125", new SitefRedesAutorizadoras() { Code = "00125", Name = "t 4.Visane1"     , Description = "Visanet – Especificação 4.1"     , Cnpj = "31551765000143" }}
                };

                return _RedesAutorizadoras;
            }
        }

        public class SitefRedesAutorizadoras
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Cnpj { get; set; }
        }
        #endregion

        #region Bandeiras
        /// <summary>
        /// Cached the same way as RedesAutorizadoras; the keys are five-digit brand codes matched
        /// exactly against the BandeiraCartao field.
        /// </summary>
        public static Dictionary<string, SitefBandeiras> Bandeiras
        {
            get
            {
                if (_Bandeiras != null)
                {
                    return _Bandeiras;
                }
                _Bandeiras = new Dictionary<string, SitefBandeiras>()
                {
                    {"00000", new SitefBandeiras() {Code = "00000", RedeAdmCode = "00000", Description = "Não definida." } },
                    {"00001", new SitefBandeiras() {Code = "00001", RedeAdmCode = "00004", Description = "Visa" } },
                    {"00002", new SitefBandeiras() {Code = "00002", RedeAdmCode = "00005", Description = "Mastercard" } },
                    {"00003", new SitefBandeiras() {Code = "00003", RedeAdmCode = ""     , Description = "Diners" } },
                    {"00004", new SitefBandeiras() {Code = "00004", RedeAdmCode = "00006", Description = "American Express" } },
                    {"00005", new SitefBandeiras() {Code = "00005", RedeAdmCode = ""     , Description = "Sollo" } },
                    {"00006", new SitefBandeiras() {Code = "00006", RedeAdmCode = ""     , Description = "Sidecard (Redecard)" } },
                    {"00007", new SitefBandeiras() {Code = "00007", RedeAdmCode = ""     , Description = "Private Label (Redecard)" } },
                    {"00008", new SitefBandeiras() {Code = "00008", RedeAdmCode = ""     , Description = "Redeshop" } },
                    {"00010", new SitefBandeiras() {Code = "00010", RedeAdmCode = ""     , Description = "Fininvest (Visanet)" } },
                    {"00011", new SitefBandeiras() {Code = "00011", RedeAdmCode = ""     , Description = "JCB" } },
                    {"00012", new SitefBandeiras() {Code = "00012", RedeAdmCode = ""     , Description = "Hipercard" } },
                    {"00013", new SitefBandeiras() {Code = "00013", RedeAdmCode = ""     , Description = "Aura" } },
                    {"00014", new SitefBandeiras() {Code = "00014", RedeAdmCode = ""     , Description = "Losango" } },
                    {"00015", new SitefBandeiras() {Code = "00015", RedeAdmCode = ""     , Description = "Sorocred" } }
                };

                return _Bandeiras;
            }
        }

        public class SitefBandeiras
        {
            public string Code { get; set; }
            public string RedeAdmCode { get; set; }
            public string Description { get; set; }
        }
        #endregion

        /// <summary>
        /// operationValue is used as the amount only when field 591 is absent. Every path that does
        /// not throw returns true, and a decimal.Parse failure propagates to the caller.
        /// </summary>
        public bool CreateRestorePoint(decimal operationValue)
        {
            var restorePoint = new PendingTransaction();
            restorePoint.Type = this.OperationType;
            restorePoint.FiscalNumber = this.CurrentFiscalReceipt;

            // Field 105 only gates the date: its value is not read, and CurrentDateTime is used
            // instead. If that getter throws, the local clock is used; without field 105 the date
            // keeps whatever PendingTransaction starts with.
            if (OperationData.ContainsKey(105))
            {
                try
                {
                    restorePoint.DateTime = this.CurrentDateTime;
                }
                catch (Exception)
                {
                    restorePoint.DateTime = DateTime.Now;
                }
            }

            // Field 591 holds cents, so "1050" gives 10.50; decimal.Parse uses the current culture
            // and throws on text that is not a number.
            restorePoint.Value = (OperationData.ContainsKey(591)) ? decimal.Parse(OperationData[591]) / 100 : operationValue;
            restorePoint.NSU = "";
            // NSU falls back in order: SiTef NSU (133), then host NSU (134), then authorization
            // code (135); when all are absent or empty it stays empty.
            if (OperationData.ContainsKey(OperationResult.NSU) && !string.IsNullOrEmpty(OperationData[OperationResult.NSU]))
            {
                restorePoint.NSU = OperationData[OperationResult.NSU];
            }
            else if (OperationData.ContainsKey(OperationResult.NSUHost) && !string.IsNullOrEmpty(OperationData[OperationResult.NSUHost]))
            {
                restorePoint.NSU = OperationData[OperationResult.NSUHost];
            }
            else if (OperationData.ContainsKey(OperationResult.CodigoAutorizacao) && !string.IsNullOrEmpty(OperationData[OperationResult.CodigoAutorizacao]))
            {
                restorePoint.NSU = OperationData[OperationResult.CodigoAutorizacao];
            }

            restorePoint.NSUHost = "";
            // NSUHost comes only from field 134, so when only a host NSU is present, NSU and
            // NSUHost hold the same value.
            if (OperationData.ContainsKey(OperationResult.NSUHost) && !string.IsNullOrEmpty(OperationData[OperationResult.NSUHost]))
            {
                restorePoint.NSUHost = OperationData[OperationResult.NSUHost];
            }

            // An unknown or missing network code leaves the network fields unset and
            // AdministratorDocument unchanged.
            if (OperationData.ContainsKey(OperationResult.Rede) && RedesAutorizadoras.ContainsKey(OperationData[OperationResult.Rede]))
            {
                restorePoint.IdRedeAutorizadora = RedesAutorizadoras[OperationData[OperationResult.Rede]].Code;
                restorePoint.RedeAutorizadora = RedesAutorizadoras[OperationData[OperationResult.Rede]].Description;

                // usar o valor da rede autorizadora para preencher o cnpj da administradora
                AdministratorDocument = RedesAutorizadoras[OperationData[OperationResult.Rede]].Cnpj;
            }
            // The brand code must match a Bandeiras key exactly; otherwise the brand fields stay
            // unset.
            if (OperationData.ContainsKey(OperationResult.BandeiraCartao) && Bandeiras.ContainsKey(OperationData[OperationResult.BandeiraCartao]))
            {
                restorePoint.IdBandeira = Bandeiras[OperationData[OperationResult.BandeiraCartao]].Code;
                restorePoint.Bandeira = Bandeiras[OperationData[OperationResult.BandeiraCartao]].Description;
            }

            // Field 161 is copied as text; without it the payment number is "0".
            if (OperationData.ContainsKey(161))
            {
                restorePoint.PaymentNumber = OperationData[161];
            }
            else
            {
                restorePoint.PaymentNumber = "0";
            }

            // The name comes from CurrentFiscalReceipt, the same naming RemoveRestorePoint applies
            // to the receipt it is given.
            restorePoint.SaveRestorePoint(GetRestorePointName(this.CurrentFiscalReceipt));
            return true;
        }

        public bool RemoveRestorePoint(string fiscalReceipt)
        {
            // Returns whatever the registry removal reports for the derived name.
            return RemoveRegistryRestorePoint(GetRestorePointName(fiscalReceipt));
        }

        public class SitefField
        {
            public int Id { get; set; }
            public string Type { get; set; }
            public int? Precision { get; set; }
            public int? MinValue { get; set; }
            public int? MaxValue { get; set; }
            public string Description { get; set; }
        }
    }
}
