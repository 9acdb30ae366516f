#!/usr/bin/env bash
# Makes the stand-ins' test data in stubs/run with openssl; none of it is kept in the repository,
# and what is near its expiry is made again:
# - the host stand-in's TLS certificate (CN=MyServer, the server name the library checks by default).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p run
fresh() { [ -f "$1" ] && openssl x509 -in "$1" -noout -checkend 86400 >/dev/null; }

if ! fresh run/host.crt || [ ! -f run/host.pfx ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout run/host.key -out run/host.crt -days 30 -subj /CN=MyServer 2>/dev/null
    openssl pkcs12 -export -legacy -in run/host.crt -inkey run/host.key -out run/host.pfx -passout pass:ezhost
fi
