-- Stand-in for the SQL Server / Oracle database of the product, on PostgreSQL (run by .ci/setup with psql; safe to run again).
-- Database superstream, schema SSCM with its tables, and the catalog pieces the given SQL reads:
-- SQL Server's sys.objects, OBJECT_ID(name) and sys.databases, Oracle's ALL_TABLES.
-- Unquoted names fold to lower case in PostgreSQL, so SSCM.CMAUTLOG in the given SQL finds sscm.cmautlog;
-- the catalog views show the names in upper case, as SQL Server (created so) and Oracle show them.
SELECT 'CREATE DATABASE superstream' WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'superstream')\gexec
\connect superstream
SET client_min_messages = warning;

CREATE SCHEMA IF NOT EXISTS sscm;

-- クライアント環境マスタ
CREATE TABLE IF NOT EXISTS sscm.cminimst (
	entry_id varchar(64) PRIMARY KEY,
	host_name varchar(256),
	site_name varchar(256),
	inst_stat_kbn char(1)
);

-- インストール履歴マスタ
CREATE TABLE IF NOT EXISTS sscm.cminhmst (
	entry_id varchar(64) NOT NULL,
	sys_id varchar(16) NOT NULL,
	inst_product varchar(256),
	mjr_ver varchar(16),
	mnr_ver varchar(16),
	rvsn varchar(16),
	inst_time timestamp NOT NULL,
	PRIMARY KEY (entry_id, sys_id, inst_time)
);

-- 監査ログテーブル (columns in the order of InsertForOracle's VALUES)
CREATE TABLE IF NOT EXISTS sscm.cmautlog (
	kai_code varchar(32),
	usr_id varchar(64),
	machine_name varchar(64),
	ent_time timestamp,
	message varchar(4000)
);
CREATE TABLE IF NOT EXISTS sscm.cmcomlog (LIKE sscm.cmautlog);
CREATE TABLE IF NOT EXISTS sscm.cmpaglog (LIKE sscm.cmautlog);

-- SQL Server: sys.objects (name first), OBJECT_ID('schema.name'), sys.databases with the recovery model.
CREATE SCHEMA IF NOT EXISTS sys;

CREATE OR REPLACE VIEW sys.objects AS
	SELECT upper(c.relname)::varchar(128) AS name,
		c.oid::bigint AS object_id,
		c.relnamespace::bigint AS schema_id,
		CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END::char(2) AS type,
		CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'USER_TABLE' END::varchar(60) AS type_desc
	FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
	WHERE c.relkind IN ('r', 'v', 'p') AND n.nspname NOT IN ('pg_catalog', 'information_schema', 'pg_toast');

CREATE OR REPLACE FUNCTION public.object_id(object_name text) RETURNS bigint
	LANGUAGE sql STABLE AS $$ SELECT to_regclass(object_name)::oid::bigint $$;

-- The recovery model is kept per database as the setting sqlserver.recovery_model
-- (ALTER DATABASE d SET RECOVERY m is carried out by the stand-in's command as ALTER DATABASE d SET sqlserver.recovery_model = m).
CREATE OR REPLACE VIEW sys.databases AS
	SELECT d.datname::varchar(128) AS name,
		d.oid::bigint AS database_id,
		r.recovery_model_desc,
		CASE r.recovery_model_desc WHEN 'FULL' THEN 1 WHEN 'BULK_LOGGED' THEN 2 ELSE 3 END::smallint AS recovery_model
	FROM pg_database d
	CROSS JOIN LATERAL (
		SELECT coalesce((SELECT upper(substr(c, length('sqlserver.recovery_model=') + 1))
			FROM pg_db_role_setting s, unnest(s.setconfig) c
			WHERE s.setdatabase = d.oid AND s.setrole = 0 AND c LIKE 'sqlserver.recovery_model=%'), 'FULL')::varchar(60) AS recovery_model_desc
	) r
	WHERE NOT d.datistemplate;

-- Oracle: ALL_TABLES (OWNER, TABLE_NAME, TABLESPACE_NAME, LOGGING); LOGGING follows the table's persistence
-- (ALTER TABLE t LOGGING|NOLOGGING is carried out by the stand-in's command as SET LOGGED|UNLOGGED).
CREATE OR REPLACE VIEW public.all_tables AS
	SELECT upper(n.nspname)::varchar(128) AS owner,
		upper(c.relname)::varchar(128) AS table_name,
		coalesce(t.spcname, 'pg_default')::varchar(30) AS tablespace_name,
		CASE c.relpersistence WHEN 'u' THEN 'NO' ELSE 'YES' END::varchar(3) AS logging
	FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
	LEFT JOIN pg_tablespace t ON t.oid = c.reltablespace
	WHERE c.relkind IN ('r', 'p') AND n.nspname NOT IN ('pg_catalog', 'information_schema', 'pg_toast');
