-- FOLLOW2Tables.SQL: creates the program's tables in DALTENIA. Store Manager > Create DB
-- runs it after creating the database, one batch per GO line.
-- The last batch adds store 1 (new tickets get status I) and one user with every permission, so a first login
-- can happen: store number 1, PIN 1234 (USERS.PASSWORD).
USE DALTENIA;
GO

CREATE TABLE AR (
    ID           INT IDENTITY PRIMARY KEY,
    GUID         NVARCHAR(50),
    STORENO      INT,
    ACCT         NVARCHAR(50),
    NAME         NVARCHAR(255),
    ROUTE        INT,
    CLASS        NVARCHAR(50),
    ORDERNO      INT,
    DATEOUT      DATETIME,
    AMT          DECIMAL(18,2),
    AMTPAID      DECIMAL(18,2),
    PAYMENTTYPE  NVARCHAR(50),
    SLAVE        NVARCHAR(20),
    DISCOUNT     DECIMAL(18,2),
    TAX          DECIMAL(18,2),
    STARTINGCASH DECIMAL(18,2),
    DUE          DECIMAL(18,2),
    STATUS       NVARCHAR(20),
    [USER]       NVARCHAR(50),
    REFERENCE    NVARCHAR(255),
    CREDITS      DECIMAL(18,2),
    DATEIN       DATETIME  -- only the account page's ORDER BY DATEIN names it
);
GO

CREATE TABLE CASHBOX (
    ID           INT IDENTITY PRIMARY KEY,
    GUID         NVARCHAR(50),
    STORENO      INT,
    ACCT         NVARCHAR(50),
    NAME         NVARCHAR(255),
    ROUTE        INT,
    CLASS        NVARCHAR(50),
    ORDERNO      INT,
    DATEOUT      DATETIME,
    AMT          DECIMAL(18,2),
    AMTPAID      DECIMAL(18,2),
    PAYMENTTYPE  NVARCHAR(50),
    SLAVE        NVARCHAR(20),
    DISCOUNT     DECIMAL(18,2),
    TAX          DECIMAL(18,2),
    STARTINGCASH DECIMAL(18,2),
    DUE          DECIMAL(18,2),
    STATUS       NVARCHAR(20),
    USERID       NVARCHAR(50),
    REFERENCE    NVARCHAR(255),
    ZOUTDATE     DATETIME
);
GO

CREATE TABLE CLASS (
    ID                INT IDENTITY PRIMARY KEY,
    GUID              NVARCHAR(50),
    STORE             INT,
    CODE              NVARCHAR(50),
    CLASS             NVARCHAR(255),
    TAX               BIT,
    MAXITEM           INT,
    NORECEIPT         BIT,
    NOTAGS            BIT,
    AUTOPOPUPSCANCODE BIT,
    PRODUCTIONCOST    DECIMAL(18,2),
    ENVIRONMENTAL     BIT,
    PRICEGROUP        NVARCHAR(50)
);
GO

CREATE TABLE COUPON (
    ID            INT IDENTITY PRIMARY KEY,
    GUID          NVARCHAR(50),
    STORENO       INT,
    COUPON        NVARCHAR(255),
    COUPONPERCENT FLOAT,  -- compared with '' and matched as text such as "10"
    COUPONAMT     DECIMAL(18,2),
    [MAX]         DECIMAL(18,2),
    CCLASS        NVARCHAR(255),
    IMAGE         NVARCHAR(255)
);
GO

