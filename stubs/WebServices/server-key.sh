#!/bin/bash
# Makes the RSA key ($1) of the web-service stand-in's https certificate (start.sh, tests).
# Mono reads the key's private numbers at their full length, and its TLS cannot use the key when
# one of them then begins with more than eight zero bits (about one key in twenty-five): such a
# key is made again. The numbers' DER lengths (d, then p, q, dp, dq, qinv) tell it.
until openssl genrsa -out "$1" 2048 2>/dev/null && openssl rsa -in "$1" -traditional -outform DER 2>/dev/null \
    | openssl asn1parse -inform DER \
    | awk '/INTEGER/ { n++; l = $0; sub(/.*l= */, "", l); if ((n == 4 && l + 0 < 256) || (n > 4 && l + 0 < 128)) short = 1 } END { exit short }'; do
    :
done
