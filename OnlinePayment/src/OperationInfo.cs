/*
 * Data holder with no logic for one payment operation's inputs and results.
 * OnlinePaymentBase.StartOperation keeps a reference to it in Operation, and CancelTransaction
 * receives it by ref. The trailing codes name the FileIdentifier key that each property
 * corresponds to; for example, 005-000 is FileIdentifier.Cmc7.
 */
using System;

namespace OnlinePayment
{
    public class OperationInfo
    {
        #region [ Campos da Operacao ]
        /// <summary>
        /// Unassigned properties keep their defaults: DateTime.MinValue for dates, 0 for decimals
        /// and counts, null for strings and for SourceOperationType.
        /// </summary>
        public OnlinePaymentType OperationType { get; set; }
        public Nullable<OnlinePaymentType> SourceOperationType { get; set; }      //Utilizado no cancelamento de vendas
        public AdministrativeOption AdmSelectedOption { get; set; }

        #region [ Dados de entrada do Cheque ]
        public string Cmc7 { get; set; }                                        //005-000
        public string Banco { get; set; }                                       //033-000
        public string Agencia { get; set; }                                     //034-000
        public string AgenciaDigito { get; set; }                               //035-000
        public string Conta { get; set; }                                       //036-000
        public string ContaDigito { get; set; }                                 //037-000
        public string NumeroCheque { get; set; }                                //038-000
        public string NumeroChequeDigito { get; set; }                          //039-000
        /// <summary>
        /// A DateTime, unlike the string cheque fields, so an unset cheque date reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DataCheque { get; set; }                                //008-000
        public string PfPj { get; set; }                                        //006-000
        public string CpfCnpj { get; set; }                                     //007-000
        public string DddCliente { get; set; }                                  //150-001
        public string TelefoneCliente { get; set; }                             //150-002
        public DateTime Aniversario { get; set; }                               //210-031
        #endregion

        #region [ Dados da operacao (VENDA, ADMINISTRATIVA, REIMPRESSAO e CONFIRMANDO) ]

        //017-000
        public string TipoParcelamento { get; set; }
        public int QtdeParcelas { get; set; }                                   //018-000
        /// <summary>
        /// Key 010-000 is FileIdentifier.Rede, so this property goes by a different name than its
        /// key.
        /// </summary>
        public string NetworkCodeTef { get; set; }                              //010-000

        public string Nsu { get; set; }                                         //012-000

        public string Finalizacao { get; set; }                                 //027-000

        public string Lote { get; set; }                                        //014-000
        public string CodigoAutorizacao { get; set; }                           //013-000
        /// <summary>
        /// Tagged with 015-000, the key of FileIdentifier.TimestampHost, and holds date and time in
        /// one value.
        /// </summary>
        public DateTime DataHoraOperacao { get; set; }                          //015-000
        public DateTime Vencimento { get; set; }                                //019-001
        /// <summary>
        /// Tagged with key 020-001, the key of FileIdentifier.ParcelaValor, despite its name.
        /// </summary>
        public decimal ValorEntrada { get; set; }                               //020-001
        public decimal ValorTotal { get; set; }                                 //003-000
        /// <summary>
        /// Carries no key code, unlike its neighbours.
        /// </summary>
        public decimal ValorTaxaServico { get; set; }

        public OnlinePaymentType TipoPgtoCancelamento { get; set; }
        public int OperationId { get; set; }
        #endregion

        #region [ Dados de entrada do titulo ]
        public string NumeroTitulo { get; set; }
        #endregion

        public long NumeroCupom { get; set; }

        #region [ Campos da Operacao Vindo do Adquirente ]
        /// <summary>
        /// GetCreditPaymentForm and GetDebitPaymentForm in the base class turn these enum values
        /// into their underlying integers.
        /// </summary>
        public TipoOperacaoCartaoCredito TipoOperacaoCredito { get; set; }
        public TipoOperacaoCartaoDebito TipoOperacaoDebito { get; set; }
        public bool IsManual { get; set; }
        #endregion

        #endregion
    }
}
