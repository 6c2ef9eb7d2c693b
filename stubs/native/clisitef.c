/* Stand-in for the CliSiTef client library (libCliSiTef32i.so), with the SiTef server and the pin
   pad behind it, which cannot be had here: the calls Sitef uses. It asks, through the commands of
   ContinuaFuncaoSiTefInterativo, for what a real sale asks and answers from what it is given:
   card checks by the Luhn rule and the expiry date, brand and network from the card number, NSUs
   from a counter kept in the file CliSiTef.nsu, receipts laid out from the sale. Each approved
   payment, a cancellation too, stays pending in CliSiTef.pnd until FinalizaFuncaoSiTefInterativo
   confirms or undoes it. The journal CliSiTef.jrn notes each function started, with its
   restrictions, each payment finalized and each cancellation confirmed; only a confirmed sale not
   cancelled can be cancelled. Receipts are kept as CliSiTef.<NSU> for reprints. All files are in
   the working folder, where Sitef writes CliSiTef.ini. */
#include <netdb.h>
#include <time.h>
#include <unistd.h>
#include <stdarg.h>
#include "ini.h"
#include "cards.h"

#define CONTINUE 10000
#define CANCELLED -2

static char store[16], terminal[16];
static int configured;

/* The function in progress: what it was started with, the answers so far and its step. */
static struct
{
    int function, step, active, next, i, count, form, installments, choice;
    long cents, nsu;
    char kind, answer[256], coupon[32], date[16], time[16], card[32], expiry[8], phone[16], carrier[16], wallet[32], number[8], asked[16], message[64], cvv[8];
    struct { int field; char text[2048]; } results[24];
} op;

/* Where the current call hands its command back. */
static int *out_command, *out_field, *out_min, *out_max;
static char *out_buffer;
static int out_size;

static void emit(int command, int field, int min, int max, const char *text)
{
    *out_command = command; *out_field = field; *out_min = min; *out_max = max;
    snprintf(out_buffer, out_size, "%s", text);
}

/* Hands out one command and resumes here at the next call; -1 in Continue stops the function and 1
   starts its questions again. */
#define ASK(command, field, min, max, text) do { op.step = __LINE__; emit(command, field, min, max, text); return CONTINUE; \
    case __LINE__: if (op.next == -1) return CANCELLED; if (op.next == 1) { op.step = 0; goto again; } } while (0)
#define RESULT(f, ...) do { op.results[op.count].field = f; snprintf(op.results[op.count++].text, sizeof op.results[0].text, __VA_ARGS__); } while (0)

static long last_nsu(void)
{
    FILE *f = fopen("CliSiTef.nsu", "r");
    long nsu = 0;
    if (f) { if (fscanf(f, "%ld", &nsu) != 1) nsu = 0; fclose(f); }
    return nsu;
}

static void journal(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    FILE *f = fopen("CliSiTef.jrn", "a");
    vfprintf(f, format, args);
    fclose(f);
    va_end(args);
}

/* "DD/MM/AAAA HH:MM:SS" of the function's date and time. */
static const char *when(void)
{
    static char text[32];
    snprintf(text, sizeof text, "%.2s/%.2s/%.4s %.2s:%.2s:%.2s", op.date + 6, op.date + 4, op.date, op.time, op.time + 2, op.time + 4);
    return text;
}

/* Approves the function: a new NSU, the payment's number in the coupon, both receipt copies with
   the lines given, kept for reprints. It stays pending until finalized: a line "NSU cancelled-NSU
   number coupon" in CliSiTef.pnd, the cancelled NSU 0 but for a cancellation. */
