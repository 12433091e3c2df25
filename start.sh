#!/usr/bin/env bash
# Starts the service on http://127.0.0.1:8080: builds it, makes the database from the schema
# when it is missing, starts the stand-ins of stubs/, fastcgi-mono-server4 and nginx.
# Ctrl-C stops everything it started.
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
cd "$root"
mkdir -p run
dotnet build src -v q -nologo
[ -f src/App_Data/QMagic.db ] || sqlite3 src/App_Data/QMagic.db < src/App_Data/QMagic.sql
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT INT TERM
for stub in stubs/*.py; do
    [ -e "$stub" ] && { python3 "$stub" & pids+=($!); }
done
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
pids+=($!)
echo "QMagic back end on http://127.0.0.1:8080 (Ctrl-C stops it)"
nginx -p "$root/" -c nginx.conf -e run/error.log
