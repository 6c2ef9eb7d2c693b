#!/usr/bin/env bash
# The printer is a device: CUPS with cups-pdf queues stands in for it. Starts cupsd and adds the
# queues PDF and EPSON_TM (a name that takes the EPSON margins); each job becomes ~/PDF/job_N-*.pdf.
set -euo pipefail
# Label every file with its job number, so that jobs of the same title do not overwrite each other.
sed -i 's/^#Label 0/Label 1/' /etc/cups/cups-pdf.conf
pgrep -x cupsd >/dev/null || /usr/sbin/cupsd
for queue in PDF EPSON_TM; do
    lpadmin -p $queue -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_noopt.ppd 2>/dev/null
done
