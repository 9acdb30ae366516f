#!/usr/bin/env bash
# Makes the stand-ins' test data in stubs/run with openssl; none of it is kept in the repository,
# and what is near its expiry is made again:
# - the host stand-in's TLS certificate (CN=MyServer, the server name the library checks by default);
# - a test CA and the virtual PIV card's data: an RSA-2048 key, its PIV Authentication
#   certificate from that CA (its subject only a CN), a FASC-N, a GUID and a PIN (card.txt);
# - what the CA's stand-in services serve: its certificate (www/ca.p7c, as issuers publish it)
#   and its OCSP responder (www/cgi-bin/ocsp, answering from index.txt).
# Each test CA gets its own name, so a program that keeps an earlier one apart finds the new one.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p run
fresh() { [ -f "$1" ] && openssl x509 -in "$1" -noout -checkend 86400 >/dev/null; }

if ! fresh run/host.crt || [ ! -f run/host.pfx ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout run/host.key -out run/host.crt -days 30 -subj /CN=MyServer 2>/dev/null
    openssl pkcs12 -export -legacy -in run/host.crt -inkey run/host.key -out run/host.pfx -passout pass:ezhost
fi

# A federal PKI policy (PIV Authentication), so the card classes as a PIV card.
policy=2.16.840.1.101.3.2.1.3.13
if ! fresh run/card.crt || ! fresh run/ca.crt; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout run/ca.key -out run/ca.crt -days 30 \
        -subj "/O=Security Test/CN=Security Test CA $(date +%Y%m%d%H%M%S)" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
        -addext "subjectKeyIdentifier=hash" -addext "certificatePolicies=$policy" 2>/dev/null
    openssl genrsa -out run/card.key 2048 2>/dev/null
    openssl req -new -key run/card.key -subj "/CN=PIV Test User" -out run/card.csr
    cat > run/card.ext <<EXT
basicConstraints=CA:FALSE
keyUsage=critical,digitalSignature
subjectKeyIdentifier=hash
authorityKeyIdentifier=keyid
certificatePolicies=$policy
authorityInfoAccess=caIssuers;URI:http://127.0.0.1:5580/ca.p7c,OCSP;URI:http://127.0.0.1:5580/cgi-bin/ocsp
EXT
    openssl x509 -req -in run/card.csr -CA run/ca.crt -CAkey run/ca.key -CAcreateserial -days 30 \
        -extfile run/card.ext -out run/card.crt 2>/dev/null
    openssl x509 -in run/card.crt -outform der -out run/card.der
    {
        echo "FASCN $(openssl rand -hex 25 | tr a-f A-F)"
        echo "GUID $(openssl rand -hex 16 | tr a-f A-F)"
        echo "EXPIRY $(date -d '+30 days' +%Y%m%d)"
        echo "PIN 123456"
    } > run/card.txt
    mkdir -p run/www/cgi-bin
    cp ocsp.cgi run/www/cgi-bin/ocsp
    openssl crl2pkcs7 -nocrl -certfile run/ca.crt -outform DER -out run/www/ca.p7c
    printf 'V\t%s\t\t%s\tunknown\t%s\n' \
        "$(date -u -d "$(openssl x509 -in run/card.crt -noout -enddate | cut -d= -f2)" +%y%m%d%H%M%SZ)" \
        "$(openssl x509 -in run/card.crt -noout -serial | cut -d= -f2)" \
        "$(openssl x509 -in run/card.crt -noout -subject -nameopt compat | sed 's/^subject=//')" > run/index.txt
fi
