-- Stand-in for the ProductAnalyse database (SQL Server) on PostgreSQL: the tables that the
-- ProductAnalyse blocks of DefaultQueries.sql read, and sample data. Loaded by start.sh.

CREATE SCHEMA dbo;

CREATE TABLE dbo.Material (
    SAP_ID        VARCHAR(40) PRIMARY KEY,
    MATERIAL_NAME VARCHAR(200)
);

-- Bill of materials of a product material, by step
CREATE TABLE dbo.Bom (
    SAP_ID       VARCHAR(40),
    PROCESS_STEP VARCHAR(20),
    PART_NUMBER  VARCHAR(40),
    PART_TYPE    VARCHAR(20),
    PART_GROUP   VARCHAR(20),
    PART_NAME    VARCHAR(200),
    PART_QTY     NUMERIC(10, 3)
);

-- Product-analysis (repair) records: detection, analysis and the causer
CREATE TABLE dbo.ProductAnalysis (
    Id                       INTEGER PRIMARY KEY,
    Plant                    VARCHAR(20),
    Building                 VARCHAR(20),
    FocusFactory             VARCHAR(40),
    ProductFamily            VARCHAR(40),
    AccountingProductFamily  VARCHAR(40),
    UnitId                   VARCHAR(40),
    UnitIdType               VARCHAR(20),
    SubsetId                 VARCHAR(20),
    SAP_ID                   VARCHAR(40),
    Location                 VARCHAR(40),
    OrderName                VARCHAR(20),
    ProductionVersion        VARCHAR(10),
    Customer                 VARCHAR(60),
    ProductType              VARCHAR(40),
    Subgroup                 VARCHAR(40),
    DetectionProduction      VARCHAR(40),
    DetectionLine            VARCHAR(40),
    DetectionStation         VARCHAR(40),
    DetectionOperationNumber VARCHAR(20),
    DetectionWorkCenterGroup VARCHAR(40),
    DetectedFault            VARCHAR(200),
    DetectionParams          VARCHAR(200),
    Status                   VARCHAR(40),
    AnalyzeState             VARCHAR(40),
    DetectionDate            TIMESTAMP,
    Week                     INTEGER,
    Shift                    VARCHAR(10),
    Message                  VARCHAR(400),
    CauserBuilding           VARCHAR(20),
    CauserProduction         VARCHAR(40),
    CauserLine               VARCHAR(40),
    CauserStation            VARCHAR(40),
    CauserFault              VARCHAR(200),
    CauserParams             VARCHAR(200),
    Status2                  VARCHAR(40),
    Date2                    TIMESTAMP,
    Protocol                 VARCHAR(40),
    ProtocolType             VARCHAR(20),
    CostCollector            VARCHAR(20),
    Price                    VARCHAR(20),
    ComputerName             VARCHAR(40),
    UserName                 VARCHAR(40),
    FullName                 VARCHAR(80),
    UserName2                VARCHAR(40),
    FullName2                VARCHAR(80),
    MESStation               VARCHAR(40),
    MESDate                  TIMESTAMP,
    PredictedPrice           VARCHAR(20),
    CarrierID                VARCHAR(40),
    CarrirerPosition         VARCHAR(10),
    TransactionType          VARCHAR(20)
);

INSERT INTO dbo.Material VALUES
    ('M-100200', 'ECU-200 vezérlőegység'),
    ('M-300100', 'PCB-31 alaplap');

INSERT INTO dbo.Bom VALUES
    ('M-100200', 'ASSY', 'M-300100', 'HALB', 'PCB', 'PCB-31 main board', 1),
    ('M-100200', 'ASSY', 'M-400500', 'ROH', 'DSP', 'Display 4.3 inch', 1),
    ('M-100200', 'ASSY', 'M-400600', 'ROH', 'MECH', 'Housing screw M3', 4),
    ('M-100200', 'PACK', 'M-400700', 'ROH', 'LABEL', 'Type label', 1);

INSERT INTO dbo.ProductAnalysis VALUES
    (1, 'P01', 'B2', 'Electronics', 'ECU', 'ECU-ACC', 'SN0002', 'SERIAL_NUMBER', 'S1', 'M-100200', 'REP-01', '4500001001', '03', 'Carmaker Ltd', 'ECU-200', 'Controllers',
     'Line production', 'LINE-1', 'EOL-01', '0040', 'TEST', 'Supply current out of limit', 'I=0.623A', 'Analízis', 'Closed',
     '2026-11-19 12:45:00', 47, 'A', 'Short on the power stage', 'B2', 'SMT', 'SMT-LINE-1', 'SMT-01', 'Solder bridge', 'U12 pins 3-4', 'Vissza a gyártásba',
     '2026-11-20 09:30:00', 'PR-2026-118', 'REPAIR', 'CC-410', '12.50', 'REP-PC-01', 'toth.d', 'Tóth Dániel', 'szabo.c', 'Szabó Csilla', 'EOL-01',
     '2026-11-19 12:40:00', '14.00', 'TRAY-01', '4', 'FAIL'),
    (2, 'P01', 'B2', 'Electronics', 'ECU', 'ECU-ACC', 'SN0002', 'SERIAL_NUMBER', 'S1', 'M-100200', 'REP-01', '4500001001', '03', 'Carmaker Ltd', 'ECU-200', 'Controllers',
     'Line production', 'LINE-1', 'EOL-01', '0040', 'TEST', 'Display brightness low', 'L=120cd/m2', 'Analízis', 'Open',
     '2026-11-19 12:50:00', 47, 'A', 'Backlight connector', NULL, NULL, NULL, NULL, NULL, NULL, NULL,
     NULL, NULL, NULL, 'CC-410', NULL, 'REP-PC-01', 'toth.d', 'Tóth Dániel', NULL, NULL, 'EOL-01',
     '2026-11-19 12:40:00', '3.20', NULL, NULL, 'FAIL'),
    (3, 'P01', 'B2', 'Electronics', 'ECU', 'ECU-ACC', 'SN0003', 'SERIAL_NUMBER', 'S2', 'M-100200', 'REP-01', '4500001001', '03', 'Carmaker Ltd', 'ECU-200', 'Controllers',
     'Line production', 'LINE-1', 'EOL-01', '0040', 'TEST', 'Display dead', 'L=0', 'Analízis', 'Closed',
     '2026-11-19 14:05:00', 47, 'B', 'Display glass broken', 'B2', 'ASSY', 'ASSY-LINE-1', 'ASSY-02', 'Handling damage', NULL, 'Selejt',
     '2026-11-20 13:00:00', 'PR-2026-119', 'SCRAP', 'CC-410', '86.00', 'REP-PC-01', 'toth.d', 'Tóth Dániel', 'szabo.c', 'Szabó Csilla', 'EOL-01',
     '2026-11-19 13:50:00', '86.00', NULL, NULL, 'SCRAP');
