#!/bin/bash
# Starts the Winkeyer stand-in of this folder on a pseudo-terminal, in the background:
#   bash stubs/Winkeyer/start.sh [terminal [log]]
# (defaults run/winkeyer and run/winkeyer.log here). Builds Winkeyer.exe (mcs) and ptylines.so
# (gcc) into run/ when missing or older than their sources, links the terminal to the name
# given and writes socat's pid to <terminal>.pid. Point the CW setup's port at the terminal,
# keying "Winkeyer", and start the program with LD_PRELOAD set to run/ptylines.so (see the
# README). Stop it with: kill "$(cat <terminal>.pid)"
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
RUN="$HERE/run"
PTY="${1:-$RUN/winkeyer}"
LOG="${2:-$RUN/winkeyer.log}"
mkdir -p "$RUN"
if [ ! -f "$RUN/Winkeyer.exe" ] || [ "$HERE/Winkeyer.cs" -nt "$RUN/Winkeyer.exe" ]; then
    mcs -out:"$RUN/Winkeyer.exe" "$HERE/Winkeyer.cs"
fi
if [ ! -f "$RUN/ptylines.so" ] || [ "$HERE/ptylines.c" -nt "$RUN/ptylines.so" ]; then
    gcc -shared -fPIC -O2 -o "$RUN/ptylines.so" "$HERE/ptylines.c" -ldl
fi
: > "$LOG"
# ignoreeof keeps the terminal for the next open after the program closes the port.
socat pty,raw,echo=0,ignoreeof,link="$PTY" EXEC:"mono $RUN/Winkeyer.exe $LOG" &
echo $! > "$PTY.pid"
for i in $(seq 50); do [ -e "$PTY" ] && break; sleep 0.1; done
echo "Winkeyer on $PTY, log $LOG"
