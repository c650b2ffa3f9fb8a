-- Brings a database of an older version (or without the tables) up to version 3046; every step checks first, so it can run again.
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Bill]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_Bill (
  ID nvarchar(50) NOT NULL PRIMARY KEY, SaleNo nvarchar(100), Status int, Type nvarchar(50), BtypeId nvarchar(50),
  CustomerName nvarchar(200), CustomerDutyNo nvarchar(50), CustomerInfo nvarchar(500), CustomerTelephone nvarchar(100),
  CustomerBankName nvarchar(200), CustomerBank nvarchar(200), Payee nvarchar(50), Reviewer nvarchar(50), CreateTime datetime,
  ExtendField1 nvarchar(500), ExtendField2 nvarchar(500), ExtendField3 nvarchar(500), ExtendField4 nvarchar(max), ExtendField5 nvarchar(max),
  ExtendField6 nvarchar(500), ExtendField7 nvarchar(500), ExtendField8 nvarchar(500), ExtendField9 nvarchar(500), ExtendField10 nvarchar(500),
  ExtendField11 nvarchar(500), ExtendField12 nvarchar(500), ExtendField13 nvarchar(500), ExtendField14 nvarchar(500)
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_BillRelation]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_BillRelation (
  ID nvarchar(50) NOT NULL PRIMARY KEY, PtypeId nvarchar(50), BillID nvarchar(50), ProductCode nvarchar(100),
  ProductName nvarchar(200), ProductSku nvarchar(200), ProductUnit nvarchar(50), ProductNum decimal(24, 8), PriceNoDuty decimal(24, 8),
  AmountNoDuty decimal(24, 8), PriceInDuty decimal(24, 8), DutyPercent int, DutyNum decimal(24, 8), AmountInDuty decimal(24, 8),
  ProductDutyCode nvarchar(50), CreateTime datetime, SortV int,
  ExtendField1 nvarchar(500), ExtendField2 nvarchar(500), ExtendField3 nvarchar(500), ExtendField4 nvarchar(500), ExtendField5 nvarchar(500),
  ExtendField6 nvarchar(500), ExtendField7 nvarchar(500), ExtendField8 nvarchar(500), ExtendField9 nvarchar(500), ExtendField10 nvarchar(500)
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Customer]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_Customer (
  ID nvarchar(50) NOT NULL PRIMARY KEY, TypeId nvarchar(50), Code nvarchar(100), Name nvarchar(200), SimpleN nvarchar(200),
  DutyNo nvarchar(50), Address nvarchar(500), Telephone nvarchar(100), BankName nvarchar(200), BankAccount nvarchar(200), CreateTime datetime,
  ExtendField1 nvarchar(500), ExtendField2 nvarchar(500), ExtendField3 nvarchar(500), ExtendField4 nvarchar(500), ExtendField5 nvarchar(500),
  ExtendField6 nvarchar(500), ExtendField7 nvarchar(500), ExtendField8 nvarchar(500), ExtendField9 nvarchar(500), ExtendField10 nvarchar(500), Rec int
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Product]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_Product (
  ID nvarchar(50) NOT NULL PRIMARY KEY, TypeId nvarchar(50), Code nvarchar(100), Name nvarchar(200), SimpleN nvarchar(200),
  DutyCode nvarchar(50), SKU nvarchar(200), Unit nvarchar(50), CreateTime datetime,
  ExtendField1 nvarchar(500), ExtendField2 nvarchar(500), ExtendField3 nvarchar(500), ExtendField4 nvarchar(500), ExtendField5 nvarchar(500),
  ExtendField6 nvarchar(500), ExtendField7 nvarchar(500), ExtendField8 nvarchar(500), ExtendField9 nvarchar(500), ExtendField10 nvarchar(500), Rec int
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_loginuser]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_loginuser (
  id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, username nvarchar(50) NOT NULL, password nvarchar(100), lim varchar(8000)
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Sysconfig]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_Sysconfig (
  subname nvarchar(50) NOT NULL PRIMARY KEY, subvalue nvarchar(500)
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_TaxDiscImpower]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_TaxDiscImpower (
  id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, DeviceSN nvarchar(100), TaxDeviceSN nvarchar(100), DeviceKey nvarchar(500),
  UseDefault int, CompanyName nvarchar(200), CompanySaxNumber nvarchar(50), CompanyAdd nvarchar(500), CompanyTel nvarchar(100),
  CompanyBankname nvarchar(200), CompanyBankAcount nvarchar(200), Draweer nvarchar(50)
)
GO
IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_C_PKPinfoRation]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE GarvoDex_C_PKPinfoRation (
  ID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Cid nvarchar(50), Pid nvarchar(50), KPName nvarchar(200), ProductSku nvarchar(200),
  ProductType nvarchar(200), ProductDutyCode nvarchar(50), ProductDutyCodename nvarchar(200), DutyPercent int, IsGift int, IsCPY int
)
GO
IF NOT EXISTS (SELECT * FROM dbo.syscolumns WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Bill]') AND name = 'ExtendField11')
ALTER TABLE GarvoDex_Bill ADD ExtendField11 nvarchar(500)
GO
IF NOT EXISTS (SELECT * FROM dbo.syscolumns WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Bill]') AND name = 'ExtendField12')
ALTER TABLE GarvoDex_Bill ADD ExtendField12 nvarchar(500)
GO
IF NOT EXISTS (SELECT * FROM dbo.syscolumns WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Bill]') AND name = 'ExtendField13')
ALTER TABLE GarvoDex_Bill ADD ExtendField13 nvarchar(500)
GO
IF NOT EXISTS (SELECT * FROM dbo.syscolumns WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Bill]') AND name = 'ExtendField14')
ALTER TABLE GarvoDex_Bill ADD ExtendField14 nvarchar(500)
GO
IF NOT EXISTS (SELECT * FROM dbo.syscolumns WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Customer]') AND name = 'Rec')
ALTER TABLE GarvoDex_Customer ADD Rec int
GO
IF NOT EXISTS (SELECT * FROM dbo.syscolumns WHERE id = OBJECT_ID(N'[dbo].[GarvoDex_Product]') AND name = 'Rec')
ALTER TABLE GarvoDex_Product ADD Rec int
GO
IF NOT EXISTS (SELECT * FROM GarvoDex_loginuser)
INSERT INTO GarvoDex_loginuser (username, password, lim) VALUES ('admin', '', REPLICATE('1', 8000))
GO
IF EXISTS (SELECT * FROM GarvoDex_Sysconfig WHERE subname = 'version')
UPDATE GarvoDex_Sysconfig SET subvalue = '3046' WHERE subname = 'version'
ELSE
INSERT INTO GarvoDex_Sysconfig (subname, subvalue) VALUES ('version', '3046')
GO
