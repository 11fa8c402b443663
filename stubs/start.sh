#!/bin/bash
# Starts SyteFen on this machine: the services, the Vault schema and stubs/demo.sql, the vendor feeds' sample files on
# the FTP server, Amazon's sample reports, Rakuten's order, payment and response files and Flxpoint's orders (FTP), the
# HTTP stand-in on 127.0.0.1:8089 (data in $SVC/standin, given the files of tests/SyteFen.Tests/StandInFiles), then the
# window, on the Xvfb display :99 when no DISPLAY is set.
# PROCESSOR and SERVER_LOCATION, when set, replace those of Processor.config.xml beside the exe.
set -euo pipefail
cd "$(dirname "$0")/.."
SVC=${SVC:-/tmp/sytefen-svc}
bash stubs/services.sh
mariadb -uroot vault < stubs/demo.sql
mkdir -p "$SVC/ftproot/orders" "$SVC/ftproot/vendors" && cp -n tests/SyteFen.Tests/VendorFiles/* "$SVC/ftproot/vendors/"
mkdir -p "$SVC/ftproot/home/sftpuser/vendors" && cp -n tests/SyteFen.Tests/VendorFiles/* "$SVC/ftproot/home/sftpuser/vendors/"
[ -e /home/sftpuser/vendors ] || ln -s "$SVC/ftproot/home/sftpuser/vendors" /home/sftpuser/vendors
mkdir -p "$SVC/vendorfiles/SunrisePriceAvailability"
mkdir -p "$SVC/ftproot/orderupdates" "$SVC/bluestar/asn" "$SVC/bluestar/sor" "$SVC"/vendorupdates/{SpRichards,Essendant}OrderUpdates /home/sftpuser/essendant && cp tests/SyteFen.Tests/VendorOrderFiles/* "$SVC/ftproot/orderupdates/"
mv "$SVC"/ftproot/orderupdates/*_14013.xml /home/sftpuser/essendant/; mv "$SVC"/ftproot/orderupdates/CALVINO_14012.ASN "$SVC/bluestar/asn/"; mv "$SVC"/ftproot/orderupdates/CALVINO_14012.SOR "$SVC/bluestar/sor/"
mkdir -p "$SVC/standin" && cp -rn tests/SyteFen.Tests/StandInFiles/. "$SVC/standin/"
sed -i "s/127.0.0.1:8091/127.0.0.1:8089/" "$SVC/standin/GET/zendesk/api/v2/search.json"   # Zendesk's next page, on this stand-in
mkdir -p "$SVC/walmart/reports" "$SVC/walmart/outbound" "$SVC/walmart/listings" "$SVC/amazon/reports" "$SVC/amazon/process" "$SVC/salesforce/outbound" \
  "$SVC/amazon/repricing" "$SVC/finale" "$SVC/sears/tracking"
mkdir -p "$SVC/ftproot/testfreaks" && cp -n tests/SyteFen.Tests/VendorFiles/testfreaks_ratings.csv "$SVC/ftproot/testfreaks/"
cp -n tests/SyteFen.Tests/AmazonReports/* "$SVC/amazon/process/"
mkdir -p "$SVC"/ftproot/rakuten/{orders,payments,inventory,tracking} "$SVC/ftproot/NewSku/Results"
cp -n tests/SyteFen.Tests/RakutenFiles/RakutenOrders_* "$SVC/ftproot/rakuten/orders/"
cp -n tests/SyteFen.Tests/RakutenFiles/NewProducts_* "$SVC/ftproot/NewSku/Results/"
[ -f "$SVC/ftproot/rakuten/payments/Payments_20261217.zip" ] ||
  (cd tests/SyteFen.Tests/RakutenFiles && python3 -m zipfile -c "$SVC/ftproot/rakuten/payments/Payments_20261217.zip" PaymentReport.txt)
mkdir -p "$SVC/ftproot/flxpoint/orders" "$SVC/flxpoint/orders" && cp -n tests/SyteFen.Tests/FlxpointFiles/* "$SVC/ftproot/flxpoint/orders/"
mkdir -p "$SVC/ftproot/newegg" "$SVC/newegg/exports" && cp -n tests/SyteFen.Tests/NeweggReports/* "$SVC/ftproot/newegg/"
mkdir -p "$SVC/repricer/AmazonExportCmax" "$SVC/ftproot/feedvisor" "$SVC/channeladvisor/tracking" "$SVC/ftproot/Orders" "$SVC/ftproot/Inventory" "$SVC/paypal/errors" "$SVC/channeladvisor/WalmartTransactionUpdates" "$SVC/channeladvisor/WalmartProductTypeUpdates"
mkdir -p /home/sftpuser/paypal && cp -n tests/SyteFen.Tests/VendorFiles/STL-*.CSV /home/sftpuser/paypal/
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
