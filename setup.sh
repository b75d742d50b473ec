#!/bin/bash
# Installs Mono and MariaDB from Debian where missing, starts MariaDB, loads a fresh database (db/load.sh)
# and builds the site, the stand-ins and the tests.
set -e
cd "$(dirname "$0")"
missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v mysqld >/dev/null || command -v mariadbd >/dev/null || missing="$missing mariadb-server"
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
bash db/load.sh "$@"
dotnet build tests/RalvoRa.Tests.csproj -nologo -v q