CREATE TABLE CUSTOMER (
    ID                INT IDENTITY PRIMARY KEY,
    GUID              NVARCHAR(50),
    STORE             INT,
    ACCT              NVARCHAR(50),
    NAME              NVARCHAR(255),
    TICKETNAME        NVARCHAR(255),
    EMAIL             NVARCHAR(255),
    BUILDINGNAME      NVARCHAR(255),
    ADDRESS1          NVARCHAR(255),
    ADDRESS2          NVARCHAR(255),
    CITY              NVARCHAR(255),
    STATE             NVARCHAR(50),
    ZIP               NVARCHAR(20),
    PHONE             NVARCHAR(50),
    ISACTIVE          BIT,
    TAX               BIT,
    PRICELEVEL        INT,
    PRICEGROUP        NVARCHAR(50),
    DISCOUNT          DECIMAL(18,2),
    BACCT             NVARCHAR(50),
    LOYALTY           BIT,
    GANDL             NVARCHAR(50),
    COMMENT           NVARCHAR(MAX),
    DEPOSIT           DECIMAL(18,2),
    LOYALTYDOLLARS    DECIMAL(18,2),
    ACCOUNT           BIT,
    CLHOTEL           BIT,
    REGULARROUTE      BIT,
    ONETIMEPICKUP     BIT,
    ONVACATION        BIT,
    LASTTRAN          DATETIME,
    LASTTRANS         DATETIME,
    ROUTE             INT,
    STOP              NVARCHAR(50),
    NAMEB             NVARCHAR(255),
    ADDRESS1B         NVARCHAR(255),
    ADDRESS2B         NVARCHAR(255),
    CITYB             NVARCHAR(255),
    STATEB            NVARCHAR(50),
    ZIPB              NVARCHAR(20),
    PHONEB            NVARCHAR(50),
    CASH              BIT,
    MINIMUM           DECIMAL(18,2),
    OPENDATE          DATETIME,
    CARD              NVARCHAR(50),
    SPENT             DECIMAL(18,2),
    ITEMS             INT,
    TICKETS           INT,
    LARGEST           DECIMAL(18,2),
    AROFF             DECIMAL(18,2),
    WHOLESALE         BIT,
    YTDTOTAL          DECIMAL(18,2),
    YTDTICKETS        INT,
    STARCH            NVARCHAR(50),
    LOYALTYLEVEL      DECIMAL(18,2),
    DEFAULTLOYALTY    BIT,
    PASSWORD          NVARCHAR(50),
    VACATIONTILL      DATETIME,
    ACCOUNTNUMBER     NVARCHAR(50),
    CCARD             NVARCHAR(255),
    EXPDATE           NVARCHAR(10),
    ALERT             BIT,
    BILLINGCYCLE      NVARCHAR(50),
    VIP               BIT,
    DCLASS            NVARCHAR(50),
    NOENVFEE          BIT,
    BDATE             DATETIME,
    Z                 FLOAT,  -- the account report writes the balance as text, '' when none
    ARPREVIOUSBALANCE DECIMAL(18,2)
);
GO

CREATE TABLE CUSTTAG (  -- only Store Manager's import names it
    ID    INT IDENTITY PRIMARY KEY,
    STORE INT
);
GO

CREATE TABLE DCITEM (
    ID               INT IDENTITY PRIMARY KEY,
    GUID             NVARCHAR(50),
    STORENO          INT,
    CODE             NVARCHAR(50),
    ITEM             NVARCHAR(255),
    ITEMDETAIL       NVARCHAR(255),
    AMT              DECIMAL(18,2),
    CLASS            NVARCHAR(50),
    PIECES           INT,
    STOCKNUMBER      NVARCHAR(50),
    CURRENTSTOCK     INT,
    TAX              BIT,
    POPUPQTY         BIT,
    POPUPLABEL       NVARCHAR(255),
    POPUPTYPE        NVARCHAR(50),
    ALTERATION       BIT,
    POPUPDESCRIPTION BIT,
    REORDERPOINT     INT,
    COST             DECIMAL(18,2),
    IMAGE            NVARCHAR(255),
    MINAMOUNT        DECIMAL(18,2),
    INVENTORYITEM    BIT,
    DCLASS           NVARCHAR(50),
    SORTORDER        INT,
    BLANKFIELD       BIT,
    ORIGID           INT,
    COLOR            NVARCHAR(50),
    SIZE             NVARCHAR(50),
    SHOWPRICE        BIT
);
GO

CREATE TABLE DCPRICE (
    ID       INT IDENTITY PRIMARY KEY,
    GUID     NVARCHAR(50),
    STORENO  INT,
    DCITEMID INT,
    LEVEL    INT,
    AMT      DECIMAL(18,2),
    CODE     NVARCHAR(50),
    CLASS    NVARCHAR(50),
    ITEMCODE NVARCHAR(50)
);
GO

CREATE TABLE GANDL (
    ID          INT IDENTITY PRIMARY KEY,
    GUID        NVARCHAR(50),
    STORE       INT,
    GANDL       NVARCHAR(50),
    DESCRIPTION NVARCHAR(255),
    ROUTE       INT
);
GO

CREATE TABLE GIFTCARDS (  -- only Store Manager's import names it
    ID    INT IDENTITY PRIMARY KEY,
    STORE INT
);
GO

