#!/usr/bin/env bash
# Installs what a new machine lacks to build, test and start the library (Debian's Mono,
# Xvfb, CUPS with the cups-pdf printer, and poppler-utils whose pdftotext the print test reads
# the printed PDF with), starts CUPS and adds the PDF printer queue.
set -euo pipefail
missing=""
for package in mono-complete xvfb xauth cups printer-driver-cups-pdf poppler-utils; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
    cupsd
    for _ in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
    lpadmin -d PDF
fi
