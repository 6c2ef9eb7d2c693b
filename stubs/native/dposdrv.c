/* Stand-in for the D-TEF client library (libdposdrv.so), with its server and the pin pad, which
   cannot be had here: the calls Direcao uses. It reads the settings Direcao wrote (dposdrv.ini) and
   its data (dposdrv.dat: the card in the pin pad, what the operator types for a recharge, the PBM
   networks, authorizations and medicines) from the folder it was loaded from, and keeps there its
   NSU counter (dposdrv.nsu), its journal (dposdrv.jrn, which also tells what became of each sale),
   the data of the last transaction (dposdrv.ult) and each transaction's receipts
   (dposdrv.<control>). It shows no screens: each transaction answers from its input and that data;
   a sale stays pending until confirmed or undone, and only a confirmed one not cancelled can be
   cancelled. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include "ini.h"
#include "cards.h"

#define MEDICINE 142

static char folder[4096], company[16], terminal[16], last_error[256];
static int ready;
static long pending[64], pendings;
static struct { long control; char coupon[32], network[8], authorization[32]; } queries[64];
static int query_count;

static const char *in_folder(const char *name)
{
    static char path[4200];
    snprintf(path, sizeof path, "%s/%s", folder, name);
    return path;
}

static int fail(int code, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(last_error, sizeof last_error, format, args);
    va_end(args);
    return code;
}

static void journal(const char *what, long control)
{
    FILE *f = fopen(in_folder("dposdrv.jrn"), "a");
    if (f) { fprintf(f, "%s controle=%06ld\n", what, control); fclose(f); }
}

/* Keeps the data of the last transaction for DadosUltimaTransacao and the reprint. */
static void last_transaction(const char *format, ...)
{
    va_list args;
    FILE *f = fopen(in_folder("dposdrv.ult"), "w");
    va_start(args, format);
    if (f) { vfprintf(f, format, args); fclose(f); }
    va_end(args);
}

static long next_control(void)
{
    return next_number(in_folder("dposdrv.nsu"));
}

/* The first line of dposdrv.dat that starts with key, after it; NULL when none. */
static char *data_line(const char *key, char *line, size_t size, FILE **f)
{
    if (!*f && !(*f = fopen(in_folder("dposdrv.dat"), "r"))) return NULL;
    while (fgets(line, size, *f))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (!strncmp(line, key, strlen(key))) return line + strlen(key);
    }
    fclose(*f);
    *f = NULL;
    return NULL;
}

/* Where the receipts of a transaction are kept. */
static const char *receipt_file(long control)
{
    char name[32];
    snprintf(name, sizeof name, "dposdrv.%06ld", control);
    return in_folder(name);
}

static const char *now(void)
{
    static char text[32];
    time_t t = time(NULL);
    strftime(text, sizeof text, "%d/%m/%Y %H:%M:%S", localtime(&t));
    return text;
}

int InicializaDPOS(void)
{
    Dl_info info;
    dladdr((void *)InicializaDPOS, &info);
    snprintf(folder, sizeof folder, "%s", info.dli_fname);
    *strrchr(folder, '/') = 0;
    ready = 0;
    if (!ini_get(in_folder("dposdrv.ini"), "DPOS", "Empresa", company, sizeof company) || !*company ||
        !ini_get(in_folder("dposdrv.ini"), "DPOS", "Terminal", terminal, sizeof terminal) || !*terminal)
        return fail(1, "Empresa e terminal não configurados em %s", in_folder("dposdrv.ini"));
    ready = 1;
    return 0;
}

