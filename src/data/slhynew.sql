-- Business schema, sys_SetupPublic flags and menu rows for a newly created slhynew database.
-- Run once by login.xaml.cs at first start, right after its own tables and seed rows.
-- Batches are separated by lines that hold only GO; each batch is run with DataEdit.EditData(batch, true).
-- Column order matters: the windows read several columns by position (noted per table).

-- Product series (产品系列)
CREATE TABLE [dbo].[base_cpxl]([xlID] [int] NOT NULL,[xlName] [varchar](50) NULL,CONSTRAINT [PK_base_cpxl] PRIMARY KEY CLUSTERED([xlID] ASC)) ON [PRIMARY]
GO
-- Product types (产品类型)
CREATE TABLE [dbo].[base_cptype]([typeID] [int] NOT NULL,[typeName] [varchar](50) NULL,CONSTRAINT [PK_base_cptype] PRIMARY KEY CLUSTERED([typeID] ASC)) ON [PRIMARY]
GO
-- Products (产品信息): one decimal(18,2) price column per base_xsPrice row, in the same order as
-- those rows. hsxs (unit conversion) is read with Convert.ToDouble by the sales bill.
CREATE TABLE [dbo].[base_cpinfo]([cpID] [int] NOT NULL,[cpName] [varchar](50) NULL,[cpPym] [varchar](50) NULL,[xlID] [int] NULL,[typeID] [int] NULL,[hsxs] [int] NOT NULL,[lsPrice] [decimal](18, 2) NULL,[pfPrice] [decimal](18, 2) NULL,[hyPrice] [decimal](18, 2) NULL,CONSTRAINT [PK_base_cpinfo] PRIMARY KEY CLUSTERED([cpID] ASC)) ON [PRIMARY]
GO
-- Sales price types (销售价格种类): column 1 = price column name in base_cpinfo and priceModifyDetail,
-- column 2 = its caption (wpfBaseData.cs reads Row[1] and Row[2]). The price adjustment bill copies
-- "select xlID,typeID,hsxs,<every PriceName>" into priceModifyDetail columns 4.. by position, and
-- login creates priceModifyDetail with lsPrice, pfPrice, hyPrice, so these three rows come first.
CREATE TABLE [dbo].[base_xsPrice]([PriceID] [int] NOT NULL,[PriceName] [varchar](50) NULL,[PriceShowText] [varchar](50) NULL,CONSTRAINT [PK_base_xsPrice] PRIMARY KEY CLUSTERED([PriceID] ASC)) ON [PRIMARY]
GO
insert into base_xsPrice(PriceID,PriceName,PriceShowText) values (1,'lsPrice','零售价')
insert into base_xsPrice(PriceID,PriceName,PriceShowText) values (2,'pfPrice','批发价')
insert into base_xsPrice(PriceID,PriceName,PriceShowText) values (3,'hyPrice','会员价')
GO
-- Regions (片区信息)
CREATE TABLE [dbo].[base_pqinfo]([pqID] [int] NOT NULL,[pqName] [varchar](50) NULL,CONSTRAINT [PK_base_pqinfo] PRIMARY KEY CLUSTERED([pqID] ASC)) ON [PRIMARY]
GO
-- Salesmen (销售员信息)
CREATE TABLE [dbo].[base_xsyinfo]([xsyID] [int] NOT NULL,[xsyName] [varchar](50) NULL,CONSTRAINT [PK_base_xsyinfo] PRIMARY KEY CLUSTERED([xsyID] ASC)) ON [PRIMARY]
GO
-- Settlement methods (结算方式)
CREATE TABLE [dbo].[base_jsway]([jsID] [int] NOT NULL,[jsName] [varchar](50) NULL,CONSTRAINT [PK_base_jsway] PRIMARY KEY CLUSTERED([jsID] ASC)) ON [PRIMARY]
GO
-- Dealers (经销商信息): pqID = region (report filters c.pqID / f.pqID), PriceID = base_xsPrice row
-- (the sales bill reads it with Convert.ToInt32 to pick the price column).
CREATE TABLE [dbo].[base_jxsinfo]([jxsID] [int] NOT NULL,[jxsName] [varchar](50) NULL,[pqID] [int] NULL,[PriceID] [int] NOT NULL,CONSTRAINT [PK_base_jxsinfo] PRIMARY KEY CLUSTERED([jxsID] ASC)) ON [PRIMARY]
GO
-- Dealer rebate rates (经销商折扣信息): columns 1-3 are jxsID, cpID, cpName (wpfjxsZGinfo inserts only
-- these, by position). The month and year counts read the rates with Convert.ToDouble, so they
-- start at 0.
CREATE TABLE [dbo].[base_jxsZGinfo]([zgID] [int] IDENTITY(1,1) NOT NULL,[jxsID] [int] NULL,[cpID] [int] NULL,[cpName] [varchar](50) NULL,[cpzg] [float] NOT NULL CONSTRAINT [DF_base_jxsZGinfo_cpzg] DEFAULT ((0)),[yfzg] [float] NOT NULL CONSTRAINT [DF_base_jxsZGinfo_yfzg] DEFAULT ((0)),[mothzg] [float] NOT NULL CONSTRAINT [DF_base_jxsZGinfo_mothzg] DEFAULT ((0)),[yearzg] [float] NOT NULL CONSTRAINT [DF_base_jxsZGinfo_yearzg] DEFAULT ((0)),CONSTRAINT [PK_base_jxsZGinfo] PRIMARY KEY CLUSTERED([zgID] ASC)) ON [PRIMARY]
GO
-- Sales bills (产品销售): column 0 = bill number, column 1 = dealer. The reversal window copies
-- columns 1.. in order from the original bill and skips DjDateTime, xsWay, oldxsID, tsay and UserName,
-- so those five stay at the end; it reads jxsID, xsyID and jsID with Convert.ToInt32. Until a new bill is
-- first saved, those three cells hold the picked names (DataEdit.SaveDataMainAdd stores the IDs), so
-- they are text columns.
CREATE TABLE [dbo].[ProductXS]([xsID] [varchar](21) NOT NULL,[jxsID] [varchar](50) NOT NULL,[xsyID] [varchar](50) NOT NULL,[jsID] [varchar](50) NOT NULL,[yfzgbool] [bit] NULL,[tcpsl] [float] NULL,[tcpjs] [float] NULL,[tAmount] [decimal](18, 2) NULL,[tzgAmount] [decimal](18, 2) NULL,[tshAmount] [decimal](18, 2) NULL,[skren] [varchar](50) NULL,[thren] [varchar](50) NULL,[fhren] [varchar](50) NULL,[DjDateTime] [datetime] NULL,[xsWay] [varchar](50) NULL,[oldxsID] [varchar](21) NULL,[tsay] [varchar](200) NULL,[UserName] [varchar](50) NULL,CONSTRAINT [PK_ProductXS] PRIMARY KEY CLUSTERED([xsID] ASC)) ON [PRIMARY]
GO
-- Sales bill lines: column 0 = line number, 1 = bill number, 2 = cpID, 3 = cpName (read by position).
CREATE TABLE [dbo].[ProductXSDetail]([DetailID] [int] IDENTITY(1,1) NOT NULL,[xsID] [varchar](21) NULL,[cpID] [int] NULL,[cpName] [varchar](50) NULL,[cpPrice] [decimal](18, 2) NULL,[cpjs] [float] NULL,[cpsl] [float] NULL,[zlcpjs] [float] NULL,[zlcpsl] [float] NULL,[Amount] [decimal](18, 2) NULL,[zgbl] [float] NULL,[zgAmount] [decimal](18, 2) NULL,[ssAmount] [decimal](18, 2) NULL,CONSTRAINT [PK_ProductXSDetail] PRIMARY KEY CLUSTERED([DetailID] ASC)) ON [PRIMARY]
GO
-- Flags read by the bill, month and year windows (Convert.ToBoolean of the row 1 value).
ALTER TABLE [dbo].[sys_SetupPublic] ADD [YNModifyTitle] [bit] NULL CONSTRAINT [DF_sys_SetupPublic_YNModifyTitle] DEFAULT ((0)),[YNAutoMonthOK] [bit] NULL CONSTRAINT [DF_sys_SetupPublic_YNAutoMonthOK] DEFAULT ((0)),[YNAutoYearOK] [bit] NULL CONSTRAINT [DF_sys_SetupPublic_YNAutoYearOK] DEFAULT ((0))
GO
update sys_SetupPublic set YNModifyTitle=0,YNAutoMonthOK=0,YNAutoYearOK=0 where sysStupID=1
GO
-- Table settings read before their windows first open (DataEdit.InsertDetail later adds only missing
-- columns). 综合设置 labels the sys_SetupPublic switches by row order; saving a price type copies the
-- last row of base_cpinfo (sys_tbSigneDetail) and of priceModifyDetail (sys_tbSigneDetail_Relation).
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('sys_SetupPublic','公共设置',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'sysStupID','编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'YNPrintJBRName','打印经办人','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,3,'YNPrintFZRName','打印负责人','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,4,'YNPrintJBRDate','打印经办日期','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,5,'YNPrintFZRDate','打印负责日期','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,6,'YNModifyTitle','允许修改单据标题','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,7,'YNAutoMonthOK','自动月结','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,8,'YNAutoYearOK','自动年结','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain where tbName='sys_SetupPublic'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_cpinfo','产品信息',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'cpID','产品编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'cpName','产品名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,3,'cpPym','拼音简码','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,4,'xlID','产品系列','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,5,'typeID','产品类型','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,6,'hsxs','换算系数','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,7,'lsPrice','零售价','System.Decimal',2,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,8,'pfPrice','批发价','System.Decimal',2,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,9,'hyPrice','会员价','System.Decimal',2,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpinfo'
insert into sys_tbSigneMain_Relation(tbName,tbShowText,showTotalRow,TotalList) values ('priceModifyDetail','价格调整明细',0,'')
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,1,'DetailID','序号','System.Int32',0,'',1,'右对齐',0,0,0,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,2,'priceID','单据编号','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,3,'cpID','产品编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,4,'cpName','产品名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,5,'xlID','产品系列','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,6,'typeID','产品类型','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,7,'hsxs','换算系数','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,8,'lsPrice','零售价','System.Decimal',2,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,9,'pfPrice','批发价','System.Decimal',2,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,10,'hyPrice','会员价','System.Decimal',2,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModifyDetail'
GO
-- Settings of the sales bill and the two adjustment bills (read with the _Relation tables). showXH
-- follows the column order, so the grid column of showXH n is n-1. ProductXSDetail: the formulas run
-- in showXH order (金额 = 数量 x 单价, 折扣 = 数量 x 折扣比例, 实收 = 金额 - 折扣, as the month count
-- takes a rebate as rate x quantity); its footer sums 件数, 数量 and the three amounts.
insert into sys_tbSigneMain_Relation(tbName,tbShowText,showTotalRow,TotalList) values ('ProductXS','产品销售',0,'')
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,1,'xsID','单据编号','System.String',21,'',1,'左对齐',0,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,2,'jxsID','经销商','System.String',50,'',1,'左对齐',0,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,3,'xsyID','销售员','System.String',50,'',1,'左对齐',0,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,4,'jsID','结算方式','System.String',50,'',1,'左对齐',0,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,5,'yfzgbool','运费折扣','System.Boolean',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,6,'tcpsl','合计数量','System.Double',0,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,7,'tcpjs','合计件数','System.Double',0,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,8,'tAmount','合计金额','System.Decimal',2,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,9,'tzgAmount','合计折扣','System.Decimal',2,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,10,'tshAmount','合计实收','System.Decimal',2,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,11,'skren','收款人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,12,'thren','提货人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,13,'fhren','发货人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,14,'DjDateTime','销售时间','System.DateTime',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,15,'xsWay','销售方式','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,16,'oldxsID','冲红单号','System.String',21,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,17,'tsay','备注','System.String',200,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,18,'UserName','制单人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXS'
insert into sys_tbSigneMain_Relation(tbName,tbShowText,showTotalRow,TotalList) values ('ProductXSDetail','产品销售明细',1,'6|求和,7|求和,10|求和,12|求和,13|求和')
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,1,'DetailID','序号','System.Int32',0,'',1,'右对齐',0,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,2,'xsID','单据编号','System.String',21,'',1,'左对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,3,'cpID','产品编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,4,'cpName','产品名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,5,'cpPrice','单价','System.Decimal',2,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,6,'cpjs','件数','System.Double',0,'',1,'右对齐',1,0,0,'求和' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,7,'cpsl','数量','System.Double',0,'',1,'右对齐',1,0,1,'求和' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,8,'zlcpjs','赠送件数','System.Double',0,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,9,'zlcpsl','赠送数量','System.Double',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,10,'Amount','金额','System.Decimal',2,'cpsl*cpPrice',1,'右对齐',1,0,0,'求和' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,11,'zgbl','折扣比例','System.Double',0,'',1,'右对齐',1,0,0,'' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,12,'zgAmount','折扣金额','System.Decimal',2,'cpsl*zgbl',1,'右对齐',1,0,0,'求和' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,13,'ssAmount','实收金额','System.Decimal',2,'Amount-zgAmount',1,'右对齐',1,0,0,'求和' from sys_tbSigneMain_Relation where tbName='ProductXSDetail'
insert into sys_tbSigneMain_Relation(tbName,tbShowText,showTotalRow,TotalList) values ('priceModify','价格调整',0,'')
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,1,'priceID','单据编号','System.String',50,'',1,'左对齐',0,0,0,'' from sys_tbSigneMain_Relation where tbName='priceModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,2,'priceName','负责人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,3,'priceText','调价说明','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,4,'UpdateTime','更新时间','System.DateTime',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,5,'UserName','制单人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,6,'DjDateTime','登记日期','System.DateTime',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain_Relation where tbName='priceModify'
insert into sys_tbSigneMain_Relation(tbName,tbShowText,showTotalRow,TotalList) values ('zgModify','折扣信息录入',0,'')
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,1,'zgID','单据编号','System.String',50,'',1,'左对齐',0,0,0,'' from sys_tbSigneMain_Relation where tbName='zgModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,2,'zgName','负责人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,3,'zgText','调整说明','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,4,'UpdateTime','更新时间','System.DateTime',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,5,'UserName','制单人','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModify'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,6,'DjDateTime','登记日期','System.DateTime',0,'',1,'居中',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModify'
insert into sys_tbSigneMain_Relation(tbName,tbShowText,showTotalRow,TotalList) values ('zgModifyDetail','折扣信息明细',0,'')
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,1,'DetailID','序号','System.Int32',0,'',1,'右对齐',0,0,0,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,2,'zgID','单据编号','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,3,'jxsID','经销商编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,4,'cpID','产品编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,5,'cpName','产品名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,6,'cpzg','产品折扣','System.Double',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,7,'yfzg','运费折扣','System.Double',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,8,'monthzg','月度折扣','System.Double',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbId,9,'yearzg','年度折扣','System.Double',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain_Relation where tbName='zgModifyDetail'
GO
-- Captions of the base data tables (read with sys_tbSigneMain/sys_tbSigneDetail).
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_cpxl','产品系列',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'xlID','系列编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_cpxl'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'xlName','系列名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cpxl'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_cptype','产品类型',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'typeID','类型编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_cptype'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'typeName','类型名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_cptype'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_xsPrice','销售价格种类',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'PriceID','价格编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_xsPrice'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'PriceName','价格字段','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_xsPrice'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,3,'PriceShowText','价格名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_xsPrice'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_pqinfo','片区信息',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'pqID','片区编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_pqinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'pqName','片区名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_pqinfo'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_xsyinfo','销售员信息',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'xsyID','销售员编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_xsyinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'xsyName','销售员姓名','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_xsyinfo'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_jsway','结算方式',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'jsID','结算编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jsway'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'jsName','结算方式','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_jsway'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_jxsinfo','经销商信息',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'jxsID','经销商编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jxsinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'jxsName','经销商名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_jxsinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,3,'pqID','片区编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_jxsinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,4,'PriceID','价格编号','System.Int32',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jxsinfo'
insert into sys_tbSigneMain(tbName,tbShowText,showTotalRow,TotalList) values ('base_jxsZGinfo','经销商折扣信息',0,'')
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,1,'zgID','序号','System.Int32',0,'',1,'右对齐',0,0,0,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,2,'jxsID','经销商编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,3,'cpID','产品编号','System.Int32',0,'',1,'右对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,4,'cpName','产品名称','System.String',50,'',1,'左对齐',1,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,5,'cpzg','产品折扣','System.Double',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,6,'yfzg','运费折扣','System.Double',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,7,'mothzg','月度折扣','System.Double',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) select tbID,8,'yearzg','年度折扣','System.Double',0,'',1,'右对齐',0,0,1,'' from sys_tbSigneMain where tbName='base_jxsZGinfo'
GO
-- Header totals from the footer of the lines: "header column-line column" (tcpsl-cpsl, tcpjs-cpjs,
-- tAmount-Amount, tzgAmount-zgAmount, tshAmount-ssAmount). The adjustment bills' headers have no
-- total column; their rows let 主从表设置 map one.
insert into sys_MainAndDetail(glMainName,glDetailName,glList) values ('ProductXS','ProductXSDetail','5-6,6-5,7-9,8-11,9-12')
insert into sys_MainAndDetail(glMainName,glDetailName,glList) values ('priceModify','priceModifyDetail','')
insert into sys_MainAndDetail(glMainName,glDetailName,glList) values ('zgModify','zgModifyDetail','')
GO
-- Units of the sales bill lines: the typed quantity times base_cpinfo.hsxs gives the pieces
-- (件数 = 数量 x hsxs), for the sold and the given-away quantity. The bill runs its formulas before
-- this conversion, so they read the typed 数量.
insert into sys_cpUnitSetup(cpunitID,tbName,bigUnitColName,smallUnitColName,hsxsColName,UpdateTime,UserName,DjDateTime) values (1,'ProductXSDetail','cpsl','cpjs','hsxs',getdate(),'',getdate())
insert into sys_cpUnitSetup(cpunitID,tbName,bigUnitColName,smallUnitColName,hsxsColName,UpdateTime,UserName,DjDateTime) values (2,'ProductXSDetail','zlcpsl','zlcpjs','hsxs',getdate(),'',getdate())
GO
-- Lookups of the sales bill: the dealer, salesman and settlement are picked by name (the bill looks
-- jxsID up by jxsName, the reversal shows the names) and stored as IDs by DataEdit.SaveDataMainAdd.
insert into sys_ComboxInput(comID,tbName,ComboxFieldName,SelectedValuePath,DisplayMemberPath,SelectedTableName,UpdateTime,UserName,DjDateTime) values (1,'ProductXS','jxsID','jxsID','jxsName','base_jxsinfo',getdate(),'',getdate())
insert into sys_ComboxInput(comID,tbName,ComboxFieldName,SelectedValuePath,DisplayMemberPath,SelectedTableName,UpdateTime,UserName,DjDateTime) values (2,'ProductXS','xsyID','xsyID','xsyName','base_xsyinfo',getdate(),'',getdate())
insert into sys_ComboxInput(comID,tbName,ComboxFieldName,SelectedValuePath,DisplayMemberPath,SelectedTableName,UpdateTime,UserName,DjDateTime) values (3,'ProductXS','jsID','jsID','jsName','base_jsway',getdate(),'',getdate())
GO
-- Product pickers (sys_SelectItems.SelectSQL): the bills append " and cpPym like ...", " and cpID=..."
-- or " and cpName like ..."; the rebate bill appends " and d.jxsID=..." and uses a./d. names. The
-- first two columns (cpID, cpName) are what the picker returns.
insert into sys_SelectItems(SelectID,tbName,SelectSQL,UpdateTime,UserName,DjDateTime) values (1,'ProductXSDetail','select cpID as [产品编号],cpName as [产品名称],cpPym as [拼音简码] from base_cpinfo where 1=1',getdate(),'',getdate())
insert into sys_SelectItems(SelectID,tbName,SelectSQL,UpdateTime,UserName,DjDateTime) values (2,'priceModifyDetail','select cpID as [产品编号],cpName as [产品名称],cpPym as [拼音简码] from base_cpinfo where 1=1',getdate(),'',getdate())
insert into sys_SelectItems(SelectID,tbName,SelectSQL,UpdateTime,UserName,DjDateTime) values (3,'zgModifyDetail','select d.cpID as [产品编号],d.cpName as [产品名称],a.cpPym as [拼音简码] from base_cpinfo a inner join base_jxsZGinfo d on a.cpID=d.cpID where 1=1',getdate(),'',getdate())
insert into sys_SelectItems(SelectID,tbName,SelectSQL,UpdateTime,UserName,DjDateTime) values (4,'base_jxsZGinfo','select cpID as [产品编号],cpName as [产品名称],cpPym as [拼音简码] from base_cpinfo',getdate(),'',getdate())
GO
-- Pinyin initials of the product name are filled into cpPym (DataEdit.SetupChinesPy).
insert into sys_FastInput(fastID,tbName,getPymColName,PymColName,UpdateTime,UserName,DjDateTime) values (1,'base_cpinfo','cpName','cpPym',getdate(),'',getdate())
GO
-- Menu rows for the windows that only an InstanceName opens (DataName becomes the window's Name).
-- 1 系统参数: keep 退出系统 last.
update sys_Menu2 set ShowXH=6 where MenuID1=1 and MenuName2='sd_exit'
GO
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (1,'sd_publicsetup','公共设置','sys_SetupPublic',4,1,1,'wpfPublicSetup')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (1,'sd_qxmanage','权限管理','sys_User_qxList',5,1,1,'wpfQxManage')
GO
-- 2 基础数据
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_cpinfo','产品信息','base_cpinfo',2,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_cpxl','产品系列','base_cpxl',3,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_cptype','产品类型','base_cptype',4,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_xsprice','销售价格种类','base_xsPrice',5,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_jxsinfo','经销商信息','base_jxsinfo',6,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_pqinfo','片区信息','base_pqinfo',7,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_xsyinfo','销售员信息','base_xsyinfo',8,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_jsway','结算方式','base_jsway',9,1,1,'wpfBaseData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_jxszginfo','经销商折扣信息','base_jxsZGinfo',10,1,1,'wpfjxsZGinfo')
GO
-- 3 数据操作 (next to 数据备份 / 数据还原)
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (3,'db_dataclear','数据清零','sys_DataClear',3,1,1,'wpfDataClear')
GO
-- 4 业务操作
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_productxs','产品销售','ProductXS',1,1,1,'wpfProductXS')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_productxs_bd','销售单据','ProductXS_BD',2,1,1,'wpfProductXS_BD')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_productxs_ch','销售单据冲红','ProductXS',3,1,1,'wpfProductXS_CH')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_productxs_find','商品销售查询','ProductXS_Find',4,1,1,'wpfProductXS_Find')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_pricemodify','价格调整','priceModify',5,1,1,'wpfpriceModify')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_pricemodify_find','价格调整查询','priceModify',6,1,1,'wpfYearMoth')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_zgmodify','折扣信息录入','zgModify',7,1,1,'wpfzgModify')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_zgmodify_find','折扣调整查询','zgModify',8,1,1,'wpfYearMoth')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_monthcount','月度统计','MonthCount',9,1,1,'wpfMonthCount')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_yearcount','年度统计','YearCount',10,1,1,'wpfYearCount')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_xs_count','销售统计','XS_Count',11,1,1,'XS_Count')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_xs_detail','销售明细','XS_Detail',12,1,1,'XS_Detail')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_xs_pqcount','片区销售统计','XS_PQCount',13,1,1,'XS_PQCount')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_xs_cptypecount','产品类型销售统计','XS_CPTypeCount',14,1,1,'XS_CPTypeCount')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_xs_cpxlcount','产品系列销售统计','XS_CPXlCount',15,1,1,'XS_CPXlCount')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (4,'dd_xs_xsycount','销售员销售统计','XS_XSYCount',16,1,1,'XS_XSYCount')
GO
-- 7 数据设计
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_menumanager','菜单管理','sys_Menu1',1,1,1,'wpfMenuManager')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_tablesinge','数据表设计','TableSignforAll',2,1,1,'wpfTableSingeforAll')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_tablesinge_gl','关联表设计','TableSignforAll_GL',3,1,1,'wpfTableSingeforAll_GL')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_reportdata','报表管理','sys_ReportData',4,1,1,'wpfsysReportData')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_comboxinput','下拉输入设置','sys_ComboxInput',5,1,1,'wpfComboxInput')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_fastinput','快速录入设置','sys_FastInput',6,1,1,'wpfFastInput')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_cpunitsetup','产品单位设置','sys_cpUnitSetup',7,1,1,'wpfcpUnitSetup')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_numtormb','金额大写设置','sys_NumToRMB',8,1,1,'wpfNumToRMB')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_selectitems','查询项目设置','sys_SelectItems',9,1,1,'wpfSelectItems')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_mainanddetail','主从表设置','sys_MainAndDetail',10,1,1,'wpfMainAndDetail')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_dataclearmanager','资料清空管理','sys_DataClear',11,1,1,'wpfDataClearManager')
insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (7,'sg_sqledit','SQL编辑','SQLEdit',12,1,1,'wpfSQLEdit')
GO
