#!/usr/bin/env bash
# Builds and starts the bench; under xvfb-run when there is no display.
set -e
cd "$(dirname "$0")/.."
bash scripts/deps.sh
dotnet build TEST_KW_KIP6.csproj -nologo -v q
if [ -n "$DISPLAY" ]; then
  exec mono bin/Debug/net48/TEST_KW_KIP6.exe
fi
exec xvfb-run -a mono bin/Debug/net48/TEST_KW_KIP6.exe
