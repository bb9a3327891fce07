#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb (the database must be up: db/start.sh).
set -uo pipefail
cd "$(dirname "$0")"
dotnet build ExternalAccountancy.sln -v q -nologo || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
# The run's own user settings folder (UserSettings.xml): the user's saved screen state neither
# changes the tests' result nor is changed by them.
config=$(mktemp -d)
XDG_CONFIG_HOME="$config" LANG=pl_PL.UTF-8 MONO_IOMAP=all timeout 3000 xvfb-run -a mono "$runner" \
  tests/ExternalAccountancy.Tests/bin/Debug/net48/ExternalAccountancy.Tests.dll -noshadow 2>&1 \
  | grep -v "Gtk-WARNING\|Using the fallback 'C' locale" | tee "$out"
rc=${PIPESTATUS[0]}
rm -rf "$config"
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$out" | tail -1)
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
