#!/bin/bash
# Starts the program: MariaDB (its database loaded on the first start), the outside-services stand-in on :9090
# and the host stand-in serving src/ on http://127.0.0.1:8080/ (Ctrl-C stops both).
set -e
cd "$(dirname "$0")"
bash setup.sh --if-missing
mono stubs/Outside/bin/Debug/net48/Outside.exe --url http://127.0.0.1:9090/ &
trap "kill $! 2>/dev/null" EXIT
mono stubs/Host/bin/Debug/net48/Host.exe --site src --url http://127.0.0.1:8080/ --outside http://127.0.0.1:9090
