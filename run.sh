#!/usr/bin/env bash
# One command for the program:  ./run.sh build | start | stop | test
#   build  builds Web.csproj and lays the site out in site/ (bin/, every built page's markup, web/'s files)
#   start  builds, then starts the SQL Server stand-in (stubs/sqlserver) on $SQL_PORT, fastcgi-mono-server4 and nginx on 127.0.0.1:$PORT
#   stop   stops what start started
#   test   build, start, run tests/ against the site, stop
set -euo pipefail
cd "$(dirname "$(readlink -f "$0")")"
ROOT=$PWD
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
SQL_PORT=${SQL_PORT:-1433}  # the SQL Server stand-in's; web.config names 1433, and site/'s copy is pointed at this one
PROCLAIMZ_PORT=${PROCLAIMZ_PORT:-8095}  # the claims service stand-in's (stubs/proclaimz); web.config names 8095
export SMILESERVICE_PORT=${SMILESERVICE_PORT:-$((PROCLAIMZ_PORT + 1000))}  # the service-request desk stand-in's (stubs/smileservice); SETTINGS' SmileServiceApiURL names 9095
export ORDERSERVICE_PORT=${ORDERSERVICE_PORT:-$((PROCLAIMZ_PORT + 2000))}  # the order service stand-in's (stubs/orderservice); web.config's TorrarixApiUrl names 10095
export ASSETSERVICE_PORT=${ASSETSERVICE_PORT:-$((PROCLAIMZ_PORT + 3000))}  # the asset service stand-in's (stubs/assetservice); web.config's SelsalixApiUrl names 11095
export POPORTAL_PORT=${POPORTAL_PORT:-$((PROCLAIMZ_PORT + 4000))}  # the purchase-order portal stand-in's (stubs/poportal); web.config's POPortalApiUrl names 12095
export CLOUDCONVERTER_PORT=${CLOUDCONVERTER_PORT:-$((PROCLAIMZ_PORT + 5000))}  # the cloud converter stand-in's (stubs/cloudconverter); SETTINGS' CloudConverterEndPoint names 13095
export USERDATASERVICE_PORT=${USERDATASERVICE_PORT:-$((PROCLAIMZ_PORT + 6000))}  # the mobile app's user service stand-in's (stubs/userdataservice); web.config's SelrarenPlusApiUrl, SelrarenPlusOnGoApiUrl and SelrarenApiUrl name 14095
export SMTP_PORT=${SMTP_PORT:-$((PROCLAIMZ_PORT + 7000))}  # the mail server stand-in's (stubs/smtp); SETTINGS' SMTPPORTNO names 15095
export DATAEXCHANGE_PORT=${DATAEXCHANGE_PORT:-$((PROCLAIMZ_PORT + 8000))}  # the data exchange API stand-in's (stubs/dataexchange); Selsalix80/UploadPath.ini names 16095
RUN=$ROOT/site/.run
STANDINS="proclaimz smileservice orderservice assetservice poportal cloudconverter userdataservice smtp dataexchange"  # the outside servers' stand-ins, each in stubs/NAME, its data in NAME_DATA
export MONO_IOMAP=all

build() {
  dotnet build Web.csproj -c Release -nologo -v q
  mcs -nologo -out:site/IFITool/FileInspection.exe stubs/fileinspection/FileInspection.cs  # the inspection tool's stand-in
  cc -shared -fPIC -O2 -o site/bin/libkernel32.so stubs/kernel32/kernel32.c  # Windows' INI reading call, for the IniFile classes
  dotnet build stubs/sqlserver -c Release -nologo -v q -o "$ROOT/site/.sqlserver"
  for n in $STANDINS; do dotnet build "stubs/$n" -c Release -nologo -v q -o "$ROOT/site/.$n"; done
  dotnet build 161_JALTELIO/JALTELIO.csproj -c Release -nologo -v q  # the MVC portal, laid out in site/portal/
}

serve() {  # name port: starts stubs/NAME's stand-in on the port, its data in NAME_DATA (site/.run/NAME unless set)
  local data="${1^^}_DATA"; export "$data=${!data:-$RUN/$1}"
  nohup dotnet "site/.$1/$1.dll" "$2" > "$RUN/$1.log" 2>&1 & echo $! > "$RUN/$1.pid"
  wait_port 127.0.0.1 "$2" 30
}

wait_port() {  # host port seconds
  for _ in $(seq 1 "$3"); do (echo > "/dev/tcp/$1/$2") 2>/dev/null && return 0; sleep 1; done
  echo "nothing answers on $1:$2" >&2; return 1
}