CREATE TABLE HOTELRTE (
    ID             INT IDENTITY PRIMARY KEY,
    GUID           NVARCHAR(50),
    STORENO        INT,
    ROUTE          INT,
    NAME           NVARCHAR(255),
    DESCRIPTION    NVARCHAR(255),
    AROFF          DECIMAL(18,2),
    MINCHARGE      DECIMAL(18,2),
    COMPLIMIT      DECIMAL(18,2),
    COMPDISCOUNT   DECIMAL(18,2),
    EMAIL          NVARCHAR(255),
    ADDRESS        NVARCHAR(255),
    PHONE          NVARCHAR(50),
    SALESMAN       NVARCHAR(255),
    DRIVERNAME     NVARCHAR(255),
    VEHICLEINFO    NVARCHAR(255),
    TIMERANGE      NVARCHAR(50),
    MONDAY         BIT,
    TUESDAY        BIT,
    WEDNESDAY      BIT,
    THURSDAY       BIT,
    FRIDAY         BIT,
    SATURDAY       BIT,
    SUNDAY         BIT,
    COMMISSIONRATE DECIMAL(18,2)
);
GO

CREATE TABLE INVOICE (
    ID             INT IDENTITY PRIMARY KEY,
    GUID           NVARCHAR(50),
    STORE          INT,
    ORDERNO        INT,
    ACCT           NVARCHAR(50),
    NAME           NVARCHAR(255),
    CUSTOMERID     INT,
    QTY            INT,
    AMT            DECIMAL(18,2),
    AMTPAID        DECIMAL(18,2),
    DUE            DECIMAL(18,2),  -- written by ticket printing, so not computed
    SUBTOTAL       DECIMAL(18,2),
    TAX            DECIMAL(18,2),
    PST            DECIMAL(18,2),
    GST            DECIMAL(18,2),
    ENVFEE         DECIMAL(18,2),
    COUPONPERCENT  DECIMAL(18,2),
    COUPONAMOUNT   DECIMAL(18,2),
    DEPOSIT        DECIMAL(18,2),
    CREDITAPPLIED  DECIMAL(18,2),
    DISCOUNT       DECIMAL(18,2),  -- read to copy into CASHBOX/AR
    CASH           BIT,
    CLASS          NVARCHAR(50),
    DATEIN         DATETIME,
    DATEOUT        DATETIME,
    DATESLOTTED    DATETIME,
    PAIDDATE       DATETIME,
    INVENTORYDATE  DATETIME,
    TIMEIN         NVARCHAR(20),
    STATUS         NVARCHAR(20),
    LOCATION       NVARCHAR(50),
    DELIVERY       BIT,
    ISACTIVE       BIT,
    SELECTED       BIT,
    BOX            BIT,
    HANG           BIT,
    ROUTE          INT,
    STOP           NVARCHAR(50),
    GANDL          NVARCHAR(50),
    BACCT          NVARCHAR(50),
    PAIDTYPE       NVARCHAR(50),
    PAYMENTTYPE    NVARCHAR(50),
    ACTCD          DECIMAL(18,2),
    [USER]         NVARCHAR(50),
    GARMARK        NVARCHAR(255),
    GARMARK1       NVARCHAR(255),
    GARMARK2       NVARCHAR(255),
    GARMARK3       NVARCHAR(255),
    GARMARK4       NVARCHAR(255),
    GARMARK5       NVARCHAR(255),
    GARMARK6       NVARCHAR(255),
    GARMARK7       NVARCHAR(255),
    INVENTORYERROR NVARCHAR(255),
    WASHCOST       DECIMAL(18,2),
    DRYCOST        DECIMAL(18,2),
    STORENO        INT,  -- only the hotel page's queries name it
    REFERENCE      NVARCHAR(255)  -- only the hotel page's queries name it
);
GO

CREATE TABLE INVOICEHISTORY (
    ID          INT IDENTITY PRIMARY KEY,
    GUID        NVARCHAR(50),
    STORENO     INT,
    ACCT        NVARCHAR(50),
    ORDERNO     INT,
    EVENTDATE   DATETIME,
    AMT         DECIMAL(18,2),
    DESCRIPTION NVARCHAR(MAX),
    USERID      NVARCHAR(50),
    SLAVE       NVARCHAR(20),
    TYPE        NVARCHAR(50)
);
GO