/* A card sale of the card in the pin pad: kind is its name on the receipt. */
static int card_sale(const char *kind, const char *value, const char *coupon, char *control, int form, int installments)
{
    char line[512], card[32] = "", expiry[8] = "", lines[2][1024];
    FILE *f = NULL;
    const char *network, *code;
    long cents = atol(value), number, nsu;
    if (!ready) return fail(2, "D-TEF não inicializado");
    if (cents <= 0) return fail(3, "Valor da transação não informado");
    char *found = data_line("CARTAO ", line, sizeof line, &f);
    if (f) fclose(f);
    if (!found || sscanf(found, "%31s %7s", card, expiry) != 2) return fail(4, "Nenhum cartão no pinpad");
    if (!luhn(card)) return fail(14, "Transação negada: cartão inválido");
    if (!valid_expiry(expiry)) return fail(54, "Transação negada: cartão vencido");
    if ((form == 2 || form == 3) && installments < 2) return fail(12, "Transação negada: número de parcelas inválido");
    code = brand(card, &network);
    number = next_control();
    nsu = 100000000 + number;
    for (int i = 0; i < 2; i++)
        snprintf(lines[i], sizeof lines[i], "%s%s\nEMPRESA: %s TERMINAL: %s\nCARTAO: ************%s BANDEIRA: %s\nVALOR: R$ %ld,%02ld%s\nCUPOM: %s  %s\nNSU: %09ld  CONTROLE: %06ld\n",
            i ? "" : "D-TEF ", kind, company, terminal, card + strlen(card) - 4, code, cents / 100, cents % 100,
            installments > 1 ? " PARCELADO" : "", coupon, now(), nsu, number);
    receipt_save(receipt_file(number), lines[0], lines[1]);
    last_transaction("000-000 = CRT\r\n001-000 = %06ld\r\n002-000 = %s\r\n003-000 = %ld\r\n009-000 = 0\r\n010-000 = %s\r\n012-000 = %09ld\r\n"
        "013-000 = %06ld\r\n017-000 = %d\r\n018-000 = %d\r\n040-000 = %s\r\n999-999 = 0\r\n",
        number, coupon, cents, network, nsu, (nsu * 7919 + cents) % 1000000, form, installments, code);
    if (pendings < 64) pending[pendings++] = number;
    sprintf(control, "%06ld", number);
    return 0;
}

int TransacaoCartaoDebito(const char *value, const char *coupon, char *control)
{
    return card_sale("DEBITO", value, coupon, control, 1, 1);
}

int TransacaoCartaoCreditoCompleta(const char *value, const char *coupon, char *control, const char *type, const char *installments,
    const char *installment_value, const char *fee, const char *may_change, char *reserved)
{
    return card_sale("CREDITO", value, coupon, control, atoi(type), atoi(installments));
}

int TransacaoCartaoVoucher(const char *value, const char *coupon, char *control)
{
    return card_sale("VOUCHER", value, coupon, control, 1, 1);
}

int TransacaoCartaoPrivateLabelCompleta(const char *value, const char *coupon, char *control, const char *type, const char *installments,
    const char *down_payment, const char *fee, const char *may_change, char *reserved)
{
    return card_sale("PRIVATE LABEL", value, coupon, control, atoi(type), atoi(installments));
}

/* The carrier, phone and amount are what the operator types on the client's screens: the data
   file's RECARGA line. */
int TransacaoCelular(const char *value, const char *coupon, char *control)
{
    char line[512], carrier[16], phone[16], cents[16], kind[64];
    FILE *f = NULL;
    char *typed = data_line("RECARGA ", line, sizeof line, &f);
    if (f) fclose(f);
    if (!typed || sscanf(typed, "%15s %15s %15s", carrier, phone, cents) != 3) return fail(3, "Nenhuma recarga informada");
    snprintf(kind, sizeof kind, "RECARGA DE CELULAR %s %s", carrier, phone);
    return card_sale(kind, cents, coupon, control, 1, 1);
}

/* control holds the NSU of the payment to cancel and takes the cancellation's control. */
int TransacaoCancelamentoPagamento(char *control)
{
    char key[32];
    long original = atol(control) - 100000000, number;
    if (!ready) return fail(2, "D-TEF não inicializado");
    snprintf(key, sizeof key, "controle=%06ld\n", original);
    if (!lines_with(in_folder("dposdrv.jrn"), "CONFIRMADA", key)) return fail(25, "Transação %s não encontrada", control);
    if (lines_with(in_folder("dposdrv.jrn"), "CANCELADA", key)) return fail(28, "Transação %s já cancelada", control);
    number = next_control();
    char receipt[512];
    snprintf(receipt, sizeof receipt, "CANCELAMENTO\nEMPRESA: %s TERMINAL: %s\nNSU CANCELADO: %09ld\n%s\nNSU: %09ld  CONTROLE: %06ld\n",
        company, terminal, 100000000 + original, now(), 100000000 + number, number);
    receipt_save(receipt_file(number), receipt, receipt);
    last_transaction("000-000 = CNC\r\n001-000 = %06ld\r\n009-000 = 0\r\n012-000 = %09ld\r\n025-000 = %09ld\r\n999-999 = 0\r\n",
        number, 100000000 + number, 100000000 + original);
    journal("CANCELADA", original);
    sprintf(control, "%06ld", number);
    return 0;
}

int TransacaoReimpressaoCupom(void)
{
    if (!ready) return fail(2, "D-TEF não inicializado");
    char *kept = ini_load(in_folder("dposdrv.ult"));
    int none = !*kept;
    free(kept);
    return none ? fail(6, "Nenhuma transação para reimprimir") : 0;
}

