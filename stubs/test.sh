#!/usr/bin/env bash
# Builds everything, brings the stand-ins up on an empty test database, runs the tests and stops the server.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -nologo -v q
bash stubs/up.sh test
trap 'kill "$(cat stubs/.run/server.pid)" 2>/dev/null || true' EXIT
RESERVAS_OUTBOX=$PWD/stubs/.run/sms-outbox.txt dotnet test tests --no-build -nologo
