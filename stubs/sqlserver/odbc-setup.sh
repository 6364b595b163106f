#!/bin/sh
# Writes an odbcinst.ini that declares Debian's FreeTDS ODBC driver (package tdsodbc) for this machine's
# architecture and prints its folder: use it as ODBCSYSINI for the program's ODBC connections.
dir="${1:-${TMPDIR:-/tmp}/odbc-freetds}"
mkdir -p "$dir"
lib=$(ls /usr/lib/$(uname -m)-linux-gnu/odbc/libtdsodbc.so /usr/lib/*/odbc/libtdsodbc.so 2>/dev/null | head -n 1)
printf '[FreeTDS]\nDescription = FreeTDS\nDriver = %s\nUsageCount = 1\n' "$lib" > "$dir/odbcinst.ini"
: > "$dir/odbc.ini"
echo "$dir"