start() {
  build
  mkdir -p "$RUN"
  # Pages make folders from paths that end in '\' (REPORTPATH 'Reports\', IMPORTPATH + '\Log\'): on Linux the name keeps
  # the backslash (the files inside are mapped to Reports/ and Import/Log/), and fastcgi-mono-server4 crashes on its
  # first request while such a folder stands in site/.
  find site -maxdepth 1 -type d -name '*\\*' -exec rm -rf {} +
  export ODBCSYSINI; ODBCSYSINI=$(bash stubs/sqlserver/odbc-setup.sh "$RUN")
  sed -i "s/,1433;/,$SQL_PORT;/; s/Port=1433;/Port=$SQL_PORT;/" site/web.config site/portal/web.config
  nohup dotnet site/.sqlserver/sqlserver.dll "$SQL_PORT" > "$RUN/sqlserver.log" 2>&1 & echo $! > "$RUN/sqlserver.pid"
  wait_port 127.0.0.1 "$SQL_PORT" 60
  # The SETTINGS rows that name a stand-in follow its port, as web.config's do (on a fresh database and an existing one).
  { printf "UPDATE Settings SET Name = 'http://127.0.0.1:%s' WHERE Id = '%s' AND Name LIKE 'http://127.0.0.1:%%'\n" \
      "$SMILESERVICE_PORT" SmileServiceApiURL "$CLOUDCONVERTER_PORT" CloudConverterEndPoint
    printf "UPDATE Settings SET Name = '%s' WHERE Id = 'SMTPPORTNO' AND EXISTS (SELECT 1 FROM Settings WHERE Id = 'SMTPSERVER' AND Name = '127.0.0.1')\n" "$SMTP_PORT"
  } | isql -b -k "Driver=FreeTDS;Server=127.0.0.1;Port=$SQL_PORT;Database=SalesDB;UID=sa;PWD=sa;TDS_Version=7.3;" > /dev/null
  export LD_LIBRARY_PATH="$ROOT/site/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"  # Mono finds libkernel32.so there (bin/ is shadow-copied)
  sed -i "s#127.0.0.1:8095/#127.0.0.1:$PROCLAIMZ_PORT/#" site/web.config
  serve proclaimz "$PROCLAIMZ_PORT"
  serve smileservice "$SMILESERVICE_PORT"
  sed -i "s#127.0.0.1:10095/#127.0.0.1:$ORDERSERVICE_PORT/#" site/web.config
  serve orderservice "$ORDERSERVICE_PORT"
  sed -i "s#127.0.0.1:11095/#127.0.0.1:$ASSETSERVICE_PORT/#" site/web.config
  serve assetservice "$ASSETSERVICE_PORT"
  sed -i "s#127.0.0.1:12095/#127.0.0.1:$POPORTAL_PORT/#" site/web.config
  serve poportal "$POPORTAL_PORT"
  serve cloudconverter "$CLOUDCONVERTER_PORT"
  sed -i "s#127.0.0.1:14095/#127.0.0.1:$USERDATASERVICE_PORT/#" site/web.config
  serve userdataservice "$USERDATASERVICE_PORT"
  serve smtp "$SMTP_PORT"
  sed -i "s#127.0.0.1:16095/#127.0.0.1:$DATAEXCHANGE_PORT/#" site/Selsalix80/UploadPath.ini
  serve dataexchange "$DATAEXCHANGE_PORT"
  sed -i "s#127.0.0.1:8080/portal/#127.0.0.1:$PORT/portal/#" site/web.config  # the portal's api, which web.config names on 8080
  # The server runs in site/, so the relative folders that SETTINGS names (Import, Reports …) lie there.
  # The given code reads distributors' files with Encoding.Default and takes only "Windows-1252" (the Windows machines'
  # default; 286's closing stock check, 216's CSV split): Mono takes it from the locale's codeset, so the web server
  # alone runs under a locale whose codeset Mono maps to 1252 (built from Debian's locales' charmap; culture unchanged).
  zcat /usr/share/i18n/charmaps/CP1252.gz | sed 's/^<code_set_name> CP1252/<code_set_name> windows-1252/' > "$RUN/cp1252"
  localedef -i en_US -f "$RUN/cp1252" "$RUN/w1252"
  (cd site && exec env -u LC_ALL LOCPATH="$RUN" LC_CTYPE=w1252 nohup fastcgi-mono-server4 /applications=/:"$ROOT/site/",/portal:"$ROOT/site/portal/" /socket=tcp:127.0.0.1:"$FCGI_PORT" /printlog=True > "$RUN/fastcgi.log" 2>&1) & echo $! > "$RUN/fastcgi.pid"
  sed -e "s#@PORT@#$PORT#g; s#@FCGI_PORT@#$FCGI_PORT#g; s#@SITE@#$ROOT/site#g; s#@RUN@#$RUN#g" web/nginx.conf > "$RUN/nginx.conf"
  nginx -c "$RUN/nginx.conf" -p "$RUN"
  wait_port 127.0.0.1 "$FCGI_PORT" 60
  wait_port 127.0.0.1 "$PORT" 30
  echo "The program is at http://127.0.0.1:$PORT/"
}

stop() {
  [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -p "$RUN" -s stop 2>/dev/null || true
  for p in fastcgi sqlserver $STANDINS; do
    [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
    rm -f "$RUN/$p.pid"
  done
}

case "${1:-}" in
  build) build ;;
  start) start ;;
  stop) stop ;;
  test)
    # The tests run on a database of their own, built afresh from Database/.
    export SQLSERVER_DATA=$RUN/test-data; rm -rf "$SQLSERVER_DATA"
    for n in $STANDINS; do export "${n^^}_DATA=$RUN/test-$n"; rm -rf "$RUN/test-$n"; done
    stop; trap stop EXIT
    start
    SITE_URL="http://127.0.0.1:$PORT/" dotnet test tests -nologo | tee "$RUN/test.log"
    sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+), Skipped: +([0-9]+).*/\2 passed, \1 failed, \3 skipped/p' "$RUN/test.log" ;;
  *) echo "usage: $0 build|start|stop|test" >&2; exit 2 ;;
esac
