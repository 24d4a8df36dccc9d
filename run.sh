#!/usr/bin/env bash
# Starts the game: the game server stand-in (stubs/JetsBackend) on 127.0.0.1, then the player with the game's backend hosts
# pointed at it. Options and a command file go to the player; JETS_BACKEND_PORT (default 5080) and JETS_BACKEND_DATA set the server's.
set -euo pipefail
cd "$(dirname "$0")"
port="${JETS_BACKEND_PORT:-5080}"
dotnet build -v q -nologo stubs/JetsBackend >&2
dotnet build -v q -nologo stubs/UnityPlayer >&2
if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    echo "port $port is already in use: set JETS_BACKEND_PORT to a free one" >&2
    exit 1
fi
dotnet stubs/JetsBackend/bin/Debug/net10.0/JetsBackend.dll --port "$port" ${JETS_BACKEND_DATA:+--data "$JETS_BACKEND_DATA"} </dev/null >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
    kill -0 $server 2>/dev/null || exit 1
    sleep 0.2
done
url="http://127.0.0.1:$port"
dotnet run --no-build --project stubs/UnityPlayer -- --host "jetsbe.example=$url" --host "jetsbe-acceptance.example=$url" --host "jetsbackend.example=$url" "$@"