static void approve(const char *title, const char *lines)
{
    char key[64];
    snprintf(key, sizeof key, " %s\n", op.coupon);
    int number = 1 + lines_with("CliSiTef.pnd", "", key);
    snprintf(key, sizeof key, " cupom=%s ", op.coupon);
    number += lines_with("CliSiTef.jrn", "CONFIRMADA", key);
    op.nsu = next_number("CliSiTef.nsu");
    snprintf(op.number, sizeof op.number, "%d", number);
    char receipt[2][1024];
    const char *via[2] = { "VIA CLIENTE", "VIA ESTABELECIMENTO" };
    for (int i = 0; i < 2; i++)
        snprintf(receipt[i], sizeof receipt[i], "%s - %s\nESTAB:%s TERM:%s\n%sVALOR: R$ %ld,%02ld\nCUPOM: %s  %s\nNSU: %06ld  NSU HOST: %09ld\n",
            title, via[i], store, terminal, lines, op.cents / 100, op.cents % 100, op.coupon, when(), op.nsu, 100000000 + op.nsu);
    RESULT(121, "%s", receipt[0]);
    RESULT(122, "%s", receipt[1]);
    RESULT(105, "%s%s", op.date, op.time);
    RESULT(133, "%06ld", op.nsu);
    RESULT(134, "%09ld", 100000000 + op.nsu);
    RESULT(161, "%s", op.number);
    char name[32];
    FILE *f;
    snprintf(name, sizeof name, "CliSiTef.%06ld", op.nsu);
    receipt_save(name, receipt[0], receipt[1]);
    if ((f = fopen("CliSiTef.pnd", "a"))) { fprintf(f, "%06ld %06d %s %s\n", op.nsu, op.function == 200 ? op.i : 0, op.number, op.coupon); fclose(f); }
}

static int refusal(void);
static void card_approve(void);

