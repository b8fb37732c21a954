-- The SQL Server database of 002_SydaTix: each table the program reads or writes, with the columns its code names
-- (the first commit's SQL first, then ClassGlobals/Globals.cs). The program connects to the database BOC on the
-- ServerIP setting (ClassGlobals/BReg.cs). Run once on an empty server: sqlcmd -S <server> -i 002_SydaTix/sql/schema.sql
IF DB_ID('BOC') IS NULL CREATE DATABASE BOC;
GO
USE BOC;
GO

CREATE TABLE actionslog_table (ext nvarchar(50), name nvarchar(255), actiondate datetime, action nvarchar(max), actiontype nvarchar(50));

-- onpage: the column that the OnPageField setting names
CREATE TABLE ad_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), ext nvarchar(50), name nvarchar(255), title nvarchar(255),
    department nvarchar(255), email nvarchar(255), upn nvarchar(255), office nvarchar(255), mobile nvarchar(50), telephone nvarchar(50), homephone nvarchar(50),
    manager nvarchar(255), photo varbinary(max), onpage nvarchar(255), jid nvarchar(255), presence nvarchar(50), status nvarchar(255), note nvarchar(max));

CREATE TABLE barules_table (ext nvarchar(50) NOT NULL, bossext nvarchar(50) NOT NULL, rights nvarchar(255), PRIMARY KEY (ext, bossext));

-- read by position: 2 subject, 3 location, 4 and 5 start and end (text), 6 is meeting, 7 all day (True/False), 8 is recurring,
-- 9 is online meeting (6 to 9 shown as text), 10 free/busy, 11 body
CREATE TABLE calendar_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), ext nvarchar(50), subject nvarchar(255), location nvarchar(255),
    startdate nvarchar(50), enddate nvarchar(50), ismeeting nvarchar(10), alldayevent nvarchar(10), isrecurring nvarchar(10),
    isonlinemeeting nvarchar(10), freebusy nvarchar(50), body nvarchar(max));

CREATE TABLE callhistory_table (calldate datetime, clid nvarchar(255), src nvarchar(50), dst nvarchar(50), duration int, disposition nvarchar(50));

CREATE TABLE calls_table (channel nvarchar(255), callerid nvarchar(50), calleridname nvarchar(255), state nvarchar(50), seconds nvarchar(50));

CREATE TABLE chat_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), toext nvarchar(50), fromext nvarchar(50), msgtime datetime NOT NULL DEFAULT getdate(),
    msg nvarchar(max), msgread bit NOT NULL DEFAULT 0);

CREATE TABLE cidblockvisible_table (ext nvarchar(50));

CREATE TABLE cucm_table (ipaddress nvarchar(50));

CREATE TABLE customobjects_table (number nvarchar(50), name nvarchar(255), devicetype nvarchar(50));

CREATE TABLE customorder_table (myext nvarchar(50), exten nvarchar(50), sorder int);

CREATE TABLE customorderloc_table (myext nvarchar(50), exten nvarchar(50), location nvarchar(255), sorder int);

CREATE TABLE customphonebook_table (ext nvarchar(50), location nvarchar(255), locationtype nvarchar(50), localuser nvarchar(50));

CREATE TABLE deployment_table (filename nvarchar(255), filedata varbinary(max));

CREATE TABLE deploymentinfo_table (cenddate nvarchar(255), mycompany nvarchar(255), clc nvarchar(255));

CREATE TABLE devices_table (number nvarchar(50), name nvarchar(255), devicetype nvarchar(50));

CREATE TABLE DI_Medical_ptTable (ext nvarchar(50), pcp_ext nvarchar(50), pcp_name nvarchar(255), pcn_ext nvarchar(50), pcn_name nvarchar(255));

CREATE TABLE excluded_table (ext nvarchar(50), exttoexclude nvarchar(50));

CREATE TABLE excludedeg_table (ext nvarchar(50), location nvarchar(255));

CREATE TABLE excludedlco_table (ext nvarchar(50), exttoexclude nvarchar(50));

CREATE TABLE forwards_table (forwardfrom nvarchar(50), forwardto nvarchar(50), expires nvarchar(50));

CREATE TABLE gabkeystore_table (gabguid uniqueidentifier, keyName nvarchar(255), keyValue nvarchar(max));