CREATE TABLE ISSUES (
    ID         INT IDENTITY PRIMARY KEY,
    GUID       NVARCHAR(50),
    STORENO    INT,
    ACCT       NVARCHAR(50),
    ISSUEDATE  DATETIME,
    ISSUE      NVARCHAR(MAX),
    RESOLUTION NVARCHAR(MAX),
    IMAGE      NVARCHAR(255)  -- set by the issues page, selected by no query
);
GO

CREATE TABLE ORDERS (
    ID           INT IDENTITY PRIMARY KEY,
    GUID         NVARCHAR(50),
    STORE        INT,
    ORDERNO      INT,
    ACCT         NVARCHAR(50),
    QTY          INT,
    ITEMDESC     NVARCHAR(255),
    UPCHARGE     NVARCHAR(255),
    AMT          DECIMAL(18,2),
    ITEM         NVARCHAR(50),
    CLASS        NVARCHAR(50),
    VALLINE      INT,
    DATEIN       DATETIME,
    TAXABLE      BIT,
    TAX          DECIMAL(18,2),
    ENVFEE       DECIMAL(18,2),
    COUPONLINE   BIT,
    ITEMUPCHARGE DECIMAL(18,2),
    INVOICEID    INT,
    CUSTOMERID   INT,
    STATUS       NVARCHAR(20)
);
GO

CREATE TABLE STARCH (  -- only Store Manager's import names it
    ID    INT IDENTITY PRIMARY KEY,
    STORE INT
);
GO

CREATE TABLE STORE (
    ID                INT IDENTITY PRIMARY KEY,
    GUID              NVARCHAR(50),
    STORE             INT,
    NAME              NVARCHAR(255),
    ADDRESS1          NVARCHAR(255),
    ADDRESS2          NVARCHAR(255),
    CITY              NVARCHAR(255),
    STATE             NVARCHAR(50),
    ZIP               NVARCHAR(20),
    PHONE             NVARCHAR(50),
    LOGIN             NVARCHAR(50),
    ORDERNO           INT DEFAULT 0,  -- ticket counter: NULL + 1 stays NULL
    TICKETCOMMENT     NVARCHAR(MAX),
    TICKETCOMMENT2    NVARCHAR(MAX),
    ENTERPRISE        NVARCHAR(50),
    SERVICEZIPCODES   NVARCHAR(MAX),
    TAXRATE           DECIMAL(18,2),
    ENVIRONMENTAL     DECIMAL(18,2),
    SURCHARGELABEL    NVARCHAR(50),
    RUSHFEE           DECIMAL(18,2),
    DSTATUS           NVARCHAR(20),
    DCLASS            NVARCHAR(50),
    DAYSTOPICKUP      INT,
    TICKETCOPIES      INT,
    MAXITEMS          INT,
    PICKUPTIME        NVARCHAR(20),
    USEPRICELEVEL     BIT,
    ARPREPROCESS      BIT,
    USECREDITCARD     BIT,
    PRINTTAGS         BIT,
    AUTOSTARCH        BIT,
    DEFAULTNEWTAXABLE BIT,
    INCLUDEPRICE      BIT,
    LOYALTY           BIT,
    BYTICKETS         BIT,
    BYDOLLARS         BIT,
    LOYALTYLEVEL      INT,
    REWARD            DECIMAL(18,2),
    DEFAULTLOYALTY    BIT,
    SMTPSERVER        NVARCHAR(255),
    SENDEREMAIL       NVARCHAR(255),
    SENDERPASSWORD    NVARCHAR(255),
    EMAILPORT         INT,
    SENDEMAILREADY    BIT,
    SENDEMAILTICKET   BIT,
    TWILIOCOUNT       INT,
    TWILIOLIMIT       INT,
    DATEINPARAM       DATETIME,
    DATEOUTPARAM      DATETIME
);
GO

CREATE TABLE SUBDCITEM (
    ID               INT IDENTITY PRIMARY KEY,
    GUID             NVARCHAR(50),
    STORENO          INT,
    CLASS            NVARCHAR(50),
    ITEMCODE         NVARCHAR(50),
    CODE             NVARCHAR(50),
    ITEM             NVARCHAR(255),
    ITEMDETAIL       NVARCHAR(255),
    AMT              DECIMAL(18,2),
    TAX              BIT,
    PIECES           INT,
    STOCKNUMBER      NVARCHAR(50),
    POPUPQTY         BIT,
    POPUPLABEL       NVARCHAR(255),
    ALTERATION       BIT,
    POPUPDESCRIPTION BIT,
    IMAGE            NVARCHAR(255),
    SIZE             NVARCHAR(50)  -- read from the ticket pages' sub-item cache
);
GO

