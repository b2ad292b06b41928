#!/bin/bash
# Stand-in for the DX cluster: builds the server of this folder with mcs (if needed) and runs it
# in the foreground on 127.0.0.1 (port $1, default 7300) with the spot file $2 (default
# spots.txt here). Type "SPOTTER FREQ CALL comment" to send a spot to every client.
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
EXE="$HERE/run/DXCluster.exe"
mkdir -p "$HERE/run"
if [ ! -f "$EXE" ] || [ "$HERE/DXCluster.cs" -nt "$EXE" ]; then
    mcs -out:"$EXE" "$HERE/DXCluster.cs"
fi
exec mono "$EXE" "${1:-7300}" "${2:-$HERE/spots.txt}"
