#!/usr/bin/env bash
# Builds the servers stand-in and starts it in the background (port: env STANDIN_SERVER_PORT, default 8790;
# data: env STANDIN_SERVER_DATA). Usage: run.sh [pid-file] (default stubs/Servers/bin/servers.pid).
# Stop it with: kill $(cat pid-file)
set -euo pipefail
pidfile=$(realpath -m "${1:-$(dirname "$0")/bin/servers.pid}")
cd "$(dirname "$0")"
dotnet build -c Release -v q -clp:NoSummary >/dev/null
mkdir -p bin "$(dirname "$pidfile")"
nohup dotnet bin/Release/net10.0/Servers.dll --detach </dev/null >bin/servers.log 2>&1 &
echo $! >"$pidfile"
for _ in $(seq 100); do
  grep -q listening bin/servers.log && { cat bin/servers.log; exit 0; }
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  sleep 0.1
done
cat bin/servers.log >&2
echo "servers stand-in did not start" >&2
exit 1