static int finish(const char *control, const char *what)
{
    for (int i = 0; i < pendings; i++)
        if (pending[i] == atol(control))
        {
            journal(what, pending[i]);
            pending[i] = pending[--pendings];
            return 0;
        }
    return fail(5, "Transação %s não está pendente", control);
}

int ConfirmaCartao(const char *control) { return finish(control, "CONFIRMADA"); }
int DesfazCartao(const char *control) { return finish(control, "DESFEITA"); }
int FinalizaTransacao(void) { return 0; }

int ObtemComprovanteTransacao(const char *control, char *receipt, char *reduced)
{
    char *second, *kept = receipt_load(receipt_file(atol(control)), &second);
    if (!kept) return fail(6, "Comprovante %s não encontrado", control);
    strcpy(receipt, kept);
    strcpy(reduced, second);
    free(kept);
    return 0;
}

int DadosUltimaTransacao(char *data)
{
    char *kept = ini_load(in_folder("dposdrv.ult"));
    strcpy(data, kept);
    free(kept);
    return 0;
}
int ObtemUltimoErro(char *error) { strcpy(error, last_error); return 0; }

int ConsultaParametrosPBM(const char *coupon, char *count, char *networks, char *message)
{
    char line[512], *record;
    FILE *f = NULL;
    int n = 0;
    *networks = 0;
    if (!ready) return fail(2, "D-TEF não inicializado");
    while ((record = data_line("REDE ", line, sizeof line, &f)))
    {
        strcat(networks, record);
        n++;
    }
    sprintf(count, "%02d", n);
    strcpy(message, n ? "Selecione a rede PBM" : "Nenhuma rede PBM");
    return 0;
}

/* The medicines authorized under that network and number, with their card and CRM; the record
   of the network in record39. 0 when there is none. */
static int authorization(const char *network, const char *number, char *record39, char *card, char *crm, char *medicines, int *count)
{
    char line[512], *found, net[8], auth[32];
    FILE *f = NULL;
    int matched = 0;
    *record39 = 0;
    while ((found = data_line("REDE ", line, sizeof line, &f)))
        if (!strncmp(found, network, 5)) snprintf(record39, 40, "%s", found);
    if (!*record39) return 0;
    *count = 0;
    *medicines = 0;
    while ((found = data_line("", line, sizeof line, &f)))
    {
        if (matched && strncmp(found, "MEDICAMENTO ", 12)) break;
        if (!strncmp(found, "AUTORIZACAO ", 12))
            matched = sscanf(found + 12, "%7s %31s %31s %63s", net, auth, card, crm) == 4 && !strcmp(net, network) && atol(auth) == atol(number);
        else if (matched && !strncmp(found, "MEDICAMENTO ", 12))
        {
            strncat(medicines, found + 12, MEDICINE);
            (*count)++;
        }
    }
    if (f) fclose(f);
    return *count > 0;
}

/* The number in the length characters of a medicine record from offset: the quantity at 13 (4),
   the maximum price at 17 and the price with the benefit at 26 (9, in cents). */
static long number_at(const char *medicine, int offset, int length)
{
    char field[16] = "";
    return atol(strncpy(field, medicine + offset, length));
}

/* Totals of the records in cents: the maximum price, what the customer pays with the benefit. */
static void totals(const char *medicines, int count, long *total, long *sight)
{
    *total = *sight = 0;
    for (int i = 0; i < count; i++)
    {
        const char *m = medicines + i * MEDICINE;
        *total += number_at(m, 13, 4) * number_at(m, 17, 9);
        *sight += number_at(m, 13, 4) * number_at(m, 26, 9);
    }
}

int ConsultaProdutosPBM(const char *coupon, const char *network, const char *track1, const char *track2, const char *typed, const char *number,
    char *crm, char *sale_type, char *total, char *sight, char *card_value, char *accredited, char *count, char *medicines, char *reserved, char *control, char *message)
{
    char record[40], card[32];
    int n;
    long sum, paid;
    if (!ready) return fail(2, "D-TEF não inicializado");
    if (!authorization(network, number, record, card, crm, medicines, &n)) return fail(21, "Autorização %s não encontrada na rede %s", number, network);
    if (record[25] == 'S' && strcmp(card, typed)) return fail(22, "Cartão não corresponde à autorização");
    totals(medicines, n, &sum, &paid);
    long query = next_control();
    sprintf(sale_type, "1");
    sprintf(total, "%ld", sum);
    sprintf(sight, "%ld", paid);
    sprintf(card_value, "%ld", sum - paid);
    sprintf(accredited, "%s", company);
    sprintf(count, "%d", n);
    *reserved = 0;
    sprintf(control, "%06ld", query);
    sprintf(message, "Consulta PBM aprovada");
    if (query_count < 64)
    {
        queries[query_count].control = query;
        snprintf(queries[query_count].coupon, 32, "%s", coupon);
        snprintf(queries[query_count].network, 8, "%s", network);
        snprintf(queries[query_count++].authorization, 32, "%s", number);
    }
    return 0;
}

