#!/usr/bin/env bash
# Brings up the stand-ins of the web service and its database on this machine: PostgreSQL from
# Debian's packages (installed where missing), the database from the model's schema, a certificate
# for localhost trusted through the system store, and stubs/ReservasServer on https://localhost:PORT.
#   bash stubs/up.sh        the database "reservas", made and seeded (stubs/seed.sql) on the first start
#   bash stubs/up.sh test   the database "reservas_test", made anew and empty
# Settings: RESERVAS_PORT (5443), RESERVAS_DB_PASSWORD (postgres). The server's pid and log go to stubs/.run/.
set -euo pipefail
cd "$(dirname "$0")/.."
run=stubs/.run; mkdir -p "$run"
export RESERVAS_PORT=${RESERVAS_PORT:-5443} RESERVAS_DB_HOST=localhost RESERVAS_DB_USER=postgres
export RESERVAS_DB_PASSWORD=${RESERVAS_DB_PASSWORD:-postgres}
export RESERVAS_DB_NAME=$([ "${1:-}" = test ] && echo reservas_test || echo reservas)
export RESERVAS_CERT=$run/localhost.crt RESERVAS_KEY=$run/localhost.key RESERVAS_OUTBOX=$PWD/$run/sms-outbox.txt

[ -f "$run/server.pid" ] && kill "$(cat "$run/server.pid")" 2>/dev/null && sleep 1
if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql postgresql-contrib
fi
ver=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster "$ver" main
pg_ctlcluster "$ver" main start >/dev/null 2>&1 || pg_ctlcluster "$ver" main status >/dev/null
sql() { su postgres -c "psql -v ON_ERROR_STOP=1 -q $*"; }
sql "-c \"ALTER USER postgres PASSWORD '$RESERVAS_DB_PASSWORD'\""
[ "${1:-}" = test ] && sql "-c 'DROP DATABASE IF EXISTS reservas_test WITH (FORCE)'"
if ! su postgres -c "psql -lqt" | cut -d'|' -f1 | grep -qw "$RESERVAS_DB_NAME"; then
  su postgres -c "createdb $RESERVAS_DB_NAME"
  sql "-d $RESERVAS_DB_NAME" < SportServiceModel/db/schema.sql
  [ "${1:-}" = test ] || sql "-d $RESERVAS_DB_NAME" < stubs/seed.sql
fi

[ -f "$RESERVAS_CERT" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 825 -subj /CN=localhost \
  -addext subjectAltName=DNS:localhost -keyout "$RESERVAS_KEY" -out "$RESERVAS_CERT" 2>/dev/null
confiable=/usr/local/share/ca-certificates/reservas-localhost.crt
if ! cmp -s "$RESERVAS_CERT" "$confiable"; then
  cp "$RESERVAS_CERT" "$confiable" && update-ca-certificates >/dev/null 2>&1
fi

dotnet build stubs/ReservasServer -v q -nologo >/dev/null
nohup dotnet stubs/ReservasServer/bin/Debug/net10.0/ReservasServer.dll > "$run/server.log" 2>&1 &
echo $! > "$run/server.pid"
for i in $(seq 60); do
  curl -s -o /dev/null "https://localhost:$RESERVAS_PORT/" && { echo "ReservasServer on https://localhost:$RESERVAS_PORT ($RESERVAS_DB_NAME)"; exit 0; }
  sleep 1
done
cat "$run/server.log"; exit 1
