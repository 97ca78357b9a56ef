#!/usr/bin/env bash
# Stand-in for the Parus database server, run as root: starts (installs) Debian's PostgreSQL,
# gives postgres the password of PARUS_DB's default, loads options.sql.
set -euo pipefail
command -v pg_lsclusters >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
read -r version cluster status <<< "$(pg_lsclusters -h | awk '{print $1, $2, $4; exit}')"
[ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
su postgres -c "psql -q -v ON_ERROR_STOP=1 -c \"ALTER ROLE postgres PASSWORD 'parus'\" -f -" < "$(dirname "$0")/options.sql"