static int run(void)
{
    char text[2048];
again:
    switch (op.step)
    {
    case 0:
        op.count = 0;
        if (op.function == 111)
        {
            ASK(1, 0, 0, 0, "Teste de comunicacao com o SiTef");
            return 0;
        }
        if (op.function == 2 || op.function == 3)
            op.kind = op.function == 2 ? 'D' : 'C';
        if (op.function == 0)
        {
            ASK(4, 0, 0, 0, "Selecione a modalidade");
            ASK(21, 0, 0, 0, "1:Cartao de Debito;2:Cartao de Credito;3:Voucher;4:Private Label;");
            op.kind = "DCVP"[(atoi(op.answer) + 3) % 4];
        }
        if (op.function == 0 || op.function == 2 || op.function == 3)
        {
            ASK(3, 0, 0, 0, "Insira ou passe o cartao");
            ASK(30, 512, 13, 19, "Forneca o numero do cartao");
            snprintf(op.card, sizeof op.card, "%.31s", op.answer);
            ASK(30, 513, 4, 4, "Forneca a data de vencimento do cartao (MMAA)");
            snprintf(op.expiry, sizeof op.expiry, "%.7s", op.answer);
            ASK(30, 514, 0, 4, "Forneca o codigo de seguranca do cartao");
            snprintf(op.cvv, sizeof op.cvv, "%.7s", op.answer);
            op.form = 1;
            op.installments = 1;
            if (op.kind == 'C' || op.kind == 'P')
            {
                ASK(4, 0, 0, 0, "Forma de pagamento");
                ASK(21, 0, 0, 0, "1:A vista;2:Parcelado pelo estabelecimento;3:Parcelado pela administradora;");
                op.form = atoi(op.answer);
                if (op.form == 2 || op.form == 3)
                {
                    ASK(30, 505, 1, 2, "Forneca o numero de parcelas");
                    op.installments = atoi(op.answer);
                }
            }
            else if (op.kind == 'D')
            {
                ASK(4, 0, 0, 0, "Forma de pagamento");
                ASK(21, 0, 0, 0, "1:A vista;5:Financiado (CDC);");
                op.form = atoi(op.answer);
            }
            ASK(3, 0, 0, 0, "Aguarde, em processamento...");
            if ((op.choice = refusal()))
            {
                ASK(3, 0, 0, 0, op.message);
                return op.choice;
            }
            card_approve();
        }
        else if (op.function == 122)
        {
            ASK(4, 0, 0, 0, "Selecione a carteira digital");
            ASK(21, 0, 0, 0, "1:PIX;2:PicPay;3:Mercado Pago;");
            op.choice = atoi(op.answer);
            if (op.choice < 1 || op.choice > 3) return 11;
            snprintf(op.wallet, sizeof op.wallet, "%s", op.choice == 1 ? "PIX" : op.choice == 2 ? "PicPay" : "Mercado Pago");
            snprintf(text, sizeof text, "00020101021226%s5204000053039865405%ld.%02ld5802BR5906SITEF 62%s", op.wallet, op.cents / 100, op.cents % 100, op.coupon);
            ASK(50, 0, 0, 0, text);
            for (op.i = 0; op.i < 10; op.i++)
            {
                usleep(200000);
                ASK(23, 0, 0, 0, "Aguardando o pagamento pelo cliente");
            }
            ASK(51, 0, 0, 0, "");
            snprintf(text, sizeof text, "CARTEIRA: %s\n", op.wallet);
            approve("CARTEIRA DIGITAL", text);
            RESULT(100, "0400");
            RESULT(106, "%05d", op.choice);
            RESULT(107, "%s", op.wallet);
            RESULT(108, "00000");
            RESULT(109, "%ld", op.cents);
            RESULT(148, "%ld", op.cents);
            RESULT(135, "%06ld", (op.nsu * 7919 + op.cents) % 1000000);
        }
        else if (op.function == 200)
        {
            ASK(4, 0, 0, 0, "Selecione o produto");
            ASK(21, 0, 0, 0, "1:Cartao de Debito;2:Cartao de Credito;");
            ASK(30, 500, 1, 8, "Forneca o codigo do supervisor");
            ASK(30, 515, 8, 8, "Data da transacao (DDMMAAAA)");
            snprintf(op.asked, sizeof op.asked, "%.15s", op.answer);
            ASK(30, 516, 1, 12, "NSU");
            /* The SiTef NSU, or the host NSU the receipt gives beside it. */
            op.i = atol(op.answer) % 100000000;
            snprintf(text, sizeof text, "nsu=%06d", op.i);
            op.choice = strlen(op.asked) != 8 || !lines_with("CliSiTef.jrn", "CONFIRMADA", text) ? 25 : lines_with("CliSiTef.jrn", "CANCELADA", text) ? 26 : 0;
            if (op.choice)
            {
                ASK(3, 0, 0, 0, op.choice == 25 ? "Transacao nao encontrada" : "Transacao ja cancelada");
                return op.choice;
            }
            snprintf(text, sizeof text, "NSU ORIGINAL: %06d DE %.2s/%.2s/%.4s\n", op.i, op.asked, op.asked + 2, op.asked + 4);
            approve("CANCELAMENTO DE VENDA", text);
        }
        else if (op.function == 110)
        {
            ASK(21, 0, 0, 0, "1:Teste de comunicacao;2:Reimpressao de comprovante;");
            if (atoi(op.answer) != 2)
            {
                ASK(1, 0, 0, 0, "Comunicacao com o SiTef OK");
                return 0;
            }
            ASK(4, 0, 0, 0, "Tipo do comprovante a ser re-impresso");
            ASK(21, 0, 0, 0, "1:Ultimo comprovante;2:Especifica;");
            op.nsu = last_nsu();
            if (atoi(op.answer) == 2)
            {
                ASK(30, 515, 8, 8, "Data da transacao (DDMMAAAA)");
                ASK(30, 516, 1, 12, "Forneca o documento a ser re-impresso");
                op.nsu = atol(op.answer) % 100000000;
            }
            ASK(4, 0, 0, 0, "Via a ser reimpressa");
            ASK(21, 0, 0, 0, "1:Via do cliente;2:Via do estabelecimento;3:Ambas;");
            op.choice = atoi(op.answer);
            snprintf(text, sizeof text, "CliSiTef.%06ld", op.nsu);
            char *second, *kept = receipt_load(text, &second);
            if (!kept)
            {
                ASK(3, 0, 0, 0, "Comprovante nao encontrado");
                return 25;
            }
            if (op.choice != 2) RESULT(121, "REIMPRESSAO\n%s", kept);
            if (op.choice != 1) RESULT(122, "REIMPRESSAO\n%s", second);
            RESULT(133, "%06ld", op.nsu);
            free(kept);
        }
        else if (op.function == 300)
        {
            ASK(4, 0, 0, 0, "Selecione a operadora");
            ASK(21, 0, 0, 0, "1:Claro;2:Oi;3:Tim;4:Vivo;");
            op.choice = atoi(op.answer);
            if (op.choice < 1 || op.choice > 4) return 11;
            snprintf(op.carrier, sizeof op.carrier, "%s", (const char *[]){ "Claro", "Oi", "Tim", "Vivo" }[op.choice - 1]);
            ASK(30, 592, 10, 11, "Forneca o DDD e o numero do celular");
            snprintf(op.phone, sizeof op.phone, "%.15s", op.answer);
            ASK(34, 591, 1, 8, "Forneca o valor da recarga");
            op.cents = strchr(op.answer, ',') ? atol(op.answer) * 100 + atol(strchr(op.answer, ',') + 1) : atol(op.answer) * 100;
            if (strlen(op.phone) < 10 || op.cents <= 0) return 11;
            snprintf(text, sizeof text, "Confirma a recarga de R$ %ld,%02ld para %s (%s)?", op.cents / 100, op.cents % 100, op.phone, op.carrier);
            ASK(20, 0, 0, 0, text);
            if (strcmp(op.answer, "0")) return CANCELLED;
            snprintf(text, sizeof text, "OPERADORA: %s\nCELULAR: %s\n", op.carrier, op.phone);
            approve("RECARGA DE CELULAR", text);
            RESULT(590, "%s", op.carrier);
            RESULT(592, "%s", op.phone);
            RESULT(591, "%ld", op.cents);
        }
        for (op.i = 0; op.i < op.count; op.i++)
            ASK(0, op.results[op.i].field, 0, 0, op.results[op.i].text);
        return 0;
    }
    return -12;
}

