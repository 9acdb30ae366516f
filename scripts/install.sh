#!/usr/bin/env bash
# Installs the Debian packages that the build, the tests and the stand-ins need (run as root).
set -euo pipefail
packages="mono-complete xvfb xauth openssl pcscd vsmartcard-vpcd opensc libpcsclite1 chrony busybox"
missing=""
for p in $packages; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y $missing
fi
