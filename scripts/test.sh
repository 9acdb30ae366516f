#!/usr/bin/env bash
# Builds everything, starts the stand-ins, runs all tests under Mono and Xvfb, and stops the
# stand-ins again.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Security.slnx
trap 'bash scripts/services.sh stop' EXIT
bash scripts/services.sh start
xvfb-run -a dotnet test Security.slnx --no-build
