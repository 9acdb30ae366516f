#!/usr/bin/env bash
# Builds and starts the card program under Mono with the stand-ins it needs, and stops them
# when the program ends. A first run gets a Config.xml that names the local time server.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Security.slnx
trap 'bash scripts/services.sh stop' EXIT
bash scripts/services.sh start
if [ ! -f "$HOME/ezPIVCard/Config.xml" ]; then
    mkdir -p "$HOME/ezPIVCard"
    cp melleLor/Config.xml "$HOME/ezPIVCard/Config.xml"
fi
(cd melleLor/bin/Debug/net48 && PATH="$PWD:$PATH" mono ezPIVCard.exe)
