#!/bin/sh
# Stand-in for the test CA's OCSP responder: a CGI script that busybox httpd runs for each
# request; Debian's openssl answers it from the CA's index (stubs/run/index.txt).
cd "$(dirname "$0")/../.." || exit 1
printf 'Content-Type: application/ocsp-response\r\n\r\n'
exec openssl ocsp -index index.txt -CA ca.crt -rsigner ca.crt -rkey ca.key -reqin /dev/stdin -respout /dev/stdout 2>/dev/null
