#!/bin/bash
# Builds the library and runs every test under Mono (Windows Forms under Xvfb).
# As root on a clean Debian machine it first installs what is missing.
set -e
cd "$(dirname "$0")"

PACKAGES="mono-complete xvfb xauth libgdiplus unzip"
PACKAGES="$PACKAGES postgresql odbc-postgresql unixodbc"   # data tests
PACKAGES="$PACKAGES gcc"   # builds the Windows DLL stand-in, stubs/win32
missing=""
for p in $PACKAGES; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    if [ "$(id -u)" != 0 ]; then echo "missing packages:$missing (run as root)"; exit 1; fi
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

# --- Data tests: PostgreSQL 15 on 127.0.0.1:5432, role bradenor, database bradenor_test ---
if [ "$(id -u)" = 0 ]; then
    pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
    su - postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
DO $$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'bradenor') THEN
    CREATE ROLE bradenor LOGIN PASSWORD 'bradenor'; END IF; END$$;
SELECT 'CREATE DATABASE bradenor_test OWNER bradenor'
    WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'bradenor_test')\gexec
SQL
fi
# --- end of data tests block ---

xvfb-run -a dotnet test tests/BradeNor.Tests "$@"
