#!/usr/bin/env bash
# Builds the whole solution and runs every test under Mono: bash build.sh
# The last line it prints is "N passed, N failed"; it exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

if ! dotnet build LanleDor.sln -c Debug -nologo -v q; then
  echo "0 passed, 1 failed"; exit 1
fi

runner=$(ls ~/.nuget/packages/xunit.runner.console/*/tools/net48/xunit.console.exe | tail -1)
out=$(mktemp)
mono "$runner" tests/LanleDor.Tests/bin/Debug/net48/LanleDor.Tests.dll -noshadow -parallel none 2>&1 | tee "$out"
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$out" | tail -1)
rm -f "$out"
if [ -z "$summary" ]; then
  echo "0 passed, 1 failed"; exit 1
fi
read -r total errors failed skipped < <(echo "$summary" | sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/')
passed=$((total - failed - skipped))
failed=$((failed + errors))
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
