#!/usr/bin/env bash
# Builds the native stand-ins (PRJECT64, advapi32, kernel32) into stubs/native/lib (gcc, libssl-dev).
# Mono finds them there through LD_LIBRARY_PATH (see tests/run.sh).
set -eu
cd "$(dirname "$0")"
mkdir -p lib
gcc -shared -fPIC -O2 -Wall -o lib/libPRJECT64.so PRJECT64.c -lcrypto
gcc -shared -fPIC -O2 -Wall -o lib/libadvapi32.so advapi32.c
gcc -shared -fPIC -O2 -Wall -o lib/libkernel32.so kernel32.c
