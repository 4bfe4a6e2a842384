CREATE TABLE SystemSetting (announcement NVARCHAR(4000) NOT NULL, isCheckCode BIT NOT NULL);
INSERT INTO SystemSetting (announcement, isCheckCode) VALUES ('DorreVan', 1);
CREATE TABLE LoginLog (strUser NVARCHAR(50), identityX NVARCHAR(50), UserName NVARCHAR(50), department NVARCHAR(50), ip NVARCHAR(50), isSucess NVARCHAR(10), Time DATETIME);
