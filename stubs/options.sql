-- Stand-in for the Parus database's options: values by company and code, and P_OPTIONS_GET_VALUES. Loads again harmlessly.
SET client_min_messages = warning;
CREATE TABLE IF NOT EXISTS OPTIONS (COMPANY numeric, CODE text, STR_VALUE text, PRIMARY KEY (COMPANY, CODE));

CREATE OR REPLACE PROCEDURE P_OPTIONS_GET_VALUES("sCODE" text, "nCOMPANY" numeric, OUT "nDATA_TYPE" numeric,
    OUT "sSTR_VALUE" text, OUT "nNUM_WIDTH" numeric, OUT "nNUM_VALUE" numeric, OUT "dDATE_VALUE" timestamp)
LANGUAGE plpgsql AS $$
BEGIN
    SELECT STR_VALUE INTO "sSTR_VALUE" FROM OPTIONS WHERE CODE = "sCODE" AND COMPANY = "nCOMPANY";
END $$;
