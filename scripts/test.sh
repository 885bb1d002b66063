#!/usr/bin/env bash
# Builds everything, starts the stack in the background, runs the tests over HTTP, stops the stack.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/start.sh" > /tmp/inPICount-start.log 2>&1 &
stack=$!
trap 'kill $stack 2>/dev/null; wait $stack 2>/dev/null || true' EXIT
# The first request makes Mono compile the site; wait until it answers.
for i in $(seq 1 180); do
  code=$(curl -s -o /dev/null -w '%{http_code}' 'http://127.0.0.1:8088/Service1.svc' || true)
  [ "$code" != "000" ] && [ "$code" != "502" ] && break
  kill -0 $stack 2>/dev/null || { cat /tmp/inPICount-start.log; exit 1; }
  sleep 1
done
dotnet test "$root/tests/Backend.Tests/Backend.Tests.csproj" -nologo | tee /tmp/inPICount-test.log
rc=${PIPESTATUS[0]}
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' /tmp/inPICount-test.log
exit $rc
