#!/usr/bin/env bash
# Builds the whole suite and runs every test under Mono (Windows Forms tests need Xvfb).
# Ends with the line "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build BackupSuite.slnx -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
export MONO_IOMAP=all
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="${packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
timeout 900 xvfb-run -a -s "-screen 0 1280x1024x24" mono --debug "$runner" bin/Tests.dll -parallel none -noshadow -verbose "$@" | tee bin/test-output.txt
status=$?
summary=$(grep -E "Total: [0-9]+" bin/test-output.txt | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -n "$total" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$errors" -eq 0 ]
