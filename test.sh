#!/bin/bash
# Builds everything and runs the tests (the fixture starts MariaDB, the stand-ins and the host itself).
cd "$(dirname "$0")"
bash setup.sh || exit 1
dotnet test tests/RalvoRa.Tests.csproj --no-build -nologo 2>&1 | tee /tmp/ralvora-test.log
status=${PIPESTATUS[0]}
line=$(grep -E "(Passed|Failed)! +- +Failed:" /tmp/ralvora-test.log | tail -1)
passed=$(echo "$line" | sed -E 's/.*Passed: *([0-9]+).*/\1/'); failed=$(echo "$line" | sed -E 's/.*Failed: *([0-9]+), Passed.*/\1/')
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
