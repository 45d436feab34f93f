-- PostgreSQL schema for the program's sign-in (u_login) and the Cetus property upload
-- (tbl_ct1_properties). Load it with: psql -d iot_db_development -f db/schema.sql

-- access_level: 1 user, 2 admin.
CREATE TABLE users (
    username text PRIMARY KEY,
    password text NOT NULL,
    access_level integer NOT NULL
);

-- The access level of the matching account, or 0 when none matches.
CREATE FUNCTION u_login(_username text, _password text) RETURNS integer AS $$
    SELECT COALESCE((SELECT access_level FROM users WHERE username = _username AND password = _password), 0);
$$ LANGUAGE sql;

-- One row per meter; the upload rewrites every row with the same MeterID, so there is no key.
CREATE TABLE tbl_ct1_properties (
    MeterID text,
    InstantFlowRate real,
    InstantFlowRateUnit text,
    ForwardVolume real,
    ForwardVolumeUnit text,
    ReverseVolume real,
    ReverseVolumeUnit text,
    NetVolume real,
    Voltage real,
    SystemStatus text,
    Flow1 real,
    Flow2 real,
    Flow3 real,
    Flow4 real,
    T1Compensation real,
    T2Compensation real,
    TemperatureX1 real,
    StartupValue real,
    CurrentValue real,
    TemperatureX4 real,
    TemperatureX5 real,
    CheckTime real,
    Correction real,
    KWHGJ real,
    Slope real,
    StartupFlow real,
    Caliber real,
    Version_ real,
    Divid1 real,
    Divid2 real,
    Divid3 real,
    DisplayUnit real,
    SleepTime real,
    ForwardK1 real,
    ForwardK2 real,
    ForwardK3 real,
    ForwardK4 real,
    ReverseK1 real,
    ReverseK2 real,
    ReverseK3 real,
    ReverseK4 real
);
