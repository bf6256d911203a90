#!/usr/bin/env bash
# Stand-in for the plant's MES Oracle server: starts the local PostgreSQL, creates the role and
# database that src/App.config names, and loads stubs/mes-schema.sql. Run as root; safe to run again.
set -e
cd "$(dirname "$0")"
pg_isready -q -h localhost || service postgresql start
until pg_isready -q -h localhost; do sleep 1; done
sql() { su postgres -c "psql -v ON_ERROR_STOP=1 -tAc \"$1\""; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'mes'")" = 1 ] || sql "CREATE ROLE mes LOGIN PASSWORD 'mes'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'mes'")" = 1 ] || sql "CREATE DATABASE mes OWNER mes"
PGPASSWORD=mes PGOPTIONS="-c client_min_messages=warning" psql -q -h localhost -U mes -d mes -v ON_ERROR_STOP=1 -f mes-schema.sql
