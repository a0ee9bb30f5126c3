#!/usr/bin/env bash
# Stand-in databases: starts a private PostgreSQL (as user postgres, on loopback only) and loads
# the MES and ProductAnalyse stand-in databases into it from mes.sql and productanalyse.sql.
#
#   stubs/databases/start.sh          start (or reuse) the server and (re)load both databases
#   stubs/databases/start.sh stop     stop the server this script started
#
# Settings: ANALYSETOOL_PG_PORT (default 55432), ANALYSETOOL_PG_DIR (default /tmp/analysetool-pg).
# It prints the two settings the stand-in clients read; eval its output to use them:
#   eval "$(stubs/databases/start.sh)"
# A server that already answers on the port is reused and left running; the line
# ANALYSETOOL_PG_STARTED=1 tells that this call started it.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${ANALYSETOOL_PG_PORT:-55432}
dir=${ANALYSETOOL_PG_DIR:-/tmp/analysetool-pg}
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)

as_postgres() { if [ "$(id -un)" = postgres ]; then "$@"; else su postgres -s /bin/sh -c "$(printf '%q ' "$@")"; fi; }

if [ "${1:-}" = stop ]; then
    as_postgres "$bin/pg_ctl" -D "$dir/data" -m fast stop >&2
    exit 0
fi

started=0
if ! "$bin/pg_isready" -q -h 127.0.0.1 -p "$port"; then
    mkdir -p "$dir"
    chown postgres "$dir"
    if [ ! -f "$dir/data/PG_VERSION" ]; then
        as_postgres "$bin/initdb" -D "$dir/data" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >&2
    fi
    as_postgres "$bin/pg_ctl" -D "$dir/data" -l "$dir/server.log" -w \
        -o "-p $port -c listen_addresses=127.0.0.1 -k $dir" start >&2
    started=1
fi

for db in mes productanalyse; do
    psql -q -h 127.0.0.1 -p "$port" -U postgres -d postgres -v ON_ERROR_STOP=1 \
        -c "DROP DATABASE IF EXISTS $db WITH (FORCE)" -c "CREATE DATABASE $db" >&2
    psql -q -h 127.0.0.1 -p "$port" -U postgres -d "$db" -v ON_ERROR_STOP=1 -f "$here/$db.sql" >&2
done

echo "export ANALYSETOOL_MES_PG='Host=127.0.0.1;Port=$port;Username=postgres;Database=mes'"
echo "export ANALYSETOOL_PA_PG='Host=127.0.0.1;Port=$port;Username=postgres;Database=productanalyse'"
echo "export ANALYSETOOL_PG_STARTED=$started"
