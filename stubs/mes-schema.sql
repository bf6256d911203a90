-- Stand-in for the plant's MES Oracle database: the tables that the program reads, in PostgreSQL.
-- No rows: the tests seed what they need. Loading it again changes nothing.
CREATE SCHEMA IF NOT EXISTS EVAPROD;
CREATE SCHEMA IF NOT EXISTS MES;

-- Test runs: unit, station, run keys, test-plan date id and capture time
CREATE TABLE IF NOT EXISTS EVAPROD.PD_LFD_RUN (
    RUN_KEY_PRT VARCHAR(40) NOT NULL,
    RUN_SEQ_KEY VARCHAR(40) NOT NULL,
    RUN_UNIT_ID VARCHAR(100) NOT NULL,
    RUN_STATION VARCHAR(40) NOT NULL,
    PRP_DATE_ID INTEGER,
    CAP_DATE TIMESTAMP
);

-- Test-plan parameters: number, value and comment ("name=value")
CREATE TABLE IF NOT EXISTS EVAPROD.PD_STM_PAR (
    PRP_DATE_ID INTEGER NOT NULL,
    PRP_PAR_NR INTEGER NOT NULL,
    PRP_PAR_VAL VARCHAR(200),
    PRP_PAR_KOM VARCHAR(200)
);

-- Units, with their previous and next id in the chain
CREATE TABLE IF NOT EXISTS MES.UNIT (
    UNIT_ID VARCHAR(100) NOT NULL,
    UNIT_ID_TYPE VARCHAR(40),
    PRE_UNIT_ID VARCHAR(100),
    NEXT_UNIT_ID VARCHAR(100)
);

-- Build links: the part (child) built into a unit (parent), and when it was taken out again
CREATE TABLE IF NOT EXISTS MES.UNIT_BUILD (
    PARENT_UNIT_ID VARCHAR(100) NOT NULL,
    CHILD_UNIT_ID VARCHAR(100) NOT NULL,
    REMOVE_DATE TIMESTAMP
);

-- CLM texts: the lines of a label template under its entry key
CREATE TABLE IF NOT EXISTS MES.CLM_TEXT (
    ENTRY_KEY VARCHAR(40) NOT NULL,
    LINE_NR INTEGER NOT NULL,
    TEXT_VALUE VARCHAR(4000)
);
