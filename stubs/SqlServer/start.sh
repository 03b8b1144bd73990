#!/usr/bin/env bash
# Starts what stands in for Microsoft SQL Server here: a MariaDB server with its own
# data dir on 127.0.0.1:3306 (databases coonda and lanteno, user coonda/coonda, the
# schemas from db/*.sql) and the TDS listener on 127.0.0.1:1433 that hands every
# statement on to it. Safe to run again; a database whose db/*.sql changed since it
# was loaded is dropped and reloaded.
set -euo pipefail

ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/../.." && pwd)"
DATADIR=/tmp/coonda-mariadb
SOCK=/tmp/coonda-mariadb.sock
MARIADB_LOG=/tmp/coonda-mariadb.log
LOG=/tmp/coonda-sqlserver.log
LOADED=/tmp/coonda-mariadb-loaded
PIDFILE=/tmp/coonda-sqlserver.pid

log() { echo "[start.sh] $*" | tee -a "$LOG"; }

mariadb_up() { mariadb-admin --no-defaults --protocol=tcp -h127.0.0.1 -P3306 ping >/dev/null 2>&1; }
port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

# Root client: our own server's socket, else the machine's default.
sql() {
  if [ -S "$SOCK" ]; then mariadb --no-defaults -uroot --socket="$SOCK" "$@"
  else mariadb -uroot "$@"; fi
}

if mariadb_up; then
  log "MariaDB already answers on 127.0.0.1:3306"
else
  if [ ! -d "$DATADIR/mysql" ]; then
    log "initialising $DATADIR"
    rm -rf "$DATADIR"
    mariadb-install-db --no-defaults --datadir="$DATADIR" --user=root \
      --lower-case-table-names=1 --auth-root-authentication-method=socket >>"$MARIADB_LOG" 2>&1
  fi
  log "starting mariadbd"
  setsid nohup mariadbd --no-defaults --datadir="$DATADIR" --port=3306 --bind-address=127.0.0.1 \
    --socket="$SOCK" --pid-file=/tmp/coonda-mariadb.pid --user=root --lower-case-table-names=1 \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
    --log-error="$MARIADB_LOG" </dev/null >>"$MARIADB_LOG" 2>&1 &
  for i in $(seq 1 60); do mariadb_up && break; sleep 1; done
  mariadb_up || { log "MariaDB did not come up, see $MARIADB_LOG"; exit 1; }
  log "MariaDB answers on 127.0.0.1:3306"
fi

lctn=$(sql -N -e "SELECT @@lower_case_table_names")
[ "$lctn" = 1 ] || log "warning: this MariaDB compares table names case-sensitively (lower_case_table_names=$lctn); T-SQL code expects otherwise"

sql -e "
CREATE USER IF NOT EXISTS 'coonda'@'127.0.0.1' IDENTIFIED BY 'coonda';
CREATE USER IF NOT EXISTS 'coonda'@'localhost' IDENTIFIED BY 'coonda';
GRANT ALL PRIVILEGES ON coonda.* TO 'coonda'@'127.0.0.1';
GRANT ALL PRIVILEGES ON coonda.* TO 'coonda'@'localhost';
GRANT ALL PRIVILEGES ON lanteno.* TO 'coonda'@'127.0.0.1';
GRANT ALL PRIVILEGES ON lanteno.* TO 'coonda'@'localhost';
GRANT SELECT ON mysql.proc TO 'coonda'@'127.0.0.1';
GRANT SELECT ON mysql.proc TO 'coonda'@'localhost';
FLUSH PRIVILEGES;"

# A database is (re)loaded from db/<name>.sql when it is missing, when that file changed since
# it was last loaded.
mkdir -p "$LOADED"
for db in coonda lanteno; do
  file="$ROOT/db/$db.sql"
  exists=$(sql -N -e "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME='$db'")
  sum=none
  [ -f "$file" ] && sum=$(sha256sum "$file" | cut -d' ' -f1)
  if [ "$exists" = 0 ] || [ "$sum" != "$(cat "$LOADED/$db" 2>/dev/null || echo none)" ]; then
    sql -e "DROP DATABASE IF EXISTS \`$db\`; CREATE DATABASE \`$db\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;"
    if [ -f "$file" ]; then
      log "loading $file into $db"
      sql "$db" < "$file" || { rm -f "$LOADED/$db"; log "loading $file failed"; exit 1; }
    else
      log "no $file: $db left empty"
    fi
    echo "$sum" > "$LOADED/$db"
  else
    log "database $db is up to date with ${file#$ROOT/}"
  fi
done

CSPROJ="$ROOT/stubs/SqlServer/SqlServer.csproj"
if [ ! -f "$CSPROJ" ]; then
  log "no $CSPROJ: TDS listener not started"
  exit 0
fi
if port_open 1433; then
  log "something already listens on 127.0.0.1:1433"
  exit 0
fi
log "building the TDS listener"
dotnet build -c Release -nologo -v q "$CSPROJ" >>"$LOG" 2>&1 || { log "build failed, see $LOG"; exit 1; }
log "starting the TDS listener"
setsid nohup dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" </dev/null >>"$LOG" 2>&1 &
echo $! > "$PIDFILE"
for i in $(seq 1 60); do port_open 1433 && break; sleep 0.5; done
port_open 1433 || { log "TDS listener did not come up, see $LOG"; exit 1; }
log "TDS listener on 127.0.0.1:1433"
