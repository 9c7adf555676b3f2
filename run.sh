#!/usr/bin/env bash
# Starts a throwaway PostgreSQL cluster with the schema loaded and the stand-ins in stubs/ on
# localhost:8000, then runs the tests (bash run.sh test) or serves the API on
# http://localhost:5000 (bash run.sh start).
set -euo pipefail
cd "$(dirname "$0")"
mode=${1:-}
[ "$mode" = test ] || [ "$mode" = start ] || { echo "usage: bash run.sh test|start" >&2; exit 2; }

pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
pgdata=/tmp/seltavel-pg
port=55432
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

[ -d "$pgdata" ] && as_postgres "$pgbin/pg_ctl" -D "$pgdata" stop -m fast >/dev/null 2>&1 || true
rm -rf "$pgdata" && mkdir -p "$pgdata"
[ "$(id -u)" = 0 ] && chown postgres "$pgdata"
as_postgres "$pgbin/initdb" -D "$pgdata" -U postgres --auth=trust >/dev/null
as_postgres "$pgbin/pg_ctl" -D "$pgdata" -l "$pgdata/server.log" -w \
    -o "-p $port -k $pgdata -c listen_addresses=localhost" start >/dev/null
python3 stubs/services.py &
stubs=$!
trap 'kill $stubs; as_postgres "$pgbin/pg_ctl" -D "$pgdata" stop -m fast >/dev/null' EXIT
psql="$pgbin/psql -q -v ON_ERROR_STOP=1 -h localhost -p $port -U postgres"
$psql -d postgres -c "create database seltavel"
$psql -d seltavel -f src/Database/schema.sql

if [ "$mode" = test ]; then
    dotnet test tests
else
    echo "API: http://localhost:5000 (database: $psql -d seltavel)"
    dotnet run --project src --urls http://localhost:5000
fi
