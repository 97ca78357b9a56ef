#!/usr/bin/env bash
# Stand-in for the Parus database server, run as root: starts (installs) Debian's PostgreSQL,
# gives postgres the password of PARUS_DB's default, loads options.sql.
set -euo pipefail
command -v pg_lsclusters >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
read -r version cluster <<< "$(pg_lsclusters -h | awk '{print $1, $2; exit}')"
# A machine image may keep the socket and lock of a server that no longer runs: clear them.
pg_isready -q || { rm -f /var/run/postgresql/.s.PGSQL.*; pg_ctlcluster "$version" "$cluster" start; }
su postgres -c "psql -q -v ON_ERROR_STOP=1 -c \"ALTER ROLE postgres PASSWORD 'parus'\" -f -" < "$(dirname "$0")/options.sql"
