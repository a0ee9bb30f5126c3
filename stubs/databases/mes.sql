-- Stand-in for the MES database (Oracle) on PostgreSQL: the tables and views that the blocks of
-- DefaultQueries.sql and TestPlanQueries.sql read, and sample data. Loaded by start.sh.

-- What the given Oracle SQL needs: the DUAL table of the liveness probe and a one-argument
-- TO_CHAR (number to text) for the grid's number filters.
CREATE TABLE dual (dummy VARCHAR(1));
INSERT INTO dual VALUES ('X');
CREATE FUNCTION to_char(anyelement) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1::text';

CREATE SCHEMA pms;
CREATE SCHEMA wip;
CREATE SCHEMA mama;
CREATE SCHEMA eva;
CREATE SCHEMA tp;
CREATE SCHEMA car;

-- Material master
CREATE TABLE pms.material (
    MATERIAL        VARCHAR(40) PRIMARY KEY,
    MATERIAL_NAME   VARCHAR(200),
    MATERIAL_TYPE   VARCHAR(20),
    MATERIAL_GROUP  VARCHAR(20)
);

-- Locks of orders and units
CREATE TABLE wip.lock (
    LOCK_ID             VARCHAR(20) PRIMARY KEY,
    JOB                 VARCHAR(20),
    UNIT_ID             VARCHAR(40),
    PROCESS_STEP        VARCHAR(20),
    OPERATOR            VARCHAR(40),
    USER_COMMENT        VARCHAR(400),
    CREATED             TIMESTAMP,
    DELETED             TIMESTAMP,
    UNLOCK_OPERATOR     VARCHAR(40),
    UNLOCK_USER_COMMENT VARCHAR(400)
);

