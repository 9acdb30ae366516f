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

# True when something answers an SNTP request on 127.0.0.1:123.
ntp_answers() {
    (exec 3<>/dev/udp/127.0.0.1/123
     printf "\\033$(printf '\\0%.0s' $(seq 1 47))" >&3
     [ "$(timeout 1 head -c 48 <&3 2>/dev/null | wc -c)" = 48 ])
}

start() {
    bash stubs/setup.sh
    # pcscd with vsmartcard's vpcd driver gives two virtual readers; the virtual PIV card sits
    # in the first.
    if ! pgrep -x pcscd >/dev/null; then
        pcscd --foreground > $run/pcscd.log 2>&1 &
        echo $! > $run/pcscd.pid
    fi
    mono stubs/vcard/bin/Debug/net48/vcard.exe $run > $run/vcard.log 2>&1 &
    echo $! > $run/vcard.pid
    # The host stand-in starts from a fresh copy of its data each time.
    cp stubs/host/hostdata.txt $run/hostdata.txt
    rm -f $run/hostdata.smf
    mono stubs/host/bin/Debug/net48/ezHost.exe $run/hostdata.txt "$HOST_PORT" "$HOST_TLS_PORT" $run/host.pfx ezhost > $run/host.log 2>&1 &
    echo $! > $run/host.pid
    wait_port "$HOST_PORT"
    # The time servers: chrony on 127.0.0.1:123.
    { cat stubs/chrony.conf; echo "pidfile $PWD/$run/chronyd.pidfile"; } > $run/chrony.conf
    chronyd -x -d -f $run/chrony.conf > $run/chrony.log 2>&1 &
    echo $! > $run/chrony.pid
    # The card certificate's issuer: its certificate and its OCSP responder over HTTP, at the
    # URLs the card certificate names; Mono trusts it for this user so that chains build.
    busybox httpd -f -p 127.0.0.1:5580 -h $run/www &
    echo $! > $run/httpd.pid
    certmgr -add -c Trust $run/ca.crt > /dev/null
    wait_port 5580
    for _ in $(seq 1 20); do ntp_answers && break; sleep 0.2; done
    for _ in $(seq 1 100); do
        opensc-tool -r 0 --atr >/dev/null 2>&1 && return 0
        sleep 0.1
    done
    echo "the virtual card did not reach vpcd" >&2
    return 1
}

stop() {
    pids=""
    for pidfile in $run/*.pid; do
        [ -f "$pidfile" ] || continue
        pids="$pids $(cat "$pidfile")"
        rm -f "$pidfile"
    done
    [ -n "$pids" ] || return 0
    kill $pids 2>/dev/null || true
    # Wait until they have ended (a zombie waits for its parent, which is this script's caller).
    for _ in $(seq 1 50); do
        alive=""
        for pid in $pids; do
            grep -qs '^State:[[:space:]]*[^Z]' /proc/"$pid"/status && alive=1
        done
        [ -z "$alive" ] && return 0
        sleep 0.1
    done
}

"$1"
