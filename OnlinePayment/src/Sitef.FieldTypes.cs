/*
 * Builds, once, a static lookup table keyed by numeric field id, and returns it from then on. Each
 * value is a SitefField holding the same id again, a one-letter type code, an optional decimal
 * precision, an optional minimum and maximum, and a Portuguese description. On the first read of
 * FieldType, every entry is added to a local dictionary, and only then is that dictionary stored
 * in the shared _FieldType field. Every later read returns that same instance. Because the
 * property is static, all Sitef instances share one table.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using OnlinePayment;

namespace OnlinePayment
{
    public partial class Sitef : OnlinePaymentBase
    {
        /// <summary>
        /// Callers look up metadata by id; for example, FieldType[505] shows that the instalment
        /// count is typed I, with no precision or range. On every line the dictionary key and the
        /// Id inside the value are written as the same literal. A new entry must keep the two in
        /// step by hand, since nothing here compares them.
        /// </summary>
        public static Dictionary<int, SitefField> FieldType
        {
            // The getter is the only code that creates the table, and it has no setter. It is
            // lazy, so the 346 SitefField objects are allocated on the first read and not before.
            get
            {
                // A non-null cache means an earlier read finished the whole build. _FieldType is
                // assigned only after the last Add succeeds, so a partly filled dictionary never
                // appears here.
                if (_FieldType != null)
                {
                    // Every call after the first returns the same dictionary instance. Any entry a
                    // caller adds or removes is therefore seen by all later readers.
                    return _FieldType;
                }

                // The local variable shadows the property name, so each FieldType.Add below
                // targets this new dictionary and not the property. Dictionary.Add throws
                // ArgumentException on a duplicate key. If an id were reused on any line, the
                // first read would throw, and because the cache would still be null, every later
                // read would throw the same way.
                Dictionary<int, SitefField> FieldType = new Dictionary<int, SitefField>();

                // Field 100 holds the payment modality as four characters, xxnn: the first two
                // give the group and the last two the sub-group, so 0305 splits into group 03 and
                // sub-group 05. Type C marks text. Every C entry in this table leaves Precision,
                // MinValue and MaxValue null.
                FieldType.Add(100, new SitefField { Id = 100, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém a modalidade de pagamento no formato xxnn xx corresponde ao grupo da modalidade e nn ao sub-grupo. Vide tabela no final deste documento descrevendo os possíveis valores de xx e nn." });
                // Field 101 spells out in words the xxnn pair from field 100. Field 100 is the
                // code to compare against; 101 is text that can be stored.
                FieldType.Add(101, new SitefField { Id = 101, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém o texto real da modalidade de pagamento que pode ser memorizado pela aplicação caso exista essa necessidade. Descreve por extenso o par xxnn fornecido em 100" });
                FieldType.Add(102, new SitefField { Id = 102, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém o texto descritivo da modalidade de pagamento que deve ser impresso no cupon fiscal (p/ex: T.E.F., Cheque, etc...)" });
                // Field 105 is the only entry typed T. Its layout AAAAMMDDHHMMSS has 4 year digits
                // and then 2 each for month, day, hour, minute and second, 14 characters in all.
                // The year comes first here, while the D layouts below start with the day.
                FieldType.Add(105, new SitefField { Id = 105, Type = "T", Precision = null, MinValue = null, MaxValue = null, Description = "Contém a data e hora da transação no formato AAAAMMDDHHMMSS" });
                // Field 110 mirrors field 100 for a cancellation, with the same xxnn group and
                // sub-group split, and 111 mirrors 101. Its description says 110 is returned when
                // a transaction is cancelled.
                FieldType.Add(110, new SitefField { Id = 110, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém a modalidade de cancelamento no formato xxnn xx corresponde ao grupo da modalidade e nn ao sub-grupo. Vide tabela no final deste documento descrevendo os possíveis valores de xx e nn. Retorna quando uma transação for cancelada" });
                FieldType.Add(111, new SitefField { Id = 111, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém o texto real da modalidade de cancelamento que pode ser memorizado pela aplicação caso exista essa necessidade. Descreve por extenso o par xxnn fornecido em 110" });
                // Field 112 holds codes separated by semicolons, so a value with two codes has the
                // form code1;code2 and must be split on ';' before comparing. Its description
                // lists EE and EMV and says the field is not returned at all for an ordinary card,
                // so a missing 112 is normal.
                FieldType.Add(112, new SitefField { Id = 112, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém dados adicionais relativos ao cartão utilizado na operação de Tef. O formato deste campo é uma seqüência de códigos separados por ponto-e-virgula. Por enquanto o único código que retorna é a palavra EE para indicar que o cartão utilizado foi um EasyEntry ou EMV para indicar um cartão EMV. Caso tenha sido um cartão normal, esse tipo de campo não é retornado para a aplicação." });
                FieldType.Add(115, new SitefField { Id = 115, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Modalidade Ajuste" });
                // Fields 120 to 122 are print buffers rather than single values. Field 120 is the
                // authentication line for the back of a cheque, 121 the customer copy of the
                // receipt and 122 the cashier copy.
                FieldType.Add(120, new SitefField { Id = 120, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Buffer contém a linha de autenticação do cheque para ser impresso no verso do mesmo" });
                FieldType.Add(121, new SitefField { Id = 121, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Buffer contém a primeira via do comprovante de pagamento (via do cliente) a ser impressa na impressora fiscal. Essa via, quando possível, é reduzida de forma a ocupar poucas linhas na impressora. Pode ser um comprovante de venda ou administrativo" });
                FieldType.Add(122, new SitefField { Id = 122, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Buffer contém a segunda via do comprovante de pagamento (via do caixa) a ser impresso na impressora fiscal. Pode ser um comprovante de venda ou administrativo" });
                FieldType.Add(123, new SitefField { Id = 123, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Indica que os comprovantes que serão entregues na seqüência são de determinado tipo:" });
                FieldType.Add(125, new SitefField { Id = 125, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do Voucher" });
                // Field 130 is the first entry typed N. Every N entry in this table has Precision
                // 2, and no other type sets Precision. Its description gives this id two roles:
                // during collection it is the cash change to hand back, and in the result it is
                // the change amount approved.
                FieldType.Add(130, new SitefField { Id = 130, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Indica, na coleta, que o campo em questão é o valor do troco em dinheiro a ser devolvido para o cliente. Na devolução de resultado (Comando = 0) contém o valor efetivamente aprovado para o troco" });
                // Fields 131 and 132 are each 5 positions long. A value such as 00001 keeps its
                // leading zeros, which matches their C type rather than I.
                FieldType.Add(131, new SitefField { Id = 131, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém um índice que indica qual a instituição que irá processar a transação segundo a tabela presente no final do documento (5 posições)" });
                FieldType.Add(132, new SitefField { Id = 132, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém um índice que indica qual o tipo do cartão quando esse tipo for identificável, segundo uma tabela a ser fornecida (5 posições)" });
                // Field 133 has 6 positions, while 134 and 135 allow up to 15. Storage for these
                // ids must therefore hold 15 characters, even though 133 needs only 6.
                FieldType.Add(133, new SitefField { Id = 133, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém o NSU do SiTef (6 posições)" });
                FieldType.Add(134, new SitefField { Id = 134, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém o NSU do Host autorizador (15 posições no máximo)" });
                FieldType.Add(135, new SitefField { Id = 135, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém o Código de Autorização para as transações de crédito (15 posições no máximo)" });
                // Field 136 carries only the first 6 digits of the card number. For a card
                // starting 123456 the value is exactly 123456, with no further digits.
                FieldType.Add(136, new SitefField { Id = 136, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém as 6 primeiras posições do cartão (bin)" });
                FieldType.Add(137, new SitefField { Id = 137, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Saldo Total" });
                FieldType.Add(138, new SitefField { Id = 138, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Total Recebido" });
                FieldType.Add(139, new SitefField { Id = 139, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor da Entrada" });
                // Type D marks dates. Fields 140 and 141 give the layout ddmmaaaa: 2 day digits, 2
                // month digits and 4 year digits, 8 characters with the day first.
                FieldType.Add(140, new SitefField { Id = 140, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data da primeira parcela no formato ddmmaaaa" });
                FieldType.Add(141, new SitefField { Id = 141, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data da parcela no formato ddmmaaaa (reservado)" });
                FieldType.Add(142, new SitefField { Id = 142, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor da parcela (reservado)" });
                FieldType.Add(145, new SitefField { Id = 145, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor de pagamento" });
                // Field 146 describes a request to the application for the amount to cancel. If
                // the application already knows that amount, it may show it for the operator to
                // confirm; otherwise it has to read it in. Field 147 is the amount to be
                // cancelled. Both are N with Precision 2.
                FieldType.Add(146, new SitefField { Id = 146, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "A rotina está sendo chamada para ler o Valor a ser cancelado. Caso o aplicativo de automação possua esse valor, pode apresentá-lo para o operador e permitir que ele confirme o valor antes de passá-lo devolvê-lo para a rotina. Caso ele não possua esse valor, deve lê-lo. " });
                FieldType.Add(147, new SitefField { Id = 147, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor a ser cancelado" });
                // Fields 150 and 151 hold card tracks 1 and 2 only when the interactive card read
                // makes them available, so either one may be absent.
                FieldType.Add(150, new SitefField { Id = 150, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém a Trilha 1, quando disponível, obtida na função LeCartaoInterativo" });
                FieldType.Add(151, new SitefField { Id = 151, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém a Trilha 2, quando disponível, obtida na função LeCartaoInterativo" });
                // Field 153 holds the customer password as captured by the interactive password
                // routine. Its description says it must go through a merchant-specific security
                // library to obtain the plain password, so this value is not the typed password.
                FieldType.Add(153, new SitefField { Id = 153, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contem a senha do cliente capturada através da rotina LeSenhaInterativo e que deve ser passada a lib de segurança da Software Express personalizada para o estabelecimento comercial de forma a obter a senha aberta" });
                FieldType.Add(154, new SitefField { Id = 154, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Contém o novo valor de pagamento" });
                FieldType.Add(155, new SitefField { Id = 155, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo cartão Bônus" });
                FieldType.Add(156, new SitefField { Id = 156, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome da instituição" });
                FieldType.Add(157, new SitefField { Id = 157, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de Estabelecimento" });
                FieldType.Add(158, new SitefField { Id = 158, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da Rede Autorizadora – Serviço H" });
                FieldType.Add(160, new SitefField { Id = 160, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do cupom original" });
                FieldType.Add(161, new SitefField { Id = 161, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número Identificador do Cupom do Pagamento" });
                FieldType.Add(170, new SitefField { Id = 170, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Venda Parcelada Estabelecimento Habilitada" });
                // Fields 171 and 172 hold a minimum and a maximum instalment count, typed I, and
                // 173 a minimum amount per instalment. Their own MinValue and MaxValue stay null,
                // so the table records no fixed bounds for these limits.
                FieldType.Add(171, new SitefField { Id = 171, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número Mínimo de Parcelas – Parcelada Estabelecimento" });
                FieldType.Add(172, new SitefField { Id = 172, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número Máximo de Parcelas – Parcelada Estabelecimento" });
                FieldType.Add(173, new SitefField { Id = 173, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Mínimo Por Parcela – Parcelada Estabelecimento" });
                FieldType.Add(174, new SitefField { Id = 174, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Venda Parcelada Administradora Habilitada" });
                FieldType.Add(175, new SitefField { Id = 175, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número Mínimo de Parcelas – Parcelada Administradora" });
                FieldType.Add(176, new SitefField { Id = 176, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número Mínimo de Parcelas – Parcelada Administradora" });
                // Fields 200 and 201 are separate balance ids, each with Precision 2: 200 is the
                // available balance for a specific product and 201 the blocked balance.
                FieldType.Add(200, new SitefField { Id = 200, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Saldo disponível*, saldo do produto específico (escolar, vale transporte)" });
                FieldType.Add(201, new SitefField { Id = 201, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Saldo Bloqueado" });
                // Field 500 is the supervisor code. Its description lets the application check the
                // collected value and let the transaction continue only for an acceptable
                // supervisor.
                FieldType.Add(500, new SitefField { Id = 500, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Indica que o campo em questão é o código do supervisor. A automação, pode, se desejado, validar os dados coletados, deixando o fluxo da transação seguir normalmente caso seja um supervisor aceitável" });
                // Field 501 is the first entry with MinValue and MaxValue set, here 0 to 1. Every
                // entry that sets them is typed I. Its description maps 0 to CPF and 1 to CGC, so
                // a value of 2 falls outside the recorded range.
                FieldType.Add(501, new SitefField { Id = 501, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Tipo do Documento a ser consultado (0 – CPF, 1 – CGC)" });
                FieldType.Add(502, new SitefField { Id = 502, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Numero do documento (CPF ou CGC)" });
                FieldType.Add(503, new SitefField { Id = 503, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do Telefone" });
                FieldType.Add(504, new SitefField { Id = 504, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Taxa de Serviço" });
                FieldType.Add(505, new SitefField { Id = 505, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número de Parcelas" });
                FieldType.Add(506, new SitefField { Id = 506, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data do Pré-datado no formato ddmmaaaa" });
                FieldType.Add(507, new SitefField { Id = 507, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Captura se a primeira parcela é a vista ou não (0 – Primeira a vista, 1 – caso contrário)" });
                FieldType.Add(508, new SitefField { Id = 508, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Intervalo em dias entre parcelas" });
                FieldType.Add(509, new SitefField { Id = 509, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Captura se é mês fechado (0) ou não (1)" });
                FieldType.Add(510, new SitefField { Id = 510, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Captura se é com (0) ou sem e (1) garantia no pré-datado com cartão de débito" });
                FieldType.Add(511, new SitefField { Id = 511, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número de Parcelas CDC" });
                FieldType.Add(512, new SitefField { Id = 512, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do Cartão de Crédito Digitado" });
                // Field 513 is the only entry typed V, used for card expiry. Its description gives
                // no layout, unlike the D entries that state ddmmaaaa.
                FieldType.Add(513, new SitefField { Id = 513, Type = "V", Precision = null, MinValue = null, MaxValue = null, Description = "Data de vencimento do Cartão" });
                FieldType.Add(514, new SitefField { Id = 514, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de segurança do Cartão" });
                // Field 515 serves two flows: the date of a transaction to cancel and the date of
                // one to reprint. It uses DDMMAAAA, 8 characters with the day first. Field 516
                // likewise names the document for either flow.
                FieldType.Add(515, new SitefField { Id = 515, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data da transação a ser cancelada (DDMMAAAA) ou a ser re-impressa" });
                FieldType.Add(516, new SitefField { Id = 516, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do documento a ser cancelado ou a ser re-impresso" });
                // Field 517 is the cheque number, collected as described for command 31. Its C
                // type keeps leading zeros that an integer type would drop.
                FieldType.Add(517, new SitefField { Id = 517, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "A rotina está sendo chamada para ler o Número do cheque segundo o descrito no tipo de comando correspondente ao valor 31" });
                FieldType.Add(518, new SitefField { Id = 518, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do Item " });
                FieldType.Add(519, new SitefField { Id = 519, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do Plano de Pagamento" });
                FieldType.Add(522, new SitefField { Id = 522, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "A rotina está sendo chamada para ler o Número do Telefone" });
                // Field 523 is an area code of up to 4 digits, typed C so that a code such as 0011
                // keeps its leading zeros. Field 522, the phone number itself, is also text.
                FieldType.Add(523, new SitefField { Id = 523, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "A rotina está sendo chamada para ler o DDD de um telefone com até 4 dígitos" });
                // Fields 524 and 525 split an instalment plan into the first instalment amount and
                // the amount of each later one. Both have Precision 2, so the first instalment can
                // differ from the rest.
                FieldType.Add(524, new SitefField { Id = 524, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor da primeira parcela" });
                FieldType.Add(525, new SitefField { Id = 525, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor das demais parcelas" });
                FieldType.Add(526, new SitefField { Id = 526, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade de cheques" });
                FieldType.Add(527, new SitefField { Id = 527, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data de vencimento do cheque" });
                // Field 529 is typed C, not D. Its layout MMAAAA is 6 characters with only month
                // and year, so it does not follow the day-first ddmmaaaa layout of the D fields.
                FieldType.Add(529, new SitefField { Id = 529, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "A rotina está sendo chamada para ler a Data de Abertura de Conta no formato (MMAAAA)" });
                FieldType.Add(530, new SitefField { Id = 530, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Autorização do supervisor digitada" });
                FieldType.Add(531, new SitefField { Id = 531, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Autorização do supervisor especial" });
                FieldType.Add(532, new SitefField { Id = 532, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "A rotina está sendo chamada para ler a quantidade de parcelas ou cheques" });
                FieldType.Add(533, new SitefField { Id = 533, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados adicionais da venda" });
                FieldType.Add(534, new SitefField { Id = 534, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Emitente do cheque" });
                FieldType.Add(535, new SitefField { Id = 535, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "O documento pago pela transação" });
                FieldType.Add(536, new SitefField { Id = 536, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Registros de retorno da consulta cheque CDL-Poa" });
                FieldType.Add(537, new SitefField { Id = 537, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de área da cidade do cheque" });
                FieldType.Add(550, new SitefField { Id = 550, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Endereço" });
                FieldType.Add(551, new SitefField { Id = 551, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do endereço" });
                FieldType.Add(552, new SitefField { Id = 552, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Andar do endereço" });
                FieldType.Add(553, new SitefField { Id = 553, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Conjunto do endereço" });
                FieldType.Add(554, new SitefField { Id = 554, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Bloco do endereço" });
                FieldType.Add(555, new SitefField { Id = 555, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CEP do endereço" });
                FieldType.Add(556, new SitefField { Id = 556, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Bairro do endereço" });
                FieldType.Add(557, new SitefField { Id = 557, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CPF para consulta AVS" });
                FieldType.Add(558, new SitefField { Id = 558, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Resultado da consulta AVS" });
                FieldType.Add(559, new SitefField { Id = 559, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número de dias do pré-datado" });
                FieldType.Add(560, new SitefField { Id = 560, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número de Ciclos" });
                FieldType.Add(561, new SitefField { Id = 561, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da Ocorrência" });
                FieldType.Add(562, new SitefField { Id = 562, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de Loja (EMS)" });
                FieldType.Add(563, new SitefField { Id = 563, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do PDV (EMS)" });
                FieldType.Add(564, new SitefField { Id = 564, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados Retornados (EMS)" });
                FieldType.Add(565, new SitefField { Id = 565, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Ramal do Telefone" });
                FieldType.Add(566, new SitefField { Id = 566, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Órgão Expedidor do RG" });
                FieldType.Add(567, new SitefField { Id = 567, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Estado onde foi emitido o RG" });
                FieldType.Add(568, new SitefField { Id = 568, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data de expedição do RG" });
                FieldType.Add(569, new SitefField { Id = 569, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Matrícula do Operador" });
                FieldType.Add(570, new SitefField { Id = 570, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do Operador" });
                FieldType.Add(571, new SitefField { Id = 571, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Matrícula do Conferente" });
                FieldType.Add(572, new SitefField { Id = 572, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do Conferente" });
                FieldType.Add(573, new SitefField { Id = 573, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Percentual de Juros Aplicado" });
                FieldType.Add(574, new SitefField { Id = 574, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Matrícula do Autorizador" });
                FieldType.Add(575, new SitefField { Id = 575, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data do Cupom Fiscal da Transação Original" });
                // Field 576 is the only entry typed H, the time of the original fiscal receipt. It
                // pairs with 575, the D-typed date of that same receipt.
                FieldType.Add(576, new SitefField { Id = 576, Type = "H", Precision = null, MinValue = null, MaxValue = null, Description = "Hora do Cupom Fiscal da Transação Original" });
                FieldType.Add(577, new SitefField { Id = 577, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados do Carnê ou código resumido EMS" });
                FieldType.Add(578, new SitefField { Id = 578, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de milhas diferenciadas 1" });
                FieldType.Add(579, new SitefField { Id = 579, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor das milhas diferenciadas 1" });
                FieldType.Add(580, new SitefField { Id = 580, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de milhas diferenciadas 2" });
                FieldType.Add(581, new SitefField { Id = 581, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor das milhas diferenciadas 2" });
                // From field 2053 on, ids are not added in ascending order: 2053, 2078, 2079 and
                // 2082 come before 1122, and 590 follows 4029. Lookup by key does not depend on
                // the order of the Add calls. Code that enumerates the table should sort by key
                // itself, because Dictionary does not promise an enumeration order.
                FieldType.Add(2053, new SitefField { Id = 2053, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Menu (produto) selecionado Visanet" });
                FieldType.Add(2078, new SitefField { Id = 2078, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do serviço" });
                FieldType.Add(2079, new SitefField { Id = 2079, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do serviço" });
                FieldType.Add(2082, new SitefField { Id = 2082, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nosso número" });
                // Field 1122 sits among the 2000s ids. A new entry does not have to be placed next
                // to its numeric neighbours, but its id must not already appear anywhere in this
                // getter, or Add throws on the first read.
                FieldType.Add(1122, new SitefField { Id = 1122, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade máxima de produtos em uma venda" });
                // Field 2054 records no MinValue or MaxValue, so a check driven only by this table
                // accepts any integer here. The codes 1 and 2 appear only in its description.
                FieldType.Add(2054, new SitefField { Id = 2054, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo Crédito CDC (1 – CDC Produto; 2 – CDC Serviço)" });
                FieldType.Add(2066, new SitefField { Id = 2066, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome da filial" });
                FieldType.Add(2067, new SitefField { Id = 2067, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Mensagem do autorizador a ser exibida junto com o menu de valores (Se o terminal permitir)" });
                FieldType.Add(2068, new SitefField { Id = 2068, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Valor selecionado através de menu" });
                // Field 2083 states that its value uses a comma as decimal separator, with two
                // decimals after it. A total written as 12,50 must be parsed with that separator
                // in mind, whereas fields such as 1201 carry the digits with no separator at all.
                FieldType.Add(2083, new SitefField { Id = 2083, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total do produto contendo o separador decimal (“,”) e duas casas decimais após a vírgula." });
                FieldType.Add(2089, new SitefField { Id = 2089, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número de identificação da fatura." });
                // Field 4029 is described as being in cents and still has Precision 2. Taking the
                // last two digits as decimals, 1050 reads as 10.50; fields 4018 and 4030 follow
                // the same pattern.
                FieldType.Add(4029, new SitefField { Id = 4029, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do desconto total, em centavos" });
                FieldType.Add(590, new SitefField { Id = 590, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome da Operadora de Celular selecionada para a operação" });
                FieldType.Add(591, new SitefField { Id = 591, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor selecionado para a recarga" });
                FieldType.Add(592, new SitefField { Id = 592, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "DDD + Número do celular a ser recarregado" });
                FieldType.Add(593, new SitefField { Id = 593, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Digito(s) verificadores" });
                FieldType.Add(594, new SitefField { Id = 594, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Cep da localidade onde está o terminal no qual a operação está sendo feita" });
                FieldType.Add(595, new SitefField { Id = 595, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nsu do SiTef correspondente a transação de pagamento da Recarga com cartão" });
                FieldType.Add(596, new SitefField { Id = 596, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nsu do Host Autorizador correspondente a transação de pagamento da Recarga com cartão" });
                FieldType.Add(597, new SitefField { Id = 597, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da Filial que atendeu a solicitação de recarga do celular" });
                FieldType.Add(598, new SitefField { Id = 598, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Mensagem da Operadora de Celular" });
                FieldType.Add(599, new SitefField { Id = 599, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da rede autorizadora da recarga de celular" });
                // Field 600 is a due date in ddmmaaaa. Together with the amounts in 601 to 604, it
                // forms one bill record.
                FieldType.Add(600, new SitefField { Id = 600, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data de vencimento do título/convênio no formato ddmmaaaa" });
                FieldType.Add(601, new SitefField { Id = 601, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Pago*" });
                FieldType.Add(602, new SitefField { Id = 602, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Original" });
                FieldType.Add(603, new SitefField { Id = 603, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Acréscimo" });
                FieldType.Add(604, new SitefField { Id = 604, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do Abatimento" });
                FieldType.Add(605, new SitefField { Id = 605, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data Contábil do Pagamento" });
                FieldType.Add(606, new SitefField { Id = 606, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do Cedente do Titulo. Deve ser impresso no cheque quando o pagamento for feito via essa modalidade" });
                // Field 607 is the index that groups the 600 to 604 values arriving after it. For
                // a batch of three documents the sequence is 607 followed by 600 to 604, three
                // times over. A reader must attach each 600 to 604 value to the most recent 607.
                FieldType.Add(607, new SitefField { Id = 607, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Índice do documento, no caso do pagamento em lote, dos campos 600 a 604 que virão em seguida" });
                // Field 608 uses the same xxnn layout as field 100, so 0102 splits into group 01
                // and sub-group 02.
                FieldType.Add(608, new SitefField { Id = 608, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Modalidade de pagamento utilizada na função de correspondente bancário. Segue a mesma regra de formatação que o campo de número 100" });
                // Fields 609 and 610 are batch totals for paid and unpaid titles. With titles of
                // 100.00 and 50.00 where only the first is paid, 609 holds 100.00 and 610 holds
                // 50.00.
                FieldType.Add(609, new SitefField { Id = 609, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total dos títulos efetivamente pagos no caso de pagamento em lote" });
                FieldType.Add(610, new SitefField { Id = 610, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total dos títulos não pagos no caso de pagamento em lote" });
                FieldType.Add(611, new SitefField { Id = 611, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "NSU Correspondente Bancário" });
                // Field 612 has range 0 to 2. It and 1040 are the only ranges covering more than
                // two values. Its description maps 0 to collection, 1 to a compensation slip and 2
                // to a tax document.
                FieldType.Add(612, new SitefField { Id = 612, Type = "I", Precision = null, MinValue = 0, MaxValue = 2, Description = "Tipo do documento: 0 à Arrecadação, 1 à Titulo (Ficha de compensação), 2 à Tributo" });
                // Field 613 packs cheque data into fixed widths, in this order: clearing 3, bank
                // 3, branch 4, account 10 and cheque number 6, 26 characters in all without check
                // digits. Characters 1 to 3 are clearing, 4 to 6 bank, 7 to 10 branch, 11 to 20
                // account and 21 to 26 the cheque number.
                FieldType.Add(613, new SitefField { Id = 613, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Contém os dados do cheque utilizado para efetuar o pagamento das contas no seguinte formato: Compensação (3), Banco (3), Agencia (4), ContaCorrente (10), e Numero do Cheque (6), nesta ordem. Notar que a ordem é a mesma presente na linha superior do cheque sem os dígitos verificadores" });
                FieldType.Add(614, new SitefField { Id = 614, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "NSU SiTef transação de pagamento" });
                // Fields 620 and 621 identify the original transaction in a cancellation. They
                // correspond to 614 and 611, which identify a payment itself.
                FieldType.Add(620, new SitefField { Id = 620, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "NSU SiTef da transação original (transação de cancelamento)" });
                FieldType.Add(621, new SitefField { Id = 621, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "NSU Correspondente Bancário da transação original (transação de cancelamento)" });
                FieldType.Add(622, new SitefField { Id = 622, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do Benefício" });
                FieldType.Add(623, new SitefField { Id = 623, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código impresso no rodapé do comprovante do CB e utilizado para er-impressão/cancelamento" });
                // Field 624 appears once per document index from field 607 and keeps the input
                // layout of a digit, a colon and the number, as in 0:numero or 1:numero. The value
                // must be split at the first colon to separate the prefix from the code.
                FieldType.Add(624, new SitefField { Id = 624, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código em barras pago. Aparece uma vez para cada índice de documento (campo 607). O formato é o mesmo utilizado para entrada do campo ou seja, 0:numero ou 1:numero" });
                FieldType.Add(625, new SitefField { Id = 625, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Recibo de retirada" });
                FieldType.Add(626, new SitefField { Id = 626, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do banco" });
                FieldType.Add(627, new SitefField { Id = 627, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Agência" });
                FieldType.Add(628, new SitefField { Id = 628, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dígito da agência" });
                // Fields 626 to 630 carry bank, branch and account as separate text values. The
                // branch and account check digits have their own ids, 628 and 630.
                FieldType.Add(629, new SitefField { Id = 629, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Conta" });
                FieldType.Add(630, new SitefField { Id = 630, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dígito da conta" });
                // Fields 631 and 632 split a deposit into cash and cheque parts, each with
                // Precision 2. A deposit of 80.00 in cash and 20.00 by cheque arrives as two ids
                // rather than one total.
                FieldType.Add(631, new SitefField { Id = 631, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor em dinheiro" });
                FieldType.Add(632, new SitefField { Id = 632, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor em cheque" });
                FieldType.Add(633, new SitefField { Id = 633, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do depositante" });
                FieldType.Add(634, new SitefField { Id = 634, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Documento original de Correspondente Bancário" });
                FieldType.Add(635, new SitefField { Id = 635, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Chave do usuário utilizada para comunicação com o Banco" });
                FieldType.Add(636, new SitefField { Id = 636, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Seqüencial único da chave do usuário no Banco" });
                FieldType.Add(637, new SitefField { Id = 637, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da Agência de relacionamento da loja do correspondente" });
                FieldType.Add(638, new SitefField { Id = 638, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do Cheque CB" });
                FieldType.Add(639, new SitefField { Id = 639, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número da Fatura" });
                FieldType.Add(640, new SitefField { Id = 640, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do Convênio" });
                FieldType.Add(641, new SitefField { Id = 641, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data Inicial do Extrato (DDMMAAAA)" });
                FieldType.Add(642, new SitefField { Id = 642, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data Final do Extrato (DDMMAAAA)" });
                FieldType.Add(643, new SitefField { Id = 643, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Período de Apuração" });
                FieldType.Add(644, new SitefField { Id = 644, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da Receita Federal" });
                // Fields 645 to 649 are all N with Precision 2, although 646 is a percentage. A
                // 646 value of 11.00 therefore means eleven percent, stored with the same two
                // decimals as money.
                FieldType.Add(645, new SitefField { Id = 645, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor da Receita Bruta" });
                FieldType.Add(646, new SitefField { Id = 646, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Percentual Aplicado" });
                FieldType.Add(647, new SitefField { Id = 647, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Principal" });
                FieldType.Add(648, new SitefField { Id = 648, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Multa" });
                FieldType.Add(649, new SitefField { Id = 649, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Juros" });
                FieldType.Add(703, new SitefField { Id = 703, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número de Referência" });
                FieldType.Add(704, new SitefField { Id = 704, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código GPS" });
                FieldType.Add(705, new SitefField { Id = 705, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Competência GPS" });
                FieldType.Add(706, new SitefField { Id = 706, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Identificador Contribuinte" });
                FieldType.Add(707, new SitefField { Id = 707, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor INSS" });
                FieldType.Add(708, new SitefField { Id = 708, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor Outras Entidades" });
                // Fields 709 to 712 enable paying bills with cash, cheque, debit and credit, each
                // with range 0 to 1. Unlike 507 to 510, here 1 means allowed and 0 means not
                // allowed.
                FieldType.Add(709, new SitefField { Id = 709, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Permite Pagamento de Contas Com Dinheiro (0 – Não Permite; 1 – Permite)" });
                FieldType.Add(710, new SitefField { Id = 710, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Permite Pagamento de Contas Com Cheque (0 – Não Permite; 1 – Permite)" });
                FieldType.Add(711, new SitefField { Id = 711, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Permite Pagamento de Contas Com TEF Débito (0 – Não Permite; 1 – Permite)" });
                FieldType.Add(712, new SitefField { Id = 712, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Permite Pagamento de Contas Com TEF Crédito (0 – Não Permite; 1 – Permite)" });
                FieldType.Add(714, new SitefField { Id = 714, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do Saque" });
                FieldType.Add(719, new SitefField { Id = 719, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do produto ValeGás" });
                FieldType.Add(722, new SitefField { Id = 722, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor mínimo de pagamento" });
                FieldType.Add(723, new SitefField { Id = 723, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Identificação do Cliente, apenas para recebimento Carrefour" });
                FieldType.Add(724, new SitefField { Id = 724, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Venda Crédito Parcelada com Plano Habilitada" });
                FieldType.Add(725, new SitefField { Id = 725, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Venda Crédito com Autorização a Vista Habilitada" });
                FieldType.Add(726, new SitefField { Id = 726, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Venda Crédito com Autorização Parcela com Plano Habilitada" });
                FieldType.Add(727, new SitefField { Id = 727, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Venda Boleto Habilitada" });
                FieldType.Add(729, new SitefField { Id = 729, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor máximo de pagamento" });
                // In field 730, 0 means no limit on the number of payment forms. A check against
                // it has to treat 0 as unlimited, not as a maximum of zero.
                FieldType.Add(730, new SitefField { Id = 730, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Número Máximo de Formas de Pagamento, 0 para sem limite" });
                // Field 731 repeats n times, once per enabled payment type, so one response can
                // carry this id several times and a single entry here describes every repeat.
                // Field 732 repeats the same way for the data to send.
                FieldType.Add(731, new SitefField { Id = 731, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo de Pagamento Habilitado, repete “n” vezes, onde “n” é o número de formas de pagamento habilitadas:" });
                FieldType.Add(732, new SitefField { Id = 732, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados a serem enviados para o Tipo de Pagamento (Campo 730) retornado anteriormente, repete “n” vezes, onde “n” é o número de dados a serem enviados para o respectivo Tipo de Pagamento:" });
                // Field 734 is described as 12 digits whose last 2 are decimals, so 000000012345
                // is 123.45. This matches the entry's Precision 2.
                FieldType.Add(734, new SitefField { Id = 734, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Limite minimo de venda para promoções flexíveis, com 12 dígitos sendo os 2 últimos dígitos referentes as casas decimais" });
                FieldType.Add(736, new SitefField { Id = 736, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Saldo devedor atual, apenas para recebimento Carrefour" });
                FieldType.Add(1131, new SitefField { Id = 1131, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do Limite" });
                FieldType.Add(1132, new SitefField { Id = 1132, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade de Titulares" });
                FieldType.Add(1133, new SitefField { Id = 1133, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data de Abertura da Empresa (DDMMAAAA)" });
                FieldType.Add(1134, new SitefField { Id = 1134, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do Titular" });
                FieldType.Add(1135, new SitefField { Id = 1135, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Complemento do Endereço" });
                FieldType.Add(1136, new SitefField { Id = 1136, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Cidade" });
                FieldType.Add(1137, new SitefField { Id = 1137, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Estado" });
                FieldType.Add(1200, new SitefField { Id = 1200, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Total de consultas anteriores" });
                FieldType.Add(1201, new SitefField { Id = 1201, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor acumulado das consultas anteriores, contendo 2 dígitos decimais porém sem o caractere decimal." });
                FieldType.Add(1202, new SitefField { Id = 1202, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Total de consultas efetuadas no dia." });
                FieldType.Add(1203, new SitefField { Id = 1203, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor acumulado das consultas no dia, contendo 2 dígitos decimais porém sem o caractere decimal." });
                FieldType.Add(1204, new SitefField { Id = 1204, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Total de consultas de cheques pré-datados realizados no período." });
                FieldType.Add(1205, new SitefField { Id = 1205, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor acumulado de cheques pré-datados, contendo 2 dígitos decimais porém sem o caractere decimal." });
                // Fields 650 to 654 are added after 1205 rather than next to 649, which does not
                // affect lookups. Each names a remote PIN pad action: open, close, abort, write
                // and read.
                FieldType.Add(650, new SitefField { Id = 650, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Abertura de pinpad remoto" });
                FieldType.Add(651, new SitefField { Id = 651, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Fechamento de pinpad remoto" });
                FieldType.Add(652, new SitefField { Id = 652, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Comando de aborta do pinpad remoto" });
                FieldType.Add(653, new SitefField { Id = 653, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Escrita de pinpad remoto" });
                FieldType.Add(654, new SitefField { Id = 654, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Leitura de pinpad remoto" });
                FieldType.Add(700, new SitefField { Id = 700, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Operadora de ValeGás" });
                FieldType.Add(701, new SitefField { Id = 701, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Produto ValeGás" });
                FieldType.Add(702, new SitefField { Id = 702, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do ValeGás" });
                // Field 1010 is the number of medicines, typed I. Field 1011, the index of a
                // medicine, is text. Medicine code, authorized quantity and the price fields 1014
                // to 1019 follow as separate ids.
                FieldType.Add(1010, new SitefField { Id = 1010, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade de medicamentos" });
                FieldType.Add(1011, new SitefField { Id = 1011, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Índice do medicamento" });
                FieldType.Add(1012, new SitefField { Id = 1012, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do medicamento" });
                FieldType.Add(1013, new SitefField { Id = 1013, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade autorizada" });
                FieldType.Add(1014, new SitefField { Id = 1014, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço máximo ao consumidor" });
                FieldType.Add(1015, new SitefField { Id = 1015, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço recomendado ao consumidor" });
                FieldType.Add(1016, new SitefField { Id = 1016, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço de venda na farmácia" });
                FieldType.Add(1017, new SitefField { Id = 1017, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor de reembolso na farmácia" });
                FieldType.Add(1018, new SitefField { Id = 1018, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor reposição na farmácia" });
                FieldType.Add(1019, new SitefField { Id = 1019, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor subsídio do convênio" });
                FieldType.Add(1020, new SitefField { Id = 1020, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CNPJ convênio" });
                FieldType.Add(1021, new SitefField { Id = 1021, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do plano do desconto" });
                FieldType.Add(1022, new SitefField { Id = 1022, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Possui receita médica" });
                FieldType.Add(1023, new SitefField { Id = 1023, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CRM" });
                FieldType.Add(1024, new SitefField { Id = 1024, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "UF" });
                FieldType.Add(1025, new SitefField { Id = 1025, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Descrição do produto*" });
                FieldType.Add(1026, new SitefField { Id = 1026, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do produto" });
                FieldType.Add(1027, new SitefField { Id = 1027, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade do produto" });
                FieldType.Add(1028, new SitefField { Id = 1028, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor do produto" });
                FieldType.Add(1029, new SitefField { Id = 1029, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data da receita médica" });
                FieldType.Add(1030, new SitefField { Id = 1030, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de autorização Pbm" });
                FieldType.Add(1031, new SitefField { Id = 1031, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade estornada" });
                FieldType.Add(1032, new SitefField { Id = 1032, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de estorno Pbm" });
                FieldType.Add(1033, new SitefField { Id = 1033, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço recomendado consumidor a vista" });
                FieldType.Add(1034, new SitefField { Id = 1034, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço recomendado consumido para desconto em folha" });
                FieldType.Add(1035, new SitefField { Id = 1035, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Percentual de reposição da farmácia" });
                FieldType.Add(1036, new SitefField { Id = 1036, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Comissão de reposição" });
                FieldType.Add(1037, new SitefField { Id = 1037, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo de Autorização" });
                FieldType.Add(1038, new SitefField { Id = 1038, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do conveniado" });
                FieldType.Add(1039, new SitefField { Id = 1039, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do conveniado" });
                // Field 1040 has range 1 to 4, the only range that does not start at 0. Its
                // description writes the values with a leading zero, 01 to 04, so text such as 03
                // must become the integer 3 before it is compared with MinValue and MaxValue.
                FieldType.Add(1040, new SitefField { Id = 1040, Type = "I", Precision = null, MinValue = 1, MaxValue = 4, Description = "Tipo de Medicamento (01–Medicamento, 02-Manipulação, 03-Manipulação Especial, 04-Perfumaria)" });
                FieldType.Add(1041, new SitefField { Id = 1041, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Descrição do Medicamento" });
                // Field 1042 has range 0 to 1: its description says 0 makes the card price
                // mandatory and 1 allows selling below it. Field 1043 holds that card price and
                // 1044 the price charged.
                FieldType.Add(1042, new SitefField { Id = 1042, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Condição p/venda: Se 0 obrigatório utilizar preço Funcional Card (PF) e Se 1 pode vender por preço inferior ao preço PF" });
                FieldType.Add(1043, new SitefField { Id = 1043, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço funcional card" });
                FieldType.Add(1044, new SitefField { Id = 1044, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço praticado" });
                FieldType.Add(1045, new SitefField { Id = 1045, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Status do medicamento" });
                FieldType.Add(1046, new SitefField { Id = 1046, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade receitada" });
                FieldType.Add(1047, new SitefField { Id = 1047, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Referência" });
                // Fields 1048 and 1049 also have range 0 to 1: 1048 tells a card sale from a cash
                // sale, and 1049 separates medicine from perfumery. Field 1040 covers a similar
                // grouping with four values.
                FieldType.Add(1048, new SitefField { Id = 1048, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Indicador da venda (0-Produto venda cartão 1-Produto venda a vista)" });
                FieldType.Add(1049, new SitefField { Id = 1049, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Grupo de Produto (EDMCard: 0 – Medicamento; 1 – Perfumaria.)" });
                FieldType.Add(4000, new SitefField { Id = 4000, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Status da Pré-Autorização" });
                FieldType.Add(4001, new SitefField { Id = 4001, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CRF" });
                FieldType.Add(4002, new SitefField { Id = 4002, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "UF do CRF" });
                FieldType.Add(4003, new SitefField { Id = 4003, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo de venda" });
                FieldType.Add(4004, new SitefField { Id = 4004, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total Pbm" });
                FieldType.Add(4005, new SitefField { Id = 4005, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor a vista Pbm" });
                FieldType.Add(4006, new SitefField { Id = 4006, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor cartão Pbm" });
                FieldType.Add(4007, new SitefField { Id = 4007, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nosso número Pbm" });
                // Field 4008 is a discount percentage with Precision 2, like 573 and 1035, so it
                // shares the money format even though it is not an amount.
                FieldType.Add(4008, new SitefField { Id = 4008, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Percentual de desconto concedido pela administradora" });
                FieldType.Add(4016, new SitefField { Id = 4016, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço bruto" });
                FieldType.Add(4017, new SitefField { Id = 4017, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Preço líquido" });
                FieldType.Add(4018, new SitefField { Id = 4018, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor a receber da Loja, em centavos" });
                FieldType.Add(4019, new SitefField { Id = 4019, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do lote gerado pela Central" });
                FieldType.Add(4020, new SitefField { Id = 4020, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total a receber da loja" });
                FieldType.Add(4021, new SitefField { Id = 4021, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total a receber da loja" });
                FieldType.Add(4022, new SitefField { Id = 4022, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Soma dos valores da Operação" });
                FieldType.Add(4023, new SitefField { Id = 4023, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome da operadora" });
                FieldType.Add(4024, new SitefField { Id = 4024, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome da empresa conveniada" });
                FieldType.Add(4025, new SitefField { Id = 4025, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade de dependentes" });
                FieldType.Add(4026, new SitefField { Id = 4026, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código do dependente" });
                FieldType.Add(4027, new SitefField { Id = 4027, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome do dependente" });
                FieldType.Add(4028, new SitefField { Id = 4028, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor a receber do conveniado" });
                FieldType.Add(4030, new SitefField { Id = 4030, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor liquido total, em centavos" });
                // Field 4031 is an operator code that its description says must be stored and sent
                // again in later transactions. It is kept across calls rather than read once.
                FieldType.Add(4031, new SitefField { Id = 4031, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da Operadora Selecionada (deverá ser gravado para posterior envio nas demais transações)" });
                FieldType.Add(4032, new SitefField { Id = 4032, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Campo de retorno de dados livres referentes às transações Pbm." });
                // Field 4033 has range 0 to 1: its description maps 0 to CRM and 1 to CRO. Field
                // 1023 holds the register number itself.
                FieldType.Add(4033, new SitefField { Id = 4033, Type = "I", Precision = null, MinValue = 0, MaxValue = 1, Description = "Tipo de documento Pbm (0 = CRM, 1 = CRO)" });
                FieldType.Add(1050, new SitefField { Id = 1050, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome" });
                FieldType.Add(1051, new SitefField { Id = 1051, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data de nascimento" });
                FieldType.Add(1052, new SitefField { Id = 1052, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Nome da mãe" });
                FieldType.Add(1053, new SitefField { Id = 1053, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número do título de eleitor" });
                FieldType.Add(1054, new SitefField { Id = 1054, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Endereço do telefone consultado" });
                FieldType.Add(1055, new SitefField { Id = 1055, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CEP do telefone consultado" });
                FieldType.Add(1056, new SitefField { Id = 1056, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Cidade do telefone consultado" });
                FieldType.Add(1057, new SitefField { Id = 1057, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "UF do telefone consultado" });
                FieldType.Add(1058, new SitefField { Id = 1058, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados adicionais" });
                // Fields 1100 to 1104 hold analytic records and screen images from
                // check-consultation services as plain text. None of them has a type that would
                // allow numeric parsing.
                FieldType.Add(1100, new SitefField { Id = 1100, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Registro analítico CHECKCHECK" });
                FieldType.Add(1101, new SitefField { Id = 1101, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Registro analítico ACSP" });
                FieldType.Add(1102, new SitefField { Id = 1102, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Registro analítico SERASA" });
                FieldType.Add(1103, new SitefField { Id = 1103, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Imagem tela analítica ACSP" });
                FieldType.Add(1104, new SitefField { Id = 1104, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Imagem tela analítica SERASA" });
                FieldType.Add(1105, new SitefField { Id = 1105, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Motivo do cancelamento" });
                FieldType.Add(1106, new SitefField { Id = 1106, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo de consulta" });
                FieldType.Add(1107, new SitefField { Id = 1107, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "CNPJ Empresa Conveniada" });
                FieldType.Add(1108, new SitefField { Id = 1108, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código da administradora" });
                FieldType.Add(1109, new SitefField { Id = 1109, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados tabela Telecheque" });
                FieldType.Add(1110, new SitefField { Id = 1110, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Matrícula do motorista" });
                FieldType.Add(1111, new SitefField { Id = 1111, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Placa do veículo" });
                FieldType.Add(1112, new SitefField { Id = 1112, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Quilometragem" });
                FieldType.Add(1113, new SitefField { Id = 1113, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade de litros" });
                FieldType.Add(1114, new SitefField { Id = 1114, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Combustível principal" });
                FieldType.Add(1115, new SitefField { Id = 1115, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Produtos de combustível" });
                // Field 2014 is a balance with Precision 2, and 2015 is the card number as text.
                // Both are added before 2000, again out of id order.
                FieldType.Add(2014, new SitefField { Id = 2014, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Saldo comum, saldo do passe comum" });
                FieldType.Add(2015, new SitefField { Id = 2015, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "PAN do cartão presente" });
                // Fields 2000 to 2013 are text exchanged with card readers and the authorizer.
                // Fields 2006 to 2008 hold the encryption type, key index and key, all as C values
                // with no precision.
                FieldType.Add(2000, new SitefField { Id = 2000, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Campo administrativo" });
                FieldType.Add(2001, new SitefField { Id = 2001, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Campo livre" });
                FieldType.Add(2002, new SitefField { Id = 2002, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Resultado da leitora SmartNet" });
                FieldType.Add(2003, new SitefField { Id = 2003, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados obtidos da leitora após uma operação de débito do cartão SmartVR ou Sodexho" });
                FieldType.Add(2004, new SitefField { Id = 2004, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Campo de mensagem do serviço D, para mensagens 0x0400" });
                FieldType.Add(2005, new SitefField { Id = 2005, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Dados a serem enviados PARA a leitora SmartNet." });
                FieldType.Add(2006, new SitefField { Id = 2006, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Tipo de criptografia" });
                FieldType.Add(2007, new SitefField { Id = 2007, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Índice MasterKey" });
                FieldType.Add(2008, new SitefField { Id = 2008, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Chave de criptografia" });
                FieldType.Add(2009, new SitefField { Id = 2009, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Senha do cartão" });
                FieldType.Add(2010, new SitefField { Id = 2010, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código de resposta do autorizador" });
                FieldType.Add(2011, new SitefField { Id = 2011, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Bin da rede" });
                FieldType.Add(2012, new SitefField { Id = 2012, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Número serial do CHIP" });
                FieldType.Add(2013, new SitefField { Id = 2013, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Registro de controle do CHIP" });
                // Field 2017 is a D-typed first due date. Fields 2018 to 2020 are a total, a
                // financed amount and a fine percentage, each N with Precision 2, and 2047 and
                // 2048 add late interest and an administration fee in the same format.
                FieldType.Add(2017, new SitefField { Id = 2017, Type = "D", Precision = null, MinValue = null, MaxValue = null, Description = "Data primeiro vencimento" });
                FieldType.Add(2018, new SitefField { Id = 2018, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor total" });
                FieldType.Add(2019, new SitefField { Id = 2019, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor financiado" });
                FieldType.Add(2020, new SitefField { Id = 2020, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Percentual multa" });
                FieldType.Add(2047, new SitefField { Id = 2047, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Juros de mora" });
                FieldType.Add(2048, new SitefField { Id = 2048, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "TAC (Taxa de administração)" });
                FieldType.Add(2049, new SitefField { Id = 2049, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código Produto Hopi-Hari" });
                FieldType.Add(2050, new SitefField { Id = 2050, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Descrição Produto Hopi-Hari" });
                FieldType.Add(2051, new SitefField { Id = 2051, Type = "I", Precision = null, MinValue = null, MaxValue = null, Description = "Quantidade Máxima de produtos Hopi-Hari" });
                FieldType.Add(2052, new SitefField { Id = 2052, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Produtos Hopi-Hari" });
                // Field 2065 is the last entry added. Any new entry must go before the assignment
                // below, or it will not be in the cached table.
                FieldType.Add(2064, new SitefField { Id = 2064, Type = "N", Precision = 2, MinValue = null, MaxValue = null, Description = "Valor pagamento em dinheiro" });
                FieldType.Add(2065, new SitefField { Id = 2065, Type = "C", Precision = null, MinValue = null, MaxValue = null, Description = "Código consulta cheque (Genérica EMS)" });
                // The finished dictionary is stored only after all 346 Add calls have run. If any
                // Add throws, _FieldType stays null and the next read starts the build again from
                // an empty dictionary.
                _FieldType = FieldType;
                // Returns the cached field, which here is the same instance as the local, so the
                // first caller and all later callers share one dictionary.
                return _FieldType;
            }
        }
    }
}
