#!/usr/bin/env bash
# Starts the game: the servers stand-in on 127.0.0.1, then the player (commands on stdin, or from the file given as $1).
set -euo pipefail
cd "$(dirname "$0")"
port=${STANDIN_SERVER_PORT:-8790}
export STANDIN_SERVER_PORT=$port
export STANDIN_HOSTS=${STANDIN_HOSTS:-wechatlogin.example=127.0.0.1:$port,pvp.example=127.0.0.1:$port,203.0.113.10:9993=127.0.0.1:$port,saves.example=127.0.0.1:$port}
export STANDIN_DATA=${STANDIN_DATA:-$PWD/.playerdata}
export STANDIN_SERVER_DATA=${STANDIN_SERVER_DATA:-$STANDIN_DATA/servers}
bash stubs/Servers/run.sh "$STANDIN_DATA/servers.pid" >/dev/null
trap 'kill $(cat "$STANDIN_DATA/servers.pid") 2>/dev/null || true' EXIT
dotnet build player -v q -clp:NoSummary >/dev/null
dotnet player/bin/Debug/net10.0/Player.dll "$@"
