#!/usr/bin/env bash
# Builds and starts the whole service on 127.0.0.1, and stops it all on Ctrl-C or TERM:
#   14330  SQL Server stand-in (stubs/SqlServer, sample data loaded fresh)
#   2525   SMTP stand-in (Debian's aiosmtpd; mail lands in .run/mail/new)
#   9000   fastcgi-mono-server4 serving src/
#   8088   nginx in front of it: http://127.0.0.1:8088/get_inPICount.asmx/...
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/.run
rm -rf "$run" && mkdir -p "$run" /tmp/inPICount/CasePics
dotnet build "$root/src/inPICountService.csproj" -nologo -v q
dotnet build "$root/stubs/SqlServer/SqlServer.csproj" -nologo -v q

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM
dotnet "$root/stubs/SqlServer/bin/SqlServer.dll" 14330 > "$run/sqlserver.log" 2>&1 & pids+=($!)
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$run/mail" > "$run/smtp.log" 2>&1 & pids+=($!)
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 & pids+=($!)
sed -e "s|@ROOT@|$root|g" -e "s|@RUN@|$run|g" "$root/scripts/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf" -p "$run" & pids+=($!)
echo "started: http://127.0.0.1:8088/get_inPICount.asmx (logs in $run)"
wait
