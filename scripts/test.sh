#!/usr/bin/env bash
# Builds everything, starts the stand-ins, runs all tests under Mono and Xvfb, and stops the
# stand-ins again.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Security.slnx
trap 'bash scripts/services.sh stop' EXIT
bash scripts/services.sh start
# The tests run the card program's tools (openssl.exe, pkcs15-tool.exe ...) from its folder.
PATH="$PWD/stubs/shims:$PATH" xvfb-run -a dotnet test Security.slnx --no-build
