#!/usr/bin/env bash
# Builds the example, starts the vendor-services stand-in on 127.0.0.1, points the library at it
# and runs the example with the given arguments (e.g. REGKEY=ABCD-1234 REGEMAIL=me@example.com).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example/Example.csproj -v q -nologo >/dev/null
port=${PORT:-18080}
kept=${KEPT:-$(mktemp -d)}
export MONO_IOMAP=all
mono stubs/Services/bin/Debug/net48/VendorServices.exe "$port" "$kept" > "$kept/services.log" &
services=$!
trap 'kill $services' EXIT
sleep 1
eval "$(grep '^export ' "$kept/services.log")"
mono example/bin/Debug/net48/Example.exe "$@"
