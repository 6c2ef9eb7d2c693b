/* Card rules shared by the payment stand-ins: the Luhn check, the expiry date and the brand. */
#include <time.h>

static int luhn(const char *digits)
{
    int sum = 0, n = strlen(digits);
    for (int i = 0; i < n; i++)
    {
        int d = digits[n - 1 - i] - '0';
        if (d < 0 || d > 9) return 0;
        if (i % 2) { d *= 2; if (d > 9) d -= 9; }
        sum += d;
    }
    return n >= 13 && sum % 10 == 0;
}

/* MMAA not before the current month. */
static int valid_expiry(const char *mmaa)
{
    time_t now = time(NULL);
    struct tm *today = localtime(&now);
    int month = (mmaa[0] - '0') * 10 + mmaa[1] - '0', year = 2000 + atoi(mmaa + 2);
    return strlen(mmaa) == 4 && month >= 1 && month <= 12 && year * 12 + month >= (today->tm_year + 1900) * 12 + today->tm_mon + 1;
}

/* The brand code (keys of Sitef.Bandeiras) and its network from the card number. */
static const char *brand(const char *card, const char **network)
{
    *network = "00000";
    if (card[0] == '4') { *network = "00004"; return "00001"; }
    if ((card[0] == '5' && card[1] >= '1' && card[1] <= '5') || (strncmp(card, "2221", 4) >= 0 && strncmp(card, "2720", 4) <= 0)) { *network = "00005"; return "00002"; }
    if (!strncmp(card, "34", 2) || !strncmp(card, "37", 2)) { *network = "00006"; return "00004"; }
    if (!strncmp(card, "36", 2) || !strncmp(card, "38", 2)) return "00003";
    if (!strncmp(card, "606282", 6)) return "00012";
    if (!strncmp(card, "35", 2)) return "00011";
    if (!strncmp(card, "50", 2)) return "00013";
    return "00000";
}