-- read by position: the rowguid, then the 35 text columns in this order
CREATE TABLE globalab_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), primaryphone nvarchar(50), name nvarchar(255), category nvarchar(255),
    company nvarchar(255), email nvarchar(255), email2 nvarchar(255), addr1 nvarchar(255), addr2 nvarchar(255), city nvarchar(255), state nvarchar(50),
    zip nvarchar(50), country nvarchar(255), firstname nvarchar(255), lastname nvarchar(255), title nvarchar(255), department nvarchar(255),
    ipphone nvarchar(50), mobile nvarchar(50), home nvarchar(50), pager nvarchar(50), fax nvarchar(50), manager nvarchar(255), office nvarchar(255),
    location nvarchar(255), notes nvarchar(max), custom1 nvarchar(255), custom2 nvarchar(255), custom3 nvarchar(255), custom4 nvarchar(255),
    custom5 nvarchar(255), custom6 nvarchar(255), custom7 nvarchar(255), custom8 nvarchar(255), custom9 nvarchar(255), custom10 nvarchar(255), updated int);

CREATE TABLE huntstatus_table (name nvarchar(255), callsqueued nvarchar(50));

CREATE TABLE manualdevices_table (number nvarchar(50));

CREATE TABLE meetme_table (meetme nvarchar(50), usernum nvarchar(50), channel nvarchar(255), status nvarchar(50));

CREATE TABLE notes_table (ext nvarchar(50), notes nvarchar(max));

CREATE TABLE operations_table (operation nvarchar(50), server nvarchar(255), exten nvarchar(255), destination nvarchar(max), sep nvarchar(max));

CREATE TABLE paginggroups_table (name nvarchar(255), type nvarchar(50), ext nvarchar(50));

CREATE TABLE pagingvlan_table (name nvarchar(255), vlan nvarchar(50));

-- parked_table joined with parkedfor_table is read by position: 2 slot, 3 channel, 4 timeout, 5 and 9 caller id,
-- 6 and 10 caller name, 11 parked by, 13 parked-for name, 14 parked-for extension
CREATE TABLE parked_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), exten nvarchar(50), slot nvarchar(50), channel nvarchar(255),
    timeout nvarchar(50), callerid nvarchar(50), calleridname nvarchar(255));

CREATE TABLE parkedfor_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), channel nvarchar(255), callerid nvarchar(50), calleridname nvarchar(255),
    ext nvarchar(50), parked datetime, groupname nvarchar(255), grouptype nvarchar(50));

-- one row; each setting is the column of its name
CREATE TABLE pforsettings_table (licensecount nvarchar(255), AllowChat nvarchar(255), AllowFWD nvarchar(255), BackupServerIP nvarchar(255),
    CMTsp nvarchar(255), Company nvarchar(255), DIMC nvarchar(255), DIPaging nvarchar(255), DisableAllUpdates nvarchar(255),
    DisableCIDVisibility nvarchar(255), GABCustom1 nvarchar(255), GABCustom2 nvarchar(255), GABCustom3 nvarchar(255), GABCustom4 nvarchar(255),
    GABCustom5 nvarchar(255), GABCustom6 nvarchar(255), GABCustom7 nvarchar(255), GABCustom8 nvarchar(255), GABCustom9 nvarchar(255),
    GABCustom10 nvarchar(255), HideAllGroup nvarchar(255), OnPage nvarchar(255), OnPageField nvarchar(255), PK nvarchar(255),
    SecureSocket nvarchar(255), Security nvarchar(255), SocketIP nvarchar(255), SocketPort nvarchar(255), cmPassword nvarchar(255),
    cmUser nvarchar(255), GlobalABChange nvarchar(255), PictureChange nvarchar(255));

CREATE TABLE pnotes_table (myext nvarchar(50), ext nvarchar(50), notes nvarchar(max));

CREATE TABLE redirectrules_table (redtype nvarchar(50), redfrom nvarchar(255), redto nvarchar(255));

CREATE TABLE registeredphones_table (ext nvarchar(50), name nvarchar(255), ipaddr nvarchar(50), httpd nvarchar(10), reg nvarchar(10));

CREATE TABLE servers_table (name nvarchar(255));

CREATE TABLE sharedlines_table (address nvarchar(255), ext nvarchar(50), primaryext nvarchar(50));

-- read by position: 2 number, 3 category, 4 notes, 5 name, 6 email
CREATE TABLE speeddial_table (rowguid uniqueidentifier NOT NULL DEFAULT newid(), exten nvarchar(50), number nvarchar(50), category nvarchar(255),
    notes nvarchar(max), name nvarchar(255), email nvarchar(255));

CREATE TABLE tapilocations_table (location nvarchar(255), startnum bigint, endnum bigint);

CREATE TABLE usage_table (ext nvarchar(50), pcname nvarchar(255), version nvarchar(50), lastseen datetime);
GO

-- What a start needs: the settings row, with the phone server at this machine (the stand-in's port), and one phone,
-- as the start's database check reads a device. The phone system's own devices replace it.
INSERT INTO pforsettings_table (SocketIP, SocketPort) VALUES ('127.0.0.1', '18675');
INSERT INTO devices_table (number, name, devicetype) VALUES ('201', 'SEP000000000201', 'PHONE');
GO
