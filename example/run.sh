#!/usr/bin/env bash
# Starts the ad server stand-in and the example against it, then stops the server.
set -e
cd "$(dirname "$0")/.."
port=${1:-5080}
dotnet build example -v q -nologo >/dev/null
dotnet build stubs/AdServer -v q -nologo >/dev/null
dotnet stubs/AdServer/bin/Debug/net10.0/AdServer.dll "$port" example/data/settings.json example/data/catalog.json &
server=$!
trap 'kill $server' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll "$port"