int TransacaoVendaPBM(char *total, const char *coupon, const char *network, const char *track1, const char *track2, const char *typed, const char *number,
    const char *query_control, const char *crm_in, const char *sale_type, const char *sight_in, const char *card_in, const char *accredited, const char *rule,
    char *count, char *medicines, char *reserved, char *control, char *network_control, char *message)
{
    char record[40], card[32], crm[64], authorized[MEDICINE * 64 + 1], receipt[8192], line[256];
    int n, sold = atoi(count), known = 0;
    long sum, paid;
    if (!ready) return fail(2, "D-TEF não inicializado");
    for (int i = 0; i < query_count; i++)
        known |= queries[i].control == atol(query_control) && !strcmp(queries[i].coupon, coupon) && !strcmp(queries[i].network, network) && atol(queries[i].authorization) == atol(number);
    if (!known) return fail(23, "Consulta PBM %s não encontrada para o cupom %s", query_control, coupon);
    authorization(network, number, record, card, crm, authorized, &n);
    if (sold < 1 || (int)strlen(medicines) < sold * MEDICINE) return fail(24, "Medicamentos da venda inválidos");
    for (int i = 0; i < sold; i++)
    {
        const char *m = medicines + i * MEDICINE;
        int allowed = 0;
        for (int j = 0; j < n; j++)
            allowed |= !strncmp(authorized + j * MEDICINE, m, 13) && strncmp(m + 13, authorized + j * MEDICINE + 13, 4) <= 0 &&
                !strncmp(m + 17, authorized + j * MEDICINE + 17, 18);
        if (!allowed) return fail(24, "Medicamento %.13s não autorizado", m);
    }
    medicines[sold * MEDICINE] = 0;
    totals(medicines, sold, &sum, &paid);
    long number_sale = next_control();
    snprintf(receipt, sizeof receipt, "VENDA PBM - %.20s\nEMPRESA: %s TERMINAL: %s\nAUTORIZACAO: %s\nCUPOM: %s  %s\n", record + 5, company, terminal, number, coupon, now());
    for (int i = 0; i < sold; i++)
    {
        const char *m = medicines + i * MEDICINE;
        snprintf(line, sizeof line, "%.40s\n  %.13s %ld x R$ %ld,%02ld\n", m + 35, m, number_at(m, 13, 4), number_at(m, 26, 9) / 100, number_at(m, 26, 9) % 100);
        strcat(receipt, line);
    }
    snprintf(line, sizeof line, "TOTAL: R$ %ld,%02ld\nA PAGAR: R$ %ld,%02ld\nCONTROLE: %06ld", sum / 100, sum % 100, paid / 100, paid % 100, number_sale);
    strcat(receipt, line);
    receipt_save(receipt_file(number_sale), receipt, receipt);
    sprintf(total, "%ld", sum);
    sprintf(count, "%d", sold);
    *reserved = 0;
    sprintf(control, "%06ld", number_sale);
    sprintf(network_control, "%09ld", 300000000 + number_sale);
    sprintf(message, "Venda PBM aprovada");
    journal("PBM VENDA", number_sale);
    return 0;
}

/* Journals what of the PBM sale with that control, as the journal tells it: sold and not
   cancelled, and not confirmed either unless confirmed_too. */
static int pbm_status(const char *control, int confirmed_too, const char *what)
{
    char key[32];
    const char *jrn = in_folder("dposdrv.jrn");
    snprintf(key, sizeof key, "controle=%06ld\n", atol(control));
    if (!lines_with(jrn, "PBM VENDA", key) || lines_with(jrn, "PBM CANCELADA", key) || (!confirmed_too && lines_with(jrn, "PBM CONFIRMADA", key)))
        return fail(26, "Venda PBM %s não encontrada", control);
    journal(what, atol(control));
    return 0;
}

int ConfirmaVendaPBM(const char *control) { return pbm_status(control, 0, "PBM CONFIRMADA"); }
int TransacaoCancelamentoVendaPBM(const char *control) { return pbm_status(control, 1, "PBM CANCELADA"); }

int TransacaoReimpressaoVendaPBM(void)
{
    return lines_with(in_folder("dposdrv.jrn"), "PBM VENDA", "") ? 0 : fail(27, "Nenhuma venda PBM para reimprimir");
}