-- Production orders; IN_HISTORY = 'Y' once an order is moved to history
CREATE TABLE wip.job (
    JOB               VARCHAR(20) PRIMARY KEY,
    JOB_TYPE          VARCHAR(20),
    ORDER_NUMBER      VARCHAR(20),
    MATERIAL          VARCHAR(40) REFERENCES pms.material,
    MATERIAL_VERSION  VARCHAR(10),
    PPLAN_NAME        VARCHAR(40),
    PPLAN_VERSION     VARCHAR(10),
    PPLAN_RELEASED    TIMESTAMP,
    PPLAN_COMPLETE    CHAR(1),
    PRODUCTION_AREA   VARCHAR(20),
    PRIORITY          VARCHAR(10),
    USER_COMMENT      VARCHAR(400),
    USER_STR_ID       VARCHAR(40),
    LOCK_ID           VARCHAR(20),
    CREATION_COMPLETE TIMESTAMP,
    TARGET_START      TIMESTAMP,
    TARGET_END        TIMESTAMP,
    PROCESS_START     TIMESTAMP,
    PROCESS_END       TIMESTAMP,
    TERMINATED        TIMESTAMP,
    HISTORY_UPDATED   TIMESTAMP,
    QTY_TOTAL         INTEGER,
    QTY_STARTED       INTEGER,
    QTY_YIELD         INTEGER,
    QTY_LOSS          INTEGER,
    QTY_REMOVED       INTEGER,
    QTY_RECEIVED      INTEGER,
    QTY_YIELD_TARGET  INTEGER,
    CREATED           TIMESTAMP,
    UPDATED           TIMESTAMP,
    IN_HISTORY        CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE wip.job_log (
    JOB              VARCHAR(20),
    TRANSACTION_TYPE VARCHAR(20),
    USER_COMMENT     VARCHAR(400),
    OPERATOR         VARCHAR(40),
    LOG_TEXT         VARCHAR(400),
    CREATED          TIMESTAMP
);

-- Process steps of an order; quantities as the step counters stand
CREATE TABLE pms.process_step (
    JOB                 VARCHAR(20),
    PROCESS_STEP_ID     INTEGER,
    PROCESS_STEP        VARCHAR(20),
    PROCESS_PLAN        VARCHAR(40),
    PROCESS_GROUP       VARCHAR(20),
    DESCRIPTION_SHORT   VARCHAR(60),
    DESCRIPTION_LONG    VARCHAR(200),
    EQUIPMENT_LIST      VARCHAR(200),
    MANDATORY           CHAR(1),
    STEP_REPEAT_COUNTER INTEGER,
    SUBSET_COUNTER      INTEGER,
    QTY_CHECKIN         INTEGER,
    QTY_PROCESS_START   INTEGER,
    QTY_PROCESS_END     INTEGER,
    QTY_YIELD           INTEGER,
    QTY_FAIL            INTEGER,
    PROCESS_START       TIMESTAMP,
    PROCESS_END         TIMESTAMP,
    USER_STR_ID         VARCHAR(40),
    LOCK_ID             VARCHAR(20),
    ATTACH_ID           VARCHAR(20),
    CREATED             TIMESTAMP,
    UPDATED             TIMESTAMP,
    PRIMARY KEY (JOB, PROCESS_STEP_ID)
);

-- Step graph: where a unit goes from a step on yield or fail
CREATE TABLE pms.step_successor (
    JOB               VARCHAR(20),
    PROCESS_STEP_ID   INTEGER,
    NEXT_PROCESS_STEP INTEGER,
    SUCCESSOR_TYPE    VARCHAR(20)
);

-- Materials built in at a step of an order
CREATE TABLE pms.step_material (
    JOB             VARCHAR(20),
    PROCESS_STEP_ID INTEGER,
    PART_NUMBER     VARCHAR(40) REFERENCES pms.material,
    PART_QTY        NUMERIC(10, 3)
);

-- Units in WIP: one online record per unit, earlier records with IN_HISTORY = 'Y'
CREATE TABLE wip.unit (
    UNIT_ID             VARCHAR(40),
    UNIT_ID_TYPE        VARCHAR(20),
    JOB                 VARCHAR(20) REFERENCES wip.job,
    SUBSET_ID           VARCHAR(20),
    PROCESS_STEP_ID     INTEGER,
    EQUIPMENT           VARCHAR(40),
    SUB_DEVICE          VARCHAR(40),
    QTY_CHECKIN         INTEGER NOT NULL DEFAULT 0,
    QTY_FAIL            INTEGER NOT NULL DEFAULT 0,
    QTY_YIELD           INTEGER NOT NULL DEFAULT 0,
    QTY_LOSS            INTEGER NOT NULL DEFAULT 0,
    STEP_REPEAT_COUNTER INTEGER NOT NULL DEFAULT 0,
    USER_STR_DESCRIPT   VARCHAR(100),
    LOCK_ID             VARCHAR(20),
    CREATED             TIMESTAMP,
    UPDATED             TIMESTAMP,
    IN_HISTORY          CHAR(1) NOT NULL DEFAULT 'N'
);

-- A unit relabelled from UNIT_ID_IN to UNIT_ID_OUT
CREATE TABLE wip.unit_id_change (
    UNIT_ID_IN  VARCHAR(40),
    UNIT_ID_OUT VARCHAR(40),
    CREATED     TIMESTAMP
);

-- Order inventory: the online units of the orders with step and lock
CREATE VIEW wip.v_wip_subset_join AS
SELECT U.JOB, U.EQUIPMENT, U.SUB_DEVICE, U.UNIT_ID AS UNIT_ID_IN, U.UNIT_ID_TYPE AS UNIT_ID_IN_TYPE,
       CAST(U.PROCESS_STEP_ID AS VARCHAR(10)) AS PROCESS_STEP_ID, S.PROCESS_STEP, U.SUBSET_ID AS SUBSET_ID_L,
       U.USER_STR_DESCRIPT, U.LOCK_ID AS LOCK_DESCRIPT, U.STEP_REPEAT_COUNTER,
       U.QTY_CHECKIN, U.QTY_FAIL, U.QTY_YIELD, U.QTY_LOSS, U.CREATED, U.UPDATED,
       L.PROCESS_STEP AS LOCK_STEP_ID, L.OPERATOR AS LOCK_OPERATOR, L.USER_COMMENT AS LOCK_COMMENT, L.CREATED AS LOCK_CREATED
FROM wip.unit U
LEFT JOIN pms.process_step S ON S.JOB = U.JOB AND S.PROCESS_STEP_ID = U.PROCESS_STEP_ID
LEFT JOIN wip.lock L ON L.LOCK_ID = U.LOCK_ID
WHERE U.IN_HISTORY = 'N';

-- Order list: orders with their material, online and history
CREATE VIEW wip.v_wip_job_join AS
SELECT J.JOB, J.JOB_TYPE, J.ORDER_NUMBER, J.MATERIAL AS PRODUCT_DEFINITION, M.MATERIAL_TYPE AS PRODUCT_TYPE,
       M.MATERIAL_GROUP AS PRODUCT_GROUP, J.MATERIAL_VERSION AS PRODUCT_VERSION, J.PPLAN_NAME, J.PPLAN_VERSION,
       J.PPLAN_RELEASED, J.PPLAN_COMPLETE, J.HISTORY_UPDATED, J.TERMINATED, J.PRODUCTION_AREA, J.PRIORITY,
       J.USER_COMMENT, J.CREATION_COMPLETE, J.TARGET_START, J.TARGET_END, J.PROCESS_START, J.PROCESS_END,
       J.QTY_TOTAL, J.QTY_STARTED, J.QTY_YIELD, J.QTY_LOSS, J.QTY_REMOVED, J.QTY_RECEIVED,
       J.QTY_YIELD + J.QTY_LOSS AS QTY_YIELD_TOTAL, J.QTY_YIELD_TARGET, J.LOCK_ID AS LOCK_DESCRIPT,
       J.CREATED, J.UPDATED, CASE WHEN J.IN_HISTORY = 'Y' THEN 'True' ELSE 'False' END AS IS_HISTORY
FROM wip.job J
JOIN pms.material M ON M.MATERIAL = J.MATERIAL;

-- MAMA (unit master) and what was built into a unit
CREATE TABLE mama.unit (
    UNIT_ID      VARCHAR(40) PRIMARY KEY,
    UNIT_ID_TYPE VARCHAR(20),
    MATERIAL     VARCHAR(40) REFERENCES pms.material,
    LOCK_ID      VARCHAR(20),
    CREATED      TIMESTAMP
);

CREATE TABLE mama.build (
    UNIT_ID           VARCHAR(40),
    PART_UNIT_ID      VARCHAR(40),
    PART_UNIT_ID_TYPE VARCHAR(20),
    BUILD_TYPE        VARCHAR(10),
    MATERIAL          VARCHAR(40) REFERENCES pms.material,
    CREATED           TIMESTAMP,
    REMOVED           TIMESTAMP,
    UPDATED           TIMESTAMP
);

-- Test runs (EVA) and their steps; IN_HISTORY = 'Y' for archived runs
CREATE TABLE eva.run (
    RUN_KEY          VARCHAR(20),
    RUN_SEQ          INTEGER,
    UNIT_ID          VARCHAR(40),
    ID_TYPE          VARCHAR(20),
    MATERIAL         VARCHAR(40),
    JOB              VARCHAR(20),
    RUN_DATE         TIMESTAMP,
    RESULT           VARCHAR(10),
    TESTPLAN         VARCHAR(40),
    TESTPLAN_VERSION VARCHAR(10),
    STATION          VARCHAR(40),
    TSW              VARCHAR(40),
    TSW_VERSION      VARCHAR(20),
    TSW_TYPE         VARCHAR(20),
    TXT_INFO         VARCHAR(2000),
    IN_HISTORY       CHAR(1) NOT NULL DEFAULT 'N',
    PRIMARY KEY (RUN_KEY, RUN_SEQ)
);

CREATE TABLE eva.step (
    RUN_KEY       VARCHAR(20),
    RUN_SEQ       INTEGER,
    ORDER_ID      INTEGER,
    SUB_ORDER_ID  INTEGER,
    TEST_ID       VARCHAR(20),
    DESCRIPTION   VARCHAR(200),
    VALUE         NUMERIC(12, 4),
    MIN_VAL       NUMERIC(12, 4),
    MAX_VAL       NUMERIC(12, 4),
    RESULT        VARCHAR(10),
    VALUE_TYPE    VARCHAR(20),
    ATTRIBUTE     VARCHAR(40),
    TEST_TEXTINFO VARCHAR(400)
);

-- Test plans
CREATE TABLE tp.plan (
    TP_NAME        VARCHAR(40),
    TP_VERSION     VARCHAR(10),
    TP_RELEASE     VARCHAR(20),
    TP_DESCRIPTION VARCHAR(200),
    ACCESS_GROUP   VARCHAR(40),
    TP_GROUP       VARCHAR(40),
    PRIMARY KEY (TP_NAME, TP_VERSION)
);

CREATE TABLE tp.parameter (
    TP_NAME         VARCHAR(40),
    TP_VERSION      VARCHAR(10),
    TPP_ORDER       INTEGER,
    TPP_VALUE       VARCHAR(100),
    TPP_DESCRIPTION VARCHAR(200),
    TPP_FORMAT      VARCHAR(20)
);

CREATE TABLE tp.step (
    TP_NAME        VARCHAR(40),
    TP_VERSION     VARCHAR(10),
    TR_ORDER       INTEGER,
    TR_ID          VARCHAR(20),
    TR_NAME        VARCHAR(60),
    TR_SUB_ID      INTEGER,
    TR_DESCRIPTION VARCHAR(200),
    TR_DATATYPE    VARCHAR(20),
    TR_FORMAT      VARCHAR(20),
    TR_UNIT        VARCHAR(10),
    TR_LOW_LIMIT   NUMERIC(12, 4),
    TR_HIGH_LIMIT  NUMERIC(12, 4)
);

CREATE TABLE tp.attribute (
    TP_NAME           VARCHAR(40),
    TP_VERSION        VARCHAR(10),
    AT_ORDER          INTEGER,
    AT_DESCRIPTION    VARCHAR(200),
    AT_RESULT         VARCHAR(100),
    GROUP_NAME        VARCHAR(40),
    GROUP_DESCRIPTION VARCHAR(200)
);

-- Carriers and the units (or carriers) placed on them
CREATE TABLE car.carrier (
    CAR_ID            VARCHAR(40),
    CAR_ID_TYPE       VARCHAR(20),
    CAR_TYPE          VARCHAR(20),
    LOCK_DESCRIPT     VARCHAR(20),
    DESCRIPTION_SHORT VARCHAR(60),
    DESCRIPTION_LONG  VARCHAR(200),
    LOCATION_ID       VARCHAR(40),
    STATUS            VARCHAR(20),
    SUPPLIER_ID       VARCHAR(40),
    POS_MAX           INTEGER,
    USE_COUNTER       INTEGER,
    CREATED           TIMESTAMP,
    DELETED_DATE      TIMESTAMP,
    PRIMARY KEY (CAR_ID, CAR_ID_TYPE)
);

CREATE TABLE car.subunit (
    CAR_ID          VARCHAR(40),
    CAR_ID_TYPE     VARCHAR(20),
    POS_ID          VARCHAR(10),
    SUBUNIT_ID      VARCHAR(40),
    SUBUNIT_ID_TYPE VARCHAR(20),
    CREATED         TIMESTAMP,
    DELETED         TIMESTAMP
);

-- Sample data ----------------------------------------------------------------------------------

INSERT INTO pms.material VALUES
    ('M-100200', 'ECU-200 control unit', 'FERT', 'ECU'),
    ('M-100300', 'SM-3 sensor module', 'FERT', 'SEN'),
    ('M-300100', 'PCB-31 main board', 'HALB', 'PCB'),
    ('M-400500', 'Display 4.3 inch', 'ROH', 'DSP'),
    ('M-400600', 'Housing screw M3', 'ROH', 'MECH');

INSERT INTO wip.lock VALUES
    ('L0004', 'J1002', 'SN0004', 'ICT', 'kovacs.a', 'Hold for quality check', '2026-11-21 09:15:00', NULL, NULL, NULL),
    ('L9002', 'J1002', NULL, NULL, 'nagy.b', 'Material shortage', '2026-11-20 14:00:00', NULL, NULL, NULL),
    ('L0100', 'J1001', 'SN0002', 'EOL', 'kovacs.a', 'Retest', '2026-11-18 10:00:00', '2026-11-18 12:00:00', 'szabo.c', 'Retest done'),
    ('L0200', NULL, 'SN0001', 'MAMA', 'szabo.c', 'Customer complaint', '2026-11-25 08:00:00', NULL, NULL, NULL);

INSERT INTO wip.job VALUES
    ('J1001', 'PROD', '4500001001', 'M-100200', '03', 'PP-ECU200', '3', '2026-10-01 08:00:00', 'Y', 'AREA-1', '2', 'Weekly lot', 'LOT-47', NULL,
     '2026-11-02 08:00:00', '2026-11-03 06:00:00', '2026-11-28 22:00:00', '2026-11-03 06:10:00', NULL, NULL, NULL,
     100, 60, 42, 3, 0, 0, 95, '2026-11-02 08:00:00', '2026-11-20 16:00:00', 'N'),
    ('J1002', 'PROD', '4500001002', 'M-100200', '03', 'PP-ECU200', '3', '2026-10-01 08:00:00', 'Y', 'AREA-1', '1', NULL, 'LOT-48', 'L9002',
     '2026-11-15 08:00:00', '2026-11-16 06:00:00', '2026-12-05 22:00:00', '2026-11-16 06:30:00', NULL, NULL, NULL,
     50, 10, 0, 0, 0, 0, 48, '2026-11-15 08:00:00', '2026-11-21 09:15:00', 'N'),
    ('J0950', 'PROD', '4500000950', 'M-100300', '01', 'PP-SM3', '1', '2026-06-01 08:00:00', 'Y', 'AREA-2', '3', 'Closed lot', 'LOT-12', NULL,
     '2026-07-01 08:00:00', '2026-07-02 06:00:00', '2026-07-20 22:00:00', '2026-07-02 06:05:00', '2026-07-18 20:00:00', '2026-07-19 08:00:00', '2026-07-25 01:00:00',
     20, 20, 19, 1, 0, 0, 20, '2026-07-01 08:00:00', '2026-07-25 01:00:00', 'Y');

INSERT INTO wip.job_log VALUES
    ('J1001', 'CREATE', NULL, 'planner', 'Order created', '2026-11-02 08:00:00'),
    ('J1001', 'RELEASE', 'Released for production', 'planner', 'Order released', '2026-11-02 09:00:00'),
    ('J1001', 'START', NULL, 'kovacs.a', 'First unit started', '2026-11-03 06:10:00');

INSERT INTO pms.process_step VALUES
    ('J1001', 10, 'SMT', 'PP-ECU200', 'BOARD', 'SMT line', 'Surface mount placement and reflow', 'SMT-01', 'Y', 0, 1, 0, 60, 60, 60, 0, '2026-11-03 06:10:00', NULL, NULL, NULL, NULL, '2026-11-02 08:00:00', '2026-11-20 16:00:00'),
    ('J1001', 20, 'ICT', 'PP-ECU200', 'TEST', 'In-circuit test', 'In-circuit test of the main board', 'ICT-01', 'Y', 0, 1, 0, 60, 59, 57, 2, '2026-11-04 06:00:00', NULL, NULL, NULL, NULL, '2026-11-02 08:00:00', '2026-11-20 16:00:00'),
    ('J1001', 30, 'ASSY', 'PP-ECU200', 'ASSY', 'Assembly', 'Board, display and housing assembly', 'ASSY-01;ASSY-02', 'Y', 0, 1, 2, 55, 55, 55, 0, '2026-11-05 06:00:00', NULL, NULL, NULL, NULL, '2026-11-02 08:00:00', '2026-11-20 16:00:00'),
    ('J1001', 40, 'EOL', 'PP-ECU200', 'TEST', 'End of line test', 'Functional end of line test', 'EOL-01', 'Y', 0, 1, 1, 50, 49, 44, 5, '2026-11-06 06:00:00', NULL, NULL, NULL, NULL, '2026-11-02 08:00:00', '2026-11-20 16:00:00'),
    ('J1001', 50, 'REP', 'PP-ECU200', 'REPAIR', 'Repair', 'Analysis and repair of failed units', 'REP-01', 'N', 1, 1, 1, 7, 6, 3, 0, '2026-11-07 06:00:00', NULL, NULL, NULL, NULL, '2026-11-02 08:00:00', '2026-11-20 16:00:00'),
    ('J1001', 60, 'PACK', 'PP-ECU200', 'PACK', 'Packing', 'Packing and labelling', 'PACK-01', 'Y', 0, 1, 0, 42, 42, 42, 0, '2026-11-08 06:00:00', NULL, NULL, NULL, NULL, '2026-11-02 08:00:00', '2026-11-20 16:00:00'),
    ('J1002', 10, 'SMT', 'PP-ECU200', 'BOARD', 'SMT line', 'Surface mount placement and reflow', 'SMT-01', 'Y', 0, 1, 0, 10, 10, 10, 0, '2026-11-16 06:30:00', NULL, NULL, NULL, NULL, '2026-11-15 08:00:00', '2026-11-21 09:15:00'),
    ('J1002', 20, 'ICT', 'PP-ECU200', 'TEST', 'In-circuit test', 'In-circuit test of the main board', 'ICT-01', 'Y', 0, 1, 1, 10, 9, 9, 0, '2026-11-17 06:00:00', NULL, NULL, NULL, NULL, '2026-11-15 08:00:00', '2026-11-21 09:15:00'),
    ('J0950', 10, 'ASSY', 'PP-SM3', 'ASSY', 'Assembly', 'Sensor module assembly', 'ASSY-03', 'Y', 0, 1, 0, 20, 20, 20, 0, '2026-07-02 06:05:00', '2026-07-15 20:00:00', NULL, NULL, NULL, '2026-07-01 08:00:00', '2026-07-15 20:00:00'),
    ('J0950', 20, 'EOL', 'PP-SM3', 'TEST', 'End of line test', 'Functional end of line test', 'EOL-02', 'Y', 0, 1, 0, 20, 19, 19, 0, '2026-07-03 06:00:00', '2026-07-18 20:00:00', NULL, NULL, NULL, '2026-07-01 08:00:00', '2026-07-18 20:00:00');

INSERT INTO pms.step_successor VALUES
    ('J1001', 10, 20, 'YIELD'), ('J1001', 20, 30, 'YIELD'), ('J1001', 20, 50, 'FAIL'),
    ('J1001', 30, 40, 'YIELD'), ('J1001', 40, 60, 'YIELD'), ('J1001', 40, 50, 'FAIL'),
    ('J1001', 50, 40, 'YIELDANDFAIL'),
    ('J1002', 10, 20, 'YIELD'),
    ('J0950', 10, 20, 'YIELD');

INSERT INTO pms.step_material VALUES
    ('J1001', 30, 'M-300100', 1), ('J1001', 30, 'M-400500', 1), ('J1001', 30, 'M-400600', 4),
    ('J1002', 10, 'M-300100', 1);

INSERT INTO wip.unit (UNIT_ID, UNIT_ID_TYPE, JOB, SUBSET_ID, PROCESS_STEP_ID, EQUIPMENT, SUB_DEVICE, QTY_CHECKIN, QTY_FAIL, QTY_YIELD, QTY_LOSS, STEP_REPEAT_COUNTER, USER_STR_DESCRIPT, LOCK_ID, CREATED, UPDATED, IN_HISTORY) VALUES
    -- SN0001 passed every step and is packed
    ('SN0001', 'SERIAL_NUMBER', 'J1001', 'S1', 60, 'PACK-01', 'P1', 0, 0, 1, 0, 0, 'Packed', NULL, '2026-11-19 11:00:00', '2026-11-20 10:00:00', 'N'),
    ('SN0001', 'SERIAL_NUMBER', 'J1001', 'S1', 40, 'EOL-01', 'T1', 0, 0, 1, 0, 0, NULL, NULL, '2026-11-19 08:00:00', '2026-11-19 10:30:00', 'Y'),
    -- SN0002 failed the end of line test
    ('SN0002', 'SERIAL_NUMBER', 'J1001', 'S1', 40, 'EOL-01', 'T2', 0, 1, 0, 0, 1, 'Waiting for repair', NULL, '2026-11-19 09:00:00', '2026-11-19 12:40:00', 'N'),
    -- SN0003 was scrapped at repair; the scrap record has no update time
    ('SN0003', 'SERIAL_NUMBER', 'J1001', 'S2', 50, 'REP-01', NULL, 0, 0, 0, 1, 0, 'Scrapped', NULL, '2026-11-20 13:00:00', NULL, 'N'),
    ('SN0003', 'SERIAL_NUMBER', 'J1001', 'S2', 40, 'EOL-01', 'T1', 0, 1, 0, 0, 0, NULL, NULL, '2026-11-19 13:00:00', '2026-11-19 14:00:00', 'Y'),
    -- SN0004 is checked in at ICT and locked
    ('SN0004', 'SERIAL_NUMBER', 'J1002', 'S1', 20, 'ICT-01', NULL, 1, 0, 0, 0, 0, NULL, 'L0004', '2026-11-21 08:00:00', '2026-11-21 09:15:00', 'N'),
    -- more inventory of J1001
    ('SN0005', 'SERIAL_NUMBER', 'J1001', 'S2', 30, 'ASSY-02', 'A2', 1, 0, 0, 0, 0, NULL, NULL, '2026-11-20 07:00:00', '2026-11-20 07:05:00', 'N'),
    ('SN0006', 'SERIAL_NUMBER', 'J1001', 'S2', 30, 'ASSY-01', 'A1', 0, 0, 1, 0, 0, NULL, NULL, '2026-11-20 07:10:00', '2026-11-20 08:00:00', 'N');

INSERT INTO wip.unit_id_change VALUES
    ('PCB0001', 'SN0001', '2026-11-05 10:00:00'),
    ('SN0001', 'SN0001R', '2026-11-26 09:00:00');

INSERT INTO mama.unit VALUES
    ('SN0001', 'SERIAL_NUMBER', 'M-100200', 'L0200', '2026-11-20 10:00:00'),
    ('PCB0001', 'SERIAL_NUMBER', 'M-300100', NULL, '2026-11-04 10:00:00');

INSERT INTO mama.build VALUES
    ('SN0001', 'PCB0001', 'SERIAL_NUMBER', 'SEMI', 'M-300100', '2026-11-05 10:00:00', NULL, '2026-11-05 10:00:00'),
    ('SN0001', 'DSP0001', 'SERIAL_NUMBER', 'PART', 'M-400500', '2026-11-05 10:05:00', '2026-11-15 09:00:00', '2026-11-15 09:00:00'),
    ('SN0001', 'DSP0002', 'SERIAL_NUMBER', 'PART', 'M-400500', '2026-11-15 09:05:00', NULL, '2026-11-15 09:05:00'),
    ('SN0002', 'PCB0002', 'SERIAL_NUMBER', 'SEMI', 'M-300100', '2026-11-05 11:00:00', NULL, '2026-11-05 11:00:00');

INSERT INTO eva.run VALUES
    ('ICT-01', 1, 'SN0001', 'SERIAL_NUMBER', 'M-100200', 'J1001', '2026-11-18 08:00:00', 'PASS', 'TP-ICT-PCB31', '2', 'ICT-01', 'ICT Runner', '4.2', 'ICT', NULL, 'Y'),
    ('EOL-01', 1, 'SN0001', 'SERIAL_NUMBER', 'M-100200', 'J1001', '2026-11-19 10:20:00', 'PASS', 'TP-EOL-ECU200', '5', 'EOL-01', 'TestStand', '2.1', 'SEQ', 'All steps passed', 'N'),
    ('EOL-01', 2, 'SN0002', 'SERIAL_NUMBER', 'M-100200', 'J1001', '2026-11-19 12:30:00', 'FAIL', 'TP-EOL-ECU200', '5', 'EOL-01', 'TestStand', '2.1', 'SEQ', 'Supply current out of limit', 'N'),
    ('EOL-01', 3, 'SN0003', 'SERIAL_NUMBER', 'M-100200', 'J1001', '2026-11-19 13:50:00', 'F', 'TP-EOL-ECU200', '5', 'EOL-01', 'TestStand', '2.1', 'SEQ', 'Display dead', 'N');

INSERT INTO eva.step VALUES
    ('EOL-01', 1, 1, 0, 'T010', 'Supply current', 0.4120, 0.3000, 0.5000, 'PASS', 'NUMERIC', 'A', NULL),
    ('EOL-01', 1, 2, 0, 'T020', 'CAN communication', NULL, NULL, NULL, 'PASS', 'BOOLEAN', NULL, NULL),
    ('EOL-01', 1, 3, 1, 'T030', 'Display brightness', 310.0000, 250.0000, 400.0000, 'PASS', 'NUMERIC', 'cd/m2', NULL),
    ('EOL-01', 2, 1, 0, 'T010', 'Supply current', 0.6230, 0.3000, 0.5000, 'FAIL', 'NUMERIC', 'A', 'Current above the upper limit'),
    ('EOL-01', 2, 2, 0, 'T020', 'CAN communication', NULL, NULL, NULL, 'PASS', 'BOOLEAN', NULL, NULL),
    ('EOL-01', 2, 3, 1, 'T030', 'Display brightness', 120.0000, 250.0000, 400.0000, 'FAIL', 'NUMERIC', 'cd/m2', 'Backlight dim'),
    ('EOL-01', 3, 1, 0, 'T010', 'Supply current', 0.4010, 0.3000, 0.5000, 'PASS', 'NUMERIC', 'A', NULL),
    ('EOL-01', 3, 3, 1, 'T030', 'Display brightness', 0.0000, 250.0000, 400.0000, 'F', 'NUMERIC', 'cd/m2', 'No picture');

INSERT INTO tp.plan VALUES
    ('TP-EOL-ECU200', '5', 'RELEASED', 'End of line test of the ECU-200', 'TEST-ENG', 'EOL');

INSERT INTO tp.parameter VALUES
    ('TP-EOL-ECU200', '5', 1, '12.0', 'Supply voltage', 'V'),
    ('TP-EOL-ECU200', '5', 2, '500', 'CAN baud rate', 'kbit/s'),
    ('TP-EOL-ECU200', '5', 3, '3', 'Retries', 'count');

INSERT INTO tp.step VALUES
    ('TP-EOL-ECU200', '5', 1, 'T010', 'SUPPLY', 0, 'Supply current', 'NUMERIC', '0.000', 'A', 0.3000, 0.5000),
    ('TP-EOL-ECU200', '5', 2, 'T020', 'CAN', 0, 'CAN communication', 'BOOLEAN', NULL, NULL, NULL, NULL),
    ('TP-EOL-ECU200', '5', 3, 'T030', 'DISPLAY', 1, 'Display brightness', 'NUMERIC', '0.0', 'cd/m2', 250.0000, 400.0000);

INSERT INTO tp.attribute VALUES
    ('TP-EOL-ECU200', '5', 1, 'Fixture', 'FX-EOL-200', 'HW', 'Hardware'),
    ('TP-EOL-ECU200', '5', 2, 'Sequence file', 'eol_ecu200.seq', 'SW', 'Software');

INSERT INTO car.carrier VALUES
    ('PAL-01', 'PALLET', 'PALLET', NULL, 'Pallet 1', 'Outgoing pallet', 'WH-OUT', 'ACTIVE', 'SUP-10', 20, 12, '2026-01-10 08:00:00', NULL),
    ('TRAY-01', 'TRAY', 'TRAY', NULL, 'Tray 1', 'ECU transport tray', 'PACK-01', 'ACTIVE', 'SUP-20', 10, 58, '2026-03-01 08:00:00', NULL),
    ('BOX-07', 'BOX', 'BOX', 'LB07', 'Box 7', 'Temporary rework box', 'REP-01', 'INACTIVE', 'SUP-20', 4, 9, '2026-02-01 08:00:00', '2026-11-30 08:00:00');

INSERT INTO car.subunit VALUES
    ('BOX-07', 'BOX', '2', 'SN0001', 'SERIAL_NUMBER', '2026-11-16 08:00:00', '2026-11-17 08:00:00'),
    ('TRAY-01', 'TRAY', '1', 'SN0001', 'SERIAL_NUMBER', '2026-11-20 10:05:00', NULL),
    ('TRAY-01', 'TRAY', '2', 'SN0005', 'SERIAL_NUMBER', '2026-11-20 10:06:00', NULL),
    ('TRAY-01', 'TRAY', '3', 'SN0006', 'SERIAL_NUMBER', '2026-11-20 10:07:00', '2026-11-20 11:00:00'),
    ('PAL-01', 'PALLET', '1', 'TRAY-01', 'TRAY', '2026-11-20 12:00:00', NULL);
