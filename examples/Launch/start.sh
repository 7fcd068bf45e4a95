#!/usr/bin/env bash
# Starts the backend replacement, points the app at it, and starts the app on the device with its data folder.
set -euo pipefail
cd "$(dirname "$0")/../.."
port=${CYNOVIA_PORT:-8087}
data=${CYNOVIA_DATA:-/tmp/cynovia}
dotnet build CYNOVIA.sln -v q -nologo >&2
mkdir -p "$data/server" "$data/device"
mono stubs/Server/bin/Debug/net48/Server.exe "$port" "$data/server" >"$data/server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 1
CYNOVIA_SERVER=http://127.0.0.1:$port HOME=$data/device mono examples/Launch/bin/Debug/net48/Launch.exe
