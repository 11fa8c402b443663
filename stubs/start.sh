#!/bin/bash
# Starts SyteFen on this machine: the services, the Vault schema and stubs/demo.sql, the vendor feeds' sample files on
# the FTP server, Amazon's sample reports, the HTTP stand-in on 127.0.0.1:8089 (data in $SVC/standin, given the files of
# tests/SyteFen.Tests/StandInFiles), then the window, on the Xvfb display :99 when no DISPLAY is set.
# PROCESSOR and SERVER_LOCATION, when set, replace those of Processor.config.xml beside the exe.
set -euo pipefail
cd "$(dirname "$0")/.."
SVC=${SVC:-/tmp/sytefen-svc}
bash stubs/services.sh
mariadb -uroot vault < stubs/demo.sql
mkdir -p "$SVC/ftproot/vendors" && cp -n tests/SyteFen.Tests/VendorFiles/* "$SVC/ftproot/vendors/"
mkdir -p "$SVC/standin" && cp -rn tests/SyteFen.Tests/StandInFiles/. "$SVC/standin/"
mkdir -p "$SVC/walmart/reports" "$SVC/walmart/outbound" "$SVC/walmart/listings" "$SVC/amazon/reports" "$SVC/amazon/process"
cp -n tests/SyteFen.Tests/AmazonReports/* "$SVC/amazon/process/"
mkdir -p "$SVC/3dcart/customers" "$SVC/3dcart/listings" "$SVC/ftproot/3dcart" && cp -n tests/SyteFen.Tests/VendorFiles/3dcart_customers.csv "$SVC/3dcart/customers/"
dotnet build SyteFen.slnx -c Release -nologo -v q
out=src/bin/Release/net48
cp src/Processor.config.xml $out/
[ -z "${PROCESSOR:-}" ] || sed -i "s|<Processor>.*</Processor>|<Processor>$PROCESSOR</Processor>|" $out/Processor.config.xml
[ -z "${SERVER_LOCATION:-}" ] || sed -i "s|<ServerLocation>.*</ServerLocation>|<ServerLocation>$SERVER_LOCATION</ServerLocation>|" $out/Processor.config.xml
if ! (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null; then
  setsid mono stubs/StandIn/bin/Release/net48/StandIn.exe 8089 "$SVC/standin" >"$SVC/standin.log" 2>&1 </dev/null &
fi
export DISPLAY=${DISPLAY:-:99}
exec mono --debug $out/SyteFen.exe
