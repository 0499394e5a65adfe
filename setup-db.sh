#!/usr/bin/env bash
# Starts the local PostgreSQL 15, makes the role and database "node" when missing, loads the schema.
# Run as root.
set -e
cd "$(dirname "$0")"
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 <<'SQL'
select 'create role node login password ''node''' where not exists (select from pg_roles where rolname = 'node')\gexec
select 'create database node owner node' where not exists (select from pg_database where datname = 'node')\gexec
SQL
PGPASSWORD=node PGOPTIONS="-c client_min_messages=warning" psql -q -v ON_ERROR_STOP=1 -h localhost -U node -d node -f src/schema.sql
