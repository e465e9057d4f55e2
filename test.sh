#!/usr/bin/env bash
# Builds every project of All.sln, then runs the xunit tests under Mono.
# Ends with one line "N passed, N failed"; exits non-zero when the build or any test fails.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build All.sln -nologo -v q -clp:ErrorsOnly
export MONO_IOMAP=all
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
status=0
timeout 1500 mono "$runner" tests/bin/Debug/Tests.dll -noappdomain -nologo -parallel none > tests/bin/results.txt 2>&1 || status=$?
grep -v "^\s*$" tests/bin/results.txt | grep -v "^  \(Discover\|Start\|Finish\)" || true
summary=$(grep -E "Total: [0-9]+" tests/bin/results.txt | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $status
