#!/usr/bin/env bash
# The local database of the program and its tests. When nothing answers on 127.0.0.1 at App.config's
# port, it starts Debian's PostgreSQL server as the postgres user, with its data in a folder it makes;
# then it creates the role and the database that App.config names, and loads db/schema.sql into the
# database when it has just created it. Run it as root.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
conn=$(sed -n 's/.*connectionString="\([^"]*\)".*/\1/p' "$root/App.config")
get() { tr ';' '\n' <<<"$conn" | sed -n "s/^$1=//p"; }
port=$(get Port) db=$(get Database) user=$(get Username) password=$(get Password)
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
data=/var/lib/postgresql/housingutilities

if ! "$bin/pg_isready" -q -h 127.0.0.1 -p "$port"; then
  if [ ! -s "$data/PG_VERSION" ]; then
    install -d -o postgres -g postgres -m 700 "$data"
    runuser -u postgres -- "$bin/initdb" -D "$data" -U postgres -E UTF8 --locale=C.UTF-8 \
      --auth-local=peer --auth-host=scram-sha-256 >/dev/null
  fi
  runuser -u postgres -- "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
    -o "-p $port -k $data -c listen_addresses=127.0.0.1" start >/dev/null
fi

admin() { runuser -u postgres -- "$bin/psql" -h "$data" -p "$port" -d postgres -v ON_ERROR_STOP=1 -qAt "$@"; }
admin -v user="$user" -v password="$password" <<'SQL'
SELECT format('CREATE ROLE %I LOGIN PASSWORD %L', :'user', :'password')
WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = :'user') \gexec
SQL
exists=$(admin -v db="$db" <<<"SELECT 1 FROM pg_database WHERE datname = :'db'")
if [ -z "$exists" ]; then
  admin -v db="$db" -v user="$user" <<<'CREATE DATABASE :"db" OWNER :"user"'
  PGPASSWORD="$password" "$bin/psql" -h 127.0.0.1 -p "$port" -U "$user" -d "$db" -v ON_ERROR_STOP=1 -q \
    -f "$root/db/schema.sql"
fi
