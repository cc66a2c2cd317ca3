-- FOLLOW2Views.SQL: run by Store Manager > Create DB after FOLLOW2Tables.SQL.
-- The program's queries name no views (every FROM and JOIN is a table), so there is none to create.
USE DALTENIA;
