#!/usr/bin/env bash
# Makes a local certificate authority and a certificate for localhost that the cloud stand-in
# serves, and has the system and Mono (Debian's ca-certificates-mono) trust the authority.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p certs && cd certs
if [ ! -f localhost.crt ]; then
  # A name of its own each time, so that Mono's store takes a new authority beside an older one.
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=BoxOffice cloud stand-in CA $(date +%s%N)" \
    -keyout ca.key -out ca.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout localhost.key -out localhost.csr 2>/dev/null
  printf "subjectAltName=DNS:localhost\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n" > san.ext
  openssl x509 -req -in localhost.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 \
    -extfile san.ext -out localhost.crt 2>/dev/null
fi
SUDO=""; [ "$(id -u)" -eq 0 ] || SUDO="sudo"
$SUDO cp ca.crt /usr/local/share/ca-certificates/boxoffice-cloud-stand-in.crt
$SUDO update-ca-certificates >/dev/null
