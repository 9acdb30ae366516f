#!/usr/bin/env bash
# Starts (start) or stops (stop) the stand-ins that the program and the tests talk to.
# Run after the build; what is started is written to stubs/run/*.pid.
set -euo pipefail
cd "$(dirname "$0")/.."
run=stubs/run
HOST_PORT=${HOST_PORT:-5500}
HOST_TLS_PORT=${HOST_TLS_PORT:-5501}

wait_port() {
    for _ in $(seq 1 100); do
        (exec 3<>/dev/tcp/127.0.0.1/"$1") 2>/dev/null && return 0
        sleep 0.1
    done
    echo "nothing listens on 127.0.0.1:$1" >&2
    return 1
}

start() {
    bash stubs/setup.sh
    # The host stand-in starts from a fresh copy of its data each time.
    cp stubs/host/hostdata.txt $run/hostdata.txt
    rm -f $run/hostdata.smf
    mono stubs/host/bin/Debug/net48/ezHost.exe $run/hostdata.txt "$HOST_PORT" "$HOST_TLS_PORT" $run/host.pfx ezhost > $run/host.log 2>&1 &
    echo $! > $run/host.pid
    wait_port "$HOST_PORT"
}

stop() {
    for pidfile in $run/*.pid; do
        [ -f "$pidfile" ] || continue
        kill "$(cat "$pidfile")" 2>/dev/null || true
        rm -f "$pidfile"
    done
}

"$1"
