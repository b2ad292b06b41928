#!/bin/bash
# Stand-in data for the call books (Callbooks.cs), the call-to-state list and the country-file download (File >
# Download Country Files), prepared in a data folder of the web services stand-in. start.sh runs
# it on data/; the tests run it on a copy.   Usage: callbook-data.sh SRCFOLDER DATAFOLDER
set -e
SRC="$1"
DATA="$2"
# Hosts that Callbooks.cs answers from callbook.txt alone: a folder each, so start.sh names them.
mkdir -p "$DATA/www.hamqth.com" "$DATA/hamcall.net" "$DATA/api.hamdb.org" "$DATA/callook.info" \
    "$DATA/www.country-files.com/fenvidex" "$DATA/www.fenvidex.example/downloads"

# cp -p keeps the file's time, so Last-Modified only changes with the file.
CF="$DATA/www.country-files.com/fenvidex"
cp -p "$SRC/arrlpre3.txt" "$SRC/ADIFCnt.txt" "$CF/"
# No line of the program reads the CQ WW list apart from copying it: the DXCC list stands in.
cp -p "$SRC/arrlpre3.txt" "$CF/cqwwpre3.txt"

DL="$DATA/www.fenvidex.example/downloads"
# Country to master prefix (read by no line either): each country's first plain prefix.
awk -F, '!/^#/ && $1 !~ /^=/ && NF > 2 && !seen[$2]++ { print $2 "," $1 }' "$SRC/arrlpre3.txt" > "$DL/CountryToMasterPrefix.txt"
touch -r "$SRC/arrlpre3.txt" "$DL/CountryToMasterPrefix.txt"
for f in BandPlan.txt ModeList.txt SubModeList.txt countie.txt 13Colonies.txt Route66.txt; do
    if [ -f "$SRC/$f" ]; then
        cp -p "$SRC/$f" "$DL/"
    elif [ ! -f "$DL/$f" ]; then
        # The download stops at the first file missing, so one that src/ lacks is served empty.
        printf '# %s: none shipped yet\r\n' "$f" > "$DL/$f"
    fi
done

# Call to US state ("CALL|ST", read by DXFiltering.LoadCallStateListFile): the USA calls of
# callbook.txt that give a state.
CS="$DATA/www.contactlog.example/downloads"
mkdir -p "$CS"
awk -F'|' '$12 == "USA" && $9 != "" { print $1 "|" $9 }' "$DATA/callbook.txt" > "$CS/CallStateList.txt"
touch -r "$DATA/callbook.txt" "$CS/CallStateList.txt"
