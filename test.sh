#!/bin/bash
# Builds the library and runs every test under Mono (Windows Forms under Xvfb).
# As root on a clean Debian machine it first installs what is missing.
set -e
cd "$(dirname "$0")"

PACKAGES="mono-complete xvfb xauth libgdiplus unzip zip"
PACKAGES="$PACKAGES postgresql odbc-postgresql unixodbc"   # data tests
PACKAGES="$PACKAGES gcc"   # builds the Windows DLL stand-in, stubs/win32
PACKAGES="$PACKAGES dovecot-pop3d"   # POP3 tests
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

# --- POP3 tests: Dovecot on 127.0.0.1:110 (tests/pop3/dovecot.conf), user "test", password
# "secret", a Maildir of three messages; left running once started ---
POP3=/tmp/bradenor-pop3
if ! (exec 3<>/dev/tcp/127.0.0.1/110) 2>/dev/null; then
    rm -rf "$POP3" && mkdir -p "$POP3"/{run,state,mail/test/{new,cur,tmp}}
    echo 'test:{PLAIN}secret' > "$POP3/users"
    for n in 1 2 3; do printf 'Subject: Message %s\r\n\r\nBody %s\r\n' $n $n > "$POP3/mail/test/new/$n.test"; done
    chown -R dovecot:dovecot "$POP3/mail" && dovecot -c "$PWD/tests/pop3/dovecot.conf" </dev/null &>/dev/null
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/110) 2>/dev/null && break; sleep 0.1; done
fi
# --- end of POP3 tests block ---

xvfb-run -a dotnet test tests/BradeNor.Tests "$@"
