#!/bin/bash
# Builds the library and runs every test under Mono (Windows Forms under Xvfb).
# As root on a clean Debian machine it first installs what is missing.
set -e
cd "$(dirname "$0")"

PACKAGES="mono-complete xvfb xauth libgdiplus unzip"
missing=""
for p in $PACKAGES; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    if [ "$(id -u)" != 0 ]; then echo "missing packages:$missing (run as root)"; exit 1; fi
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

xvfb-run -a dotnet test tests/BradeNor.Tests "$@"