/* The code that refuses the card sale, with its message, or 0. */
static int refusal(void)
{
    /* A card without a security code is sent with none. */
    int cvv = strspn(op.cvv, "0123456789") == strlen(op.cvv);
    const char *message = !luhn(op.card) || !cvv ? "Transacao negada: cartao invalido" : !valid_expiry(op.expiry) ? "Transacao negada: cartao vencido"
        : (op.form == 2 || op.form == 3) && op.installments < 2 ? "Transacao negada: numero de parcelas invalido" : NULL;
    if (message) snprintf(op.message, sizeof op.message, "%s", message);
    return !message ? 0 : !luhn(op.card) || !cvv ? 14 : !valid_expiry(op.expiry) ? 54 : 12;
}

static void card_approve(void)
{
    const char *network, *code = brand(op.card, &network);
    char lines[256];
    snprintf(lines, sizeof lines, "%s %s\nCARTAO: ************%s\n%s", code, op.kind == 'D' ? "DEBITO" : op.kind == 'V' ? "VOUCHER" : "CREDITO",
        op.card + strlen(op.card) - 4, op.installments > 1 ? "PARCELADO\n" : "A VISTA\n");
    approve(op.kind == 'D' ? "COMPROVANTE DE DEBITO" : "COMPROVANTE DE CREDITO", lines);
    RESULT(100, "%s%s", op.kind == 'D' ? "01" : op.kind == 'V' ? "03" : "02", op.form == 2 ? "02" : op.form == 3 ? "03" : "00");
    RESULT(131, "%s", network);
    RESULT(132, "%s", code);
    RESULT(135, "%06ld", (op.nsu * 7919 + op.cents) % 1000000);
    if (op.installments > 1) RESULT(505, "%d", op.installments);
}

