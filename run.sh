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
exec {out}< <(exec dotnet stubs/JetsBackend/bin/Debug/net10.0/JetsBackend.dll --port "$port" ${JETS_BACKEND_DATA:+--data "$JETS_BACKEND_DATA"} </dev/null)
server=$!
trap 'kill $server 2>/dev/null' EXIT
# waits for the server's own word that it listens: a client connecting while HttpListener.Start() runs can crash it
line=""
while [[ $line != "JetsBackend listening on "* ]]; do
    IFS= read -r line <&"$out" || exit 1
    echo "$line" >&2
done
cat <&"$out" >&2 &
url="http://127.0.0.1:$port"
dotnet run --no-build --project stubs/UnityPlayer -- --host "jetsbe.example=$url" --host "jetsbe-acceptance.example=$url" --host "jetsbackend.example=$url" "$@"
