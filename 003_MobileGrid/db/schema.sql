-- Database deptdb of the message grid, for PostgreSQL (run as its superuser in deptdb).
-- Only the columns the pages and 001_mailupload read and write; the code passes every value as text.
-- The roles have the passwords that the connection strings hold.
CREATE ROLE zenladex LOGIN PASSWORD 'DB_PASSWORD_PLACEHOLDER';
CREATE ROLE dbuser LOGIN PASSWORD '<password>';
ALTER ROLE dbuser SET search_path = zenladex;
CREATE SCHEMA zenladex AUTHORIZATION zenladex;
SET ROLE zenladex;
SET search_path = zenladex;

CREATE SEQUENCE UniqueIDs;
CREATE TABLE MessageGridInfo (UniqueID text PRIMARY KEY DEFAULT nextval('UniqueIDs'), GridName text);
-- GridName holds MessageGridInfo.UniqueID; RowOrColumn is 'row' (RowColName a user) or 'col'.
CREATE TABLE MessageGridDefs (UniqueID text PRIMARY KEY DEFAULT nextval('UniqueIDs'), GridName text, RowOrColumn text, RowColName text);
CREATE TABLE MessageGridUsers (UserName text PRIMARY KEY, CellNumber text, ServiceProvider text);
CREATE TABLE MessageGridPermissions (userid text, gridID text);
CREATE TABLE MessageGridData (AltText text, PictureLink text, LinkText text, PosterUID text, GridName text,
	RowName text, ColName text, BodyText text, PostDate text);

-- The stored procedures, called as "execute deptdb.zenladex.sp_X ?".
CREATE FUNCTION sp_GetGrids(text) RETURNS TABLE (GridName text) AS $$
	SELECT i.GridName FROM MessageGridInfo i JOIN MessageGridPermissions p ON p.gridID = i.UniqueID WHERE p.userid = $1
$$ LANGUAGE sql;
CREATE FUNCTION sp_GetGridRowCol(text) RETURNS TABLE (UniqueID text, GridName text) AS $$
	SELECT i.UniqueID, i.GridName FROM MessageGridInfo i JOIN MessageGridPermissions p ON p.gridID = i.UniqueID WHERE p.userid = $1
$$ LANGUAGE sql;
CREATE FUNCTION sp_GetCellIds(text) RETURNS TABLE (CellNumber text, ServiceProvider text) AS $$
	SELECT u.CellNumber, u.ServiceProvider FROM MessageGridUsers u JOIN MessageGridPermissions p ON p.userid = u.UserName
	JOIN MessageGridInfo i ON i.UniqueID = p.gridID WHERE i.GridName = $1
$$ LANGUAGE sql;
CREATE FUNCTION sp_GetMailIds(text) RETURNS TABLE (UserName text) AS $$
	SELECT p.userid FROM MessageGridPermissions p JOIN MessageGridInfo i ON i.UniqueID = p.gridID WHERE i.GridName = $1
$$ LANGUAGE sql;

GRANT USAGE ON SCHEMA zenladex TO dbuser;
GRANT SELECT, INSERT ON ALL TABLES IN SCHEMA zenladex TO dbuser;