int ConfiguraIntSiTefInterativoEx(const char *address, const char *store_id, const char *terminal_id, int reserved, const char *extra)
{
    char host[256];
    struct addrinfo *found;
    configured = 0;
    snprintf(host, sizeof host, "%s", address ? address : "");
    host[strcspn(host, ";:")] = 0;
    if (!*host || getaddrinfo(host, NULL, NULL, &found)) return 1;
    freeaddrinfo(found);
    if (!store_id || !*store_id) return 2;
    if (!terminal_id || !*terminal_id) return 3;
    snprintf(store, sizeof store, "%s", store_id);
    snprintf(terminal, sizeof terminal, "%s", terminal_id);
    configured = 1;
    return 0;
}

int IniciaFuncaoSiTefInterativo(int function, const char *value, const char *coupon, const char *date, const char *time_, const char *operator_, const char *extra)
{
    if (!configured) return -1;
    if (function != 0 && function != 2 && function != 3 && function != 110 && function != 111 && function != 122 && function != 200 && function != 300) return -3;
    memset(&op, 0, sizeof op);
    op.function = function;
    /* The amount is digits with one decimal comma ("1234,50"); anything else is an invalid parameter. */
    for (const char *c = value, *comma = NULL; c && *c; c++)
        if (*c >= '0' && *c <= '9') op.cents = op.cents * 10 + *c - '0';
        else if (*c != ',' || comma) return -20;
        else comma = c;
    op.active = 1;
    snprintf(op.coupon, sizeof op.coupon, "%s", coupon ? coupon : "");
    snprintf(op.date, sizeof op.date, "%s", date ? date : "");
    snprintf(op.time, sizeof op.time, "%s", time_ ? time_ : "");
    journal("INICIADA funcao=%d cupom=%s restricoes=%s\n", function, op.coupon, extra ? extra : "");
    return CONTINUE;
}

int ContinuaFuncaoSiTefInterativo(int *command, int *field, int *min, int *max, char *buffer, int size, int next)
{
    if (!op.active) return -10;
    out_command = command; out_field = field; out_min = min; out_max = max; out_buffer = buffer; out_size = size;
    snprintf(op.answer, sizeof op.answer, "%s", buffer);
    op.next = next;
    int result = run();
    if (result != CONTINUE) op.active = 0;
    return result;
}

void FinalizaFuncaoSiTefInterativo(int confirm, const char *coupon, const char *date, const char *time_, const char *extra)
{
    const char *number = extra ? strstr(extra, "NumeroPagamentoCupom=") : NULL;
    char wanted[8] = "";
    if (number) snprintf(wanted, sizeof wanted, "%.*s", (int)strcspn(number + 21, "};"), number + 21);
    FILE *in = fopen("CliSiTef.pnd", "r"), *out = fopen("CliSiTef.pnd.new", "w");
    char line[128], kept[32], payment[8];
    long nsu, cancelled;
    while (in && fgets(line, sizeof line, in))
    {
        *kept = 0;
        sscanf(line, "%ld %ld %7s %31[^\n]", &nsu, &cancelled, payment, kept);
        if (strcmp(kept, coupon) || (*wanted && strcmp(payment, wanted)))
        {
            fputs(line, out);
            continue;
        }
        journal("%s cupom=%s pagamento=%s nsu=%06ld\n", confirm ? "CONFIRMADA" : "DESFEITA", kept, payment, nsu);
        if (confirm && cancelled) journal("CANCELADA nsu=%06ld por nsu=%06ld\n", cancelled, nsu);
    }
    if (in) fclose(in);
    fclose(out);
    rename("CliSiTef.pnd.new", "CliSiTef.pnd");
}

int VerificaPresencaPinPad(void)
{
    char port[32] = "";
    ini_get("CliSiTef.ini", "PinPadCompartilhado", "Porta", port, sizeof port);
    return *port && strspn(port, "0123456789") == strlen(port) && atoi(port) > 0;
}

int EscreveMensagemPermanentePinPad(const char *message)
{
    return 0;
}

int ObtemVersao(char *version, char *interactive_version)
{
    strcpy(version, "1.00 (stand-in)");
    strcpy(interactive_version, "1.00");
    return 0;
}
