#!/usr/bin/env bash
# Builds everything, starts the stand-ins, runs all tests under Mono and Xvfb, and stops the
# stand-ins again.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Security.slnx
# The program and Mono keep their files under the user's home: the tests get a fresh one.
export NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}" DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}"
export HOME="$PWD/stubs/run/home"
rm -rf "$HOME"
mkdir -p "$HOME"
trap 'bash scripts/services.sh stop' EXIT
bash scripts/services.sh start
# The tests run the card program's tools (openssl.exe, pkcs15-tool.exe ...) from its folder.
PATH="$PWD/stubs/shims:$PATH" xvfb-run -a dotnet test Security.slnx --no-build "$@"
