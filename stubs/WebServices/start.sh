#!/bin/bash
# Stand-in for the web services the program calls: builds (if needed) and starts the small server
# of this folder in the background, on ports 80 and 443 of 127.0.0.1. For hand runs (the README's
# start command); run as root, as it edits /etc/hosts and the trusted certificates. Tests never
# run it.
#   - copies the data files it serves from src/ (country files) and writes the program list
#     with the version in src/Constants.cs, so no update is offered;
#   - points each host name that has a folder in data/ at 127.0.0.1 in /etc/hosts (only if missing);
#   - makes a certificate authority and a server certificate for those names, and makes Mono
#     trust the authority system-wide (update-ca-certificates runs Debian's cert-sync hook), so it
#     holds for every HOME the program runs with.
# Stop the server with: kill "$(cat stubs/WebServices/run/server.pid)"
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
SRC="$(cd "$HERE/../../src" && pwd)"
DATA="$HERE/data"
RUN="$HERE/run"
EXE="$HERE/bin/Debug/net48/WebServices.exe"
mkdir -p "$RUN"

# Build when the server is missing or older than its sources.
if [ ! -f "$EXE" ] || [ -n "$(find "$HERE" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$EXE")" ]; then
    dotnet build "$HERE/WebServices.csproj" -nologo -v q
fi

# Data copied from src/: cp -p keeps the file's time, so Last-Modified only changes with the file.
mkdir -p "$DATA/www.country-files.com/fenvidex" "$DATA/www.contactlog.example/downloads"
cp -p "$SRC/arrlpre3.txt" "$SRC/ADIFCnt.txt" "$DATA/www.country-files.com/fenvidex/"
bash "$HERE/callbook-data.sh" "$SRC" "$DATA"

# Program list (name|version|size|file|MD5, CRLF lines) naming the version being run. Rewritten
# only when it changes, so its Last-Modified stays put between starts.
VERSION="$(sed -n 's/.*ProgramVersion = "\([^"]*\)".*/\1/p' "$SRC/Constants.cs")"
printf "Stand-in program list: the program at its current version (no setup file is served)\r\nFENVIDEX's Amateur Contact Log|%s|0|ACLogSetup.exe|\r\n" "$VERSION" > "$RUN/ProgramList.txt"
cmp -s "$RUN/ProgramList.txt" "$DATA/www.contactlog.example/downloads/ProgramList.txt" \
    || cp "$RUN/ProgramList.txt" "$DATA/www.contactlog.example/downloads/ProgramList.txt"

# Host names: one per data folder.
HOSTS="$(cd "$DATA" && ls -d */ | tr -d / | sort)"
for h in $HOSTS; do
    if ! grep -qE "^[^#]*[[:space:]]${h//./\\.}([[:space:]]|\$)" /etc/hosts; then
        echo "127.0.0.1 $h" >> /etc/hosts
        echo "Added $h to /etc/hosts"
    fi
done

# Certificates: the authority once; the server certificate again whenever the host names change.
# The authority's name carries its creation time: cert-sync files certificates under a hash of
# the name, so a new authority with the old name would be removed along with the old one.
CERTS="$RUN/certs"
mkdir -p "$CERTS"
if [ ! -f "$CERTS/ca.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$CERTS/ca.key" -out "$CERTS/ca.crt" \
        -subj "/CN=ZalleDor web services stand-in CA $(date -u +%Y%m%d%H%M%S)" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
fi
if [ ! -f "$CERTS/server.crt" ] || [ "$(cat "$CERTS/hosts.txt" 2>/dev/null)" != "$HOSTS" ]; then
    SAN="$(for h in $HOSTS; do printf "DNS:%s," "$h"; done)"
    bash "$HERE/server-key.sh" "$CERTS/server.key"
    openssl req -new -key "$CERTS/server.key" -out "$CERTS/server.csr" \
        -subj "/CN=ZalleDor web services stand-in" 2>/dev/null
    printf "subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n" \
        "${SAN%,}" > "$CERTS/server.ext"
    openssl x509 -req -in "$CERTS/server.csr" -CA "$CERTS/ca.crt" -CAkey "$CERTS/ca.key" -CAcreateserial \
        -days 3650 -extfile "$CERTS/server.ext" -out "$CERTS/server.crt" 2>/dev/null
    echo "$HOSTS" > "$CERTS/hosts.txt"
fi
# Where Mono's HttpListener looks for the certificate of port 443 (under XDG_CONFIG_HOME, set below).
LISTENER="$RUN/config/.mono/httplistener"
mkdir -p "$LISTENER"
openssl x509 -in "$CERTS/server.crt" -outform DER -out "$LISTENER/443.cer"
openssl rsa -in "$CERTS/server.key" -outform PVK -pvk-none -out "$LISTENER/443.pvk" 2>/dev/null
# Trusted system-wide: the program runs with a fresh HOME, so a user store (cert-sync --user)
# would have to be made under that same HOME each time.
if ! cmp -s "$CERTS/ca.crt" /usr/local/share/ca-certificates/zalledor-webservices-ca.crt; then
    cp "$CERTS/ca.crt" /usr/local/share/ca-certificates/zalledor-webservices-ca.crt
    update-ca-certificates > "$RUN/cert-sync.log" 2>&1
fi

# Start, unless this folder's server already runs.
if [ -f "$RUN/server.pid" ] && grep -qs WebServices.exe "/proc/$(cat "$RUN/server.pid")/cmdline"; then
    echo "Web services stand-in already running (pid $(cat "$RUN/server.pid"))"
    exit 0
fi
XDG_CONFIG_HOME="$RUN/config" nohup mono "$EXE" "$DATA" 80 443 > "$RUN/server.log" 2>&1 &
echo $! > "$RUN/server.pid"
sleep 1
if ! kill -0 "$(cat "$RUN/server.pid")" 2>/dev/null; then
    cat "$RUN/server.log"
    exit 1
fi
echo "Web services stand-in started (pid $(cat "$RUN/server.pid")), log $RUN/server.log"
