#!/usr/bin/env bash
# Builds the program and its tests, runs them with xunit.console under mono and xvfb-run, and
# ends with "N passed, N failed"; fails when a test fails or none ran.
set -e
cd "$(dirname "$0")/.."
bash scripts/deps.sh
dotnet build tests/TEST_KW_KIP6.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
set +e
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/TEST_KW_KIP6.Tests.dll | tee tests/results.txt
status=${PIPESTATUS[0]}
set -e
summary=$(grep -Eo 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' tests/results.txt | tail -n 1)
rm -f tests/results.txt
read -r total errors failed skipped <<< "$(echo "$summary" | grep -Eo '[0-9]+' | tr '\n' ' ')"
total=${total:-0} errors=${errors:-0} failed=${failed:-0} skipped=${skipped:-0}
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"
[ "$status" -eq 0 ] && [ "$total" -gt 0 ] && [ "$((errors + failed))" -eq 0 ]