CREATE TABLE TAGS (  -- only Store Manager's import names it
    ID    INT IDENTITY PRIMARY KEY,
    STORE INT
);
GO

CREATE TABLE TICKETSERVER (
    ID      INT IDENTITY PRIMARY KEY,
    STORENO INT,
    ORDERNO INT,
    STATUS  NVARCHAR(20)
);
GO

CREATE TABLE TRANSACTION_CHANGES (
    ID              INT IDENTITY PRIMARY KEY,
    STORE           INT,
    TABLENAME       NVARCHAR(50),
    FIELDNAME       NVARCHAR(255),
    SQLSTATEMENT    NVARCHAR(MAX),
    GUID            NVARCHAR(50),
    FIELDVALUE      NVARCHAR(MAX),
    DATETIMESTAMP   DATETIME,
    SYSTEMID        NVARCHAR(255),
    TRANSACTIONTYPE NVARCHAR(20)
);
GO

CREATE TABLE UPCHARGE (
    ID         INT IDENTITY PRIMARY KEY,
    GUID       NVARCHAR(50),
    STORENO    INT,
    CODE       NVARCHAR(50),
    CLASS      NVARCHAR(255),
    ITEMCODE   NVARCHAR(255),
    ITEM       NVARCHAR(255),
    ITEMDETAIL NVARCHAR(50),
    AMT        DECIMAL(18,2),
    TAX        BIT,
    BLANKFIELD BIT,
    IMAGE      NVARCHAR(255),
    LEVEL1     DECIMAL(18,2),
    LEVEL2     DECIMAL(18,2),
    LEVEL3     DECIMAL(18,2),
    SIZE       NVARCHAR(50),
    COLOR      NVARCHAR(50)
);
GO

CREATE TABLE USERS (
    ID                   INT IDENTITY PRIMARY KEY,
    GUID                 NVARCHAR(50),
    STORE                INT,
    NAME                 NVARCHAR(255),
    USERID               NVARCHAR(50),
    PASSWORD             NVARCHAR(50),
    EMAIL                NVARCHAR(255),
    ENABLEMENU           BIT,
    ENABLEWRITE          BIT,
    ENABLEPICKUP         BIT,
    ENABLEEDIT           BIT,
    ENABLECUSTOMER       BIT,
    ENABLEXCHARGE        BIT,
    ENABLETIMECARD       BIT,
    ENABLEINVENTORY      BIT,
    ENABLEACCOUNT        BIT,
    ENABLECASHDRAWER     BIT,
    ENABLEPRICELIST      BIT,
    ENABLEASSIGNLOCATION BIT,
    ENABLEMARKREADY      BIT,
    DELIVERYACCESS       BIT,
    ENABLEDELIVERY       BIT,
    ENABLESTORE          BIT,
    ENABLEHOTEL          BIT,
    ENABLEROUTE          BIT,
    ENABLEENTERPRISE     BIT,
    ENABLETAG            BIT,
    ENABLEMANAGER        BIT,
    LASTLOGIN            DATETIME,
    ACCESSLEVEL          INT
);
GO

CREATE TABLE USERTIMECARD (
    ID       INT IDENTITY PRIMARY KEY,
    STORENO  INT,
    USERID   NVARCHAR(50),
    CLOCKIN  DATETIME,
    CLOCKOUT DATETIME
);
GO

INSERT INTO STORE (STORE, NAME, DSTATUS, GUID) VALUES (1, 'STORE 1', 'I', CONVERT(NVARCHAR(50), NEWID()));
INSERT INTO USERS (STORE, NAME, USERID, PASSWORD, GUID,
    ENABLEMENU, ENABLEWRITE, ENABLEPICKUP, ENABLEEDIT, ENABLECUSTOMER, ENABLEXCHARGE, ENABLETIMECARD,
    ENABLEINVENTORY, ENABLEACCOUNT, ENABLECASHDRAWER, ENABLEPRICELIST, ENABLEASSIGNLOCATION,
    ENABLEMARKREADY, DELIVERYACCESS, ENABLEDELIVERY, ENABLESTORE, ENABLEHOTEL, ENABLEROUTE,
    ENABLEENTERPRISE, ENABLETAG, ENABLEMANAGER)
VALUES (1, 'Manager', '1', '1234', CONVERT(NVARCHAR(50), NEWID()),
    1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
GO
