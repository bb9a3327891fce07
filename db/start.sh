#!/usr/bin/env bash
# Starts the local Firebird 3 server (Debian's firebird3.0-server, installed beforehand) on 127.0.0.1
# and builds the company and attachment databases anew from schema.sql and seed.sql.
# The program connects as the database user EAC (password eac), owner of both databases.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
DATA=/var/lib/firebird/3.0/data
SYSPW=$(sed -n 's/^ISC_PASSWORD="\{0,1\}\([^"]*\)"\{0,1\}$/\1/p' /etc/firebird/3.0/SYSDBA.password)
CONF=/etc/firebird/3.0/firebird.conf
grep -q '^RemoteBindAddress = 127.0.0.1' "$CONF" || echo 'RemoteBindAddress = 127.0.0.1' >> "$CONF"
mkdir -p /run/firebird3.0 && chown firebird:firebird /run/firebird3.0
if ! (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then
  su -s /bin/sh firebird -c "/usr/sbin/fbguard -daemon -forever"
  for i in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 0.2; done
fi
isql() { isql-fb -q -user SYSDBA -password "$SYSPW" "$@"; }
rm -f "$DATA/eac_company.fdb" "$DATA/eac_attachment.fdb"
rm -f "$DATA/eac_users.fdb"
echo "CREATE DATABASE '127.0.0.1:$DATA/eac_users.fdb'; CREATE OR ALTER USER EAC PASSWORD 'eac'; GRANT CREATE DATABASE TO USER EAC; COMMIT; DROP DATABASE;" | isql
for db in eac_company eac_attachment; do
  echo "CREATE DATABASE '127.0.0.1:$DATA/$db.fdb' USER 'EAC' PASSWORD 'eac' DEFAULT CHARACTER SET WIN1250;" | isql-fb -q
done
isql-fb -q -bail -ch UTF8 -user EAC -password eac -i "$here/schema.sql" "127.0.0.1:$DATA/eac_company.fdb"
isql-fb -q -bail -ch UTF8 -user EAC -password eac -i "$here/seed.sql" "127.0.0.1:$DATA/eac_company.fdb"
isql-fb -q -bail -ch UTF8 -user EAC -password eac -i "$here/attachment.sql" "127.0.0.1:$DATA/eac_attachment.fdb"
echo "databases ready in $DATA"
