/*
 * Shows a login window whose icon, background and input-box positions come from files beside the
 * program, with the last entered user name restored from application settings. On load, if the
 * database server check passes and the application database is not found, it either attaches the
 * existing data and log files in the data folder or creates the database, builds its tables, seeds
 * default rows and runs a SQL script in batches. The OK button checks the manager table first and
 * then the operator table. A match fills the static StartValue fields (user ID, name, password,
 * true name and a ManageType number), opens MainWindow and closes this window. Both checks compare
 * the stored password column with the output of DataEdit.MD5Pwd for the typed password, and they
 * update the matched row's login-time columns before returning.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// The constructor only builds the XAML controls; all file, layout and database work waits
        /// for Window_Loaded.
        /// </summary>
        public Window1()
        {
            // Creates the named elements (txtUserName, txtPassWord, MainGrid) that every handler
            // below uses, so it must run before any of them.
            InitializeComponent();
        }

        /// <summary>
        /// Runs in a fixed order: icon, background, saved user name, box positions, then the
        /// database check. None of these steps is wrapped in exception handling, so a missing
        /// image, XML file or script surfaces as an exception from this handler.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A siteoforigin pack URI resolves against the folder the application was launched
            // from, so images\lm.ico has to sit on disk there rather than be compiled into the
            // assembly.
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            // Passes a relative path; SetBackground1 turns it into a URI and paints the main grid
            // with it.
            SetBackground1("./images/login.png");

            // This value is written in btnOK_Click once both boxes pass the empty check, before
            // the credentials are verified. The box therefore shows the last name typed, even if
            // that login failed.
            txtUserName.Text = WpfMeltalorNew.Properties.Settings.Default.SaveUserName;
            //=======================================校验位置

            System.Data.DataSet myds = new System.Data.DataSet();
            // A relative file path here resolves against the process's current directory, whereas
            // the database file paths below are built from AppDomain BaseDirectory. The two
            // locations match only when the program is started from its own folder.
            myds.ReadXml("./data/loginwz.xml");

            double userNameLeft = Convert.ToDouble(myds.Tables[0].Rows[0]["usNameleft"]);
            double userNameTop = Convert.ToDouble(myds.Tables[0].Rows[0]["usNametop"]);
            // Only the left and top offsets come from the file; the right and bottom margins are
            // fixed at zero.
            txtUserName.Margin = new Thickness(userNameLeft, userNameTop, 0, 0); ;
            //-------------------------
            double userPwdLeft = Convert.ToDouble(myds.Tables[0].Rows[0]["usPwdleft"]);
            // The password box uses the same row with its own pair of columns, usPwdleft and
            // usPwdtop.
            double userPwdTop = Convert.ToDouble(myds.Tables[0].Rows[0]["usPwdtop"]);
            // Same left/top-only margin as the user-name box, so the two boxes can be placed
            // independently.
            txtPassWord.Margin = new Thickness(userPwdLeft, userPwdTop, 0, 0);

            //------------------数据库连接检查
            sqlDataBase SD = new sqlDataBase();
            // The whole database setup is gated on this call. When it returns false, nothing is
            // checked or created and the cursor is left untouched.
            if (SD.SQL2000Server())
            {
                // Shows the wait cursor while the database is checked and possibly built. It is
                // set back to Arrow at the end of this block on the normal path.
                this.Cursor = Cursors.Wait;
                // A separate sqlDataBase instance carries the name, connection string and file
                // paths that the following calls read, so those properties must be set before the
                // calls that use them.
                sqlDataBase checkDataBase = new sqlDataBase();
                // The database name comes from the shared static StartValue, so the same name is
                // used by both the check and the create/attach paths below.
                checkDataBase.DataBaseName = StartValue.myDataBaseName;
                // The connection string is built from this instance after DataBaseName is set,
                // which is why the assignment order matters.
                checkDataBase.ConnectionString = checkDataBase.MyConnString(true);
                // Attach or create happens only when this check returns false. On later starts,
                // once it returns true, no table is re-created and no seed row is inserted again.
                if (!checkDataBase.ynDataBaseFileBool())
                {
                    // The path is BaseDirectory + "data\" + name + ".mdf". For example, with
                    // BaseDirectory C:\App\ and name X this gives C:\App\data\X.mdf. The log file
                    // on the next line becomes C:\App\data\X_log.ldf.
                    checkDataBase.DataBase_MDF = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "data\\" + checkDataBase.DataBaseName + ".mdf";
                    // The log file name adds "_log" to the database name before the .ldf
                    // extension.
                    checkDataBase.DataBase_LDF = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "data\\" + checkDataBase.DataBaseName + "_log.ldf";
                    // Both files must be present to attach. If only one exists, control falls to
                    // the create branch, which builds a new database in the same data folder.
                    if (File.Exists(checkDataBase.DataBase_MDF) && File.Exists(checkDataBase.DataBase_LDF))
                    {
                        // AddDataBase is called after DataBase_MDF and DataBase_LDF are assigned,
                        // because those two properties describe the files being attached.
                        checkDataBase.AddDataBase();
                    }
                    else
                    {
                        // Creates an empty database in the data folder. Every CREATE TABLE and
                        // INSERT that follows runs only on this fresh-database path.
                        checkDataBase.CreateDataBase(checkDataBase.DataBaseName, System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "data\\");
                        //建立主表01 sys_UserInfo 
                        DataEdit newDE = new DataEdit();
                        // Each statement goes through its own EditData call, with tables created
                        // before any insert that targets them. usID is not an identity column, so
                        // rows added to sys_UserInfo must supply it. No table in this sequence
                        // declares a foreign key; links between tables hold only through the
                        // values inserted.
                        newDE.EditData("CREATE TABLE [dbo].[sys_UserInfo]([usID] [int]  NOT NULL,[UserID] [varchar](50)  NULL,[WorkerID] [varchar](50)  NULL,[UserName] [varchar](50)  NULL,[UserPwd] [varchar](50)  NULL,[BeginTime] [datetime] NULL,[EndTime] [datetime] NULL,[IntFirstBool] [bit]  NULL,[Pym] [varchar](50)  NULL, CONSTRAINT [PK_sys_UserInfo] PRIMARY KEY CLUSTERED([usID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //建立主表02 操作员权限表  sys_User_qxSetup
                        newDE.EditData("CREATE TABLE [dbo].[sys_User_qxSetup]([qxid] [int] IDENTITY(1,1) NOT NULL,[UserID] [int]  NULL,[xmName] [varchar](50)  NULL,[xmShowName] [varchar](50)  NULL,[ynbool] [bit]  NULL, CONSTRAINT [PK_sys_User_qxSetup] PRIMARY KEY CLUSTERED([qxid] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //建立主表02–1 操作员权限列表  sys_User_qxList
                        newDE.EditData("CREATE TABLE [dbo].[sys_User_qxList]([qxid] [int]  NOT NULL,[UserID] [int]  NULL,[xmName] [varchar](50)  NULL,[xmShowName] [varchar](50)  NULL,[ynbool] [bit]  NULL, CONSTRAINT [PK_sys_User_qxList] PRIMARY KEY CLUSTERED ([qxid] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);

                        // This relation header table matches sys_tbSigneMain on the next statement
                        // except that TotalList is limited to 300 characters instead of 500.
                        newDE.EditData("CREATE TABLE [dbo].[sys_tbSigneMain_Relation]([tbId] [int] IDENTITY(1,1) NOT NULL,[tbName] [varchar](50)  NULL,[tbShowText] [varchar](50)  NULL,[showTotalRow] [bit]  NULL,[TotalList] [varchar](300)  NULL,[ynDefaultReport] [bit]  NULL,CONSTRAINT [PK_sys_tbSigneMain_Relation] PRIMARY KEY CLUSTERED([tbId] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //自定义表头总表设置        
                        newDE.EditData("CREATE TABLE [dbo].[sys_tbSigneMain]([tbID] [int] IDENTITY(1,1) NOT NULL,[tbName] [varchar](50)  NULL,[tbShowText] [varchar](50)  NULL,[showTotalRow] [bit]  NULL,[TotalList] [varchar](500)  NULL, [ynDefaultReport] [bit]  NULL, CONSTRAINT [PK_sys_tbSigneMain] PRIMARY KEY CLUSTERED ([tbID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //明细设置表
                        newDE.EditData("CREATE TABLE [dbo].[sys_tbSigneDetail_Relation]([tbDetailID] [int] IDENTITY(1,1) NOT NULL,[tbID] [int]  NULL,[showXH] [smallint] NULL,[fName] [varchar](50)  NULL,[fShowName] [varchar](50)  NULL,[fDataType] [varchar](50)  NULL,[fWS] [smallint] NULL,[fJSType] [varchar](50)  NULL,[fShowBool] [bit]  NULL,[fAlign] [varchar](50)  NULL,[fAllowNull] [bit]  NULL,[fUnique] [bit]  NULL,[fAllowEdit] [bit]  NULL,[TotalWay] [varchar](50)  NULL,CONSTRAINT [PK_sys_tbSigneDetail_Relation] PRIMARY KEY CLUSTERED([tbDetailID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        // This mirrors sys_tbSigneDetail_Relation column for column, except that
                        // TotalWay is varchar(10) here and varchar(50) there.
                        newDE.EditData("CREATE TABLE [dbo].[sys_tbSigneDetail]([tbDetailID] [int] IDENTITY(1,1) NOT NULL,[tbID] [int]  NULL,[showXH] [smallint] NULL,[fName] [varchar](50)  NULL,[fShowName] [varchar](50)  NULL,[fDataType] [varchar](50)  NULL,[fWS] [smallint] NULL,[fJSType] [varchar](50)  NULL,[fShowBool] [bit]  NULL,[fAlign] [varchar](50)  NULL,[fAllowNull] [bit]  NULL,[fUnique] [bit]  NULL,[fAllowEdit] [bit]  NULL,[TotalWay] [varchar](10)  NULL,CONSTRAINT [PK_sys_tbSigneDetail] PRIMARY KEY CLUSTERED([tbDetailID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //系统公用设置单
                        newDE.EditData("CREATE TABLE [dbo].[sys_SetupPublic]([sysStupID] [int] NOT NULL,[YNPrintJBRName] [bit]  NULL,[YNPrintFZRName] [bit]  NULL,[YNPrintJBRDate] [bit]  NULL,[YNPrintFZRDate] [bit]  NULL,CONSTRAINT [PK_sys_SetupPublic] PRIMARY KEY CLUSTERED ([sysStupID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        // sysid is an identity column, so the seed row inserted later for
                        // tableName 'Public' receives its key from the server.
                        newDE.EditData("CREATE TABLE [dbo].[sys_Setup_0]([sysid] [int] IDENTITY(1,1) NOT NULL,[tableName] [varchar](50)  NULL,[pageHeaderText] [varchar](100)  NULL,[pageHeaderVisible] [bit]  NULL,[PageHeaderHeight] [int] NULL,[pageHeaderAlign] [varchar](10)  NULL,[pageHeaderFont] [varchar](50)  NULL,[pageFooterText] [varchar](100)  NULL,[pageFooterVisible] [bit]  NULL,[pageFooterHeight] [int] NULL,[pageFooterAlign] [varchar](10)  NULL,[pageFooterFont] [varchar](50)  NULL,[showPrintTimebool] [bit]  NULL,[showAddUninNamebool] [bit]  NULL,[showPageNumberbool] [bit]  NULL,[custTitlebool] [bit]  NULL,[custTitleText] [varchar](100)  NULL,[curUser] [varchar](10)  NULL,[modifyTime] [datetime] NULL,[showQZRowbool] [bit]  NULL,[showTableHeaderbool] [bit]  NULL,[showTableHeaderText] [varchar](120)  NULL,[pageHeaderColor] [varchar](10)  NULL,[PageFooterColor] [varchar](10)  NULL,[titleFont] [varchar](50)  NULL,[titleFontColor] [varchar](10)  NULL,[titleHeight] [int] NULL,[CustQZRowText] [varchar](200)  NULL,[pageAlign] [varchar](10)  NULL, CONSTRAINT [PK_sys_Setup_0] PRIMARY KEY CLUSTERED ([sysid] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON,ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);

                        // SelectID has no identity, so callers must choose unique keys themselves.
                        newDE.EditData("CREATE TABLE [dbo].[sys_SelectItems]([SelectID] [int] NOT NULL,[tbName] [varchar](50)  NULL,[SelectSQL] [varchar](500)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](10)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_SelectItems] PRIMARY KEY CLUSTERED ([SelectID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        // RepFile is an image column, which is why this statement adds
                        // TEXTIMAGE_ON to place its large-object data in the PRIMARY filegroup.
                        newDE.EditData("CREATE TABLE [dbo].[sys_ReportData]([repID] [int] IDENTITY(1,1) NOT NULL,[ynRelationTablebool] [bit]  NULL,[tbID] [int] NULL,[TbName] [varchar](50)  NULL,[ReportName] [varchar](50)  NULL,[RepShowText] [varchar](50)  NULL,[ynFabubool] [bit]  NULL,[RepFile] [image] NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_ReportData] PRIMARY KEY CLUSTERED ([repID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]", true);
                        // repID here is a plain int with no declared constraint tying it to
                        // sys_ReportData.repID.
                        newDE.EditData("CREATE TABLE [dbo].[sys_ReportData1]([repDetailID] [int] NOT NULL,[repID] [int] NULL,[SqlcommandNo] [int] NULL,[SqlCommand] [varchar](500)  NULL,[GroupByText] [varchar](50)  NULL,[OrderByText] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_ReportData1] PRIMARY KEY CLUSTERED ([repDetailID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        newDE.EditData("CREATE TABLE [dbo].[sys_NumToRMB]([RMBID] [int] NOT NULL,[tbName] [varchar](50)  NULL,[RMBFieldName] [varchar](50)  NULL,[UserName] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_NumToRMB] PRIMARY KEY CLUSTERED ([RMBID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        // ManageID is supplied explicitly rather than generated; the seed rows
                        // below use 0 and 999, and RightManageAndPwd later converts it to Int16.
                        newDE.EditData("CREATE TABLE [dbo].[sys_Manager]([ManageID] [int] NOT NULL,[ManageName] [varchar](50)  NULL,[ManagePwd] [varchar](50)  NULL,[TrueName] [varchar](10)  NULL,[BeginTime] [datetime] NULL,[EndTime] [datetime] NULL,[IntFirstBool] [bit]  NULL,CONSTRAINT [PK_sys_Manager] PRIMARY KEY CLUSTERED ([ManageID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        newDE.EditData("CREATE TABLE [dbo].[sys_MainAndDetail]([glID] [int] IDENTITY(1,1) NOT NULL,[glMainName] [varchar](50)  NULL,[glDetailName] [varchar](50)  NULL,[glList] [varchar](100)  NULL,CONSTRAINT [PK_sys_MainAndDetail] PRIMARY KEY CLUSTERED([glID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        newDE.EditData("CREATE TABLE [dbo].[sys_FastInput]([fastID] [int] NOT NULL,[tbName] [varchar](50)  NULL,[getPymColName] [varchar](50)  NULL,[PymColName] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](10)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_FastInput] PRIMARY KEY CLUSTERED([fastID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        // ynDefaultbool is the only NOT NULL column besides the key, so any insert
                        // must provide it, as the seed row below does.
                        newDE.EditData("CREATE TABLE [dbo].[sys_CompanyInfo]([CompanyID] [int] IDENTITY(1,1) NOT NULL,[CompanyName] [varchar](50)  NULL,[CompanyTel] [varchar](50)  NULL,[CompanyMoveTel] [varchar](50)  NULL,[CompanyAddress] [varchar](50)  NULL,[CompanyRepresentatives] [varchar](10)  NULL,[CompanyIntroduction] [varchar](500)  NULL,[CompanyWeb] [varchar](50)  NULL,[CompanyZip] [varchar](10)  NULL,[CompanyFax] [varchar](50)  NULL,[BankName] [varchar](50)  NULL,[BankIDName] [varchar](50)  NULL,[BankID] [varchar](50)  NULL,[cwManage] [varchar](50)  NULL,[ynDefaultbool] [bit]  NOT NULL,CONSTRAINT [PK_sys_CompanyInfo] PRIMARY KEY CLUSTERED ([CompanyID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        newDE.EditData("CREATE TABLE [dbo].[sys_ComboxInput]([comID] [int] NOT NULL,[tbName] [varchar](50)  NULL,[ComboxFieldName] [varchar](50)  NULL,[SelectedValuePath] [varchar](50)  NULL,[DisplayMemberPath] [varchar](50)  NULL,[SelectedTableName] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_ComboxInput] PRIMARY KEY CLUSTERED ([comID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        newDE.EditData("CREATE TABLE [dbo].[sys_DataClear]([DataClearID] [int] NOT NULL,[tbName] [varchar](50)  NULL,[ShowText] [varchar](50)  NULL,[ynGlTable] [bit]  NULL,CONSTRAINT [PK_sys_DataClear] PRIMARY KEY CLUSTERED([DataClearID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        newDE.EditData("CREATE TABLE [dbo].[sys_Menu1]([MenuID] [int] NOT NULL,[MenuName] [varchar](50)  NULL,[HeaderText] [varchar](50)  NULL,CONSTRAINT [PK_sys_Menu1] PRIMARY KEY CLUSTERED([MenuID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        // MenuID2 is generated by the server, while MenuID1 carries the MenuID of
                        // the parent row in sys_Menu1. ShowXH holds the position within that
                        // parent.
                        newDE.EditData("CREATE TABLE [dbo].[sys_Menu2]([MenuID2] [int] IDENTITY(1,1) NOT NULL,[MenuID1] [int] NULL,[MenuName2] [varchar](50)  NULL,[HeaderText2] [varchar](50)  NULL,[DataName] [varchar](50)  NULL,[ShowXH] [int] NULL,[ynSysMenu] [bit]  NULL,[ynUsebool] [bit]  NULL,[InstanceName] [varchar](50)  NULL,CONSTRAINT [PK_sys_Menu2] PRIMARY KEY CLUSTERED ([MenuID2] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                     

                        //计量单位参数表
                        newDE.EditData("CREATE TABLE [dbo].[sys_cpUnitSetup]([cpunitID] [int] NOT NULL,[tbName] [varchar](50)  NULL,[bigUnitColName] [varchar](50)  NULL,[smallUnitColName] [varchar](50)  NULL,[hsxsColName] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_cpUnitSetup] PRIMARY KEY CLUSTERED ([cpunitID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //业务功能表 我的报表
                        newDE.EditData("CREATE TABLE [dbo].[sys_MyReport]([myRep] [int] NOT NULL,[RepID] [int] NULL,[fieldName] [varchar](50)  NULL,[fieldHeader] [varchar](50)  NULL,[fieldType] [varchar](50)  NULL,[findOption] [bit]  NULL,[fieldValue] [varchar](50)  NULL,CONSTRAINT [PK_sys_myReport] PRIMARY KEY CLUSTERED ([myRep] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //年调价表
                        newDE.EditData("CREATE TABLE [dbo].[YearMain]([Year] [int] NOT NULL,[jxsID] [int] NOT NULL,[Yearsl] [real] NULL,[YearAmount] [money] NULL,[TotalZgAmount] [decimal](18, 2) NULL,CONSTRAINT [PK_YearCountMain] PRIMARY KEY CLUSTERED ([Year] ASC,[jxsID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //年调价明细
                        newDE.EditData("CREATE TABLE [dbo].[YearMainDetail]([Year] [int] NOT NULL,[jxsID] [int] NOT NULL,[cpID] [int] NOT NULL,[cpName] [varchar](50)  NULL,[sl] [real] NULL,[Amount] [decimal](18, 2) NULL,[zgbl] [decimal](18, 2) NULL,[zgAmount] [decimal](18, 2) NULL,CONSTRAINT [PK_YearCountMainDetail] PRIMARY KEY CLUSTERED([Year] ASC,[jxsID] ASC,[cpID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //月调价
                        newDE.EditData("CREATE TABLE [dbo].[MonthMain]([Year] [int] NOT NULL,[Moth] [int] NOT NULL,[jxsID] [int] NOT NULL,[Mothsl] [real] NULL,[MothAmount] [decimal](18, 2) NULL,[TotalAmount] [decimal](18, 2) NULL,CONSTRAINT [PK_MonthCountMain] PRIMARY KEY CLUSTERED ([Year] ASC,[Moth] ASC,[jxsID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //月调价明细
                        newDE.EditData("CREATE TABLE [dbo].[MonthMainDetail]([Year] [int] NOT NULL,[Moth] [int] NOT NULL,[jxsID] [int] NOT NULL,[cpID] [int] NOT NULL,[cpName] [varchar](50)  NULL,[sl] [float] NULL,[Amount] [decimal](18, 2) NULL,[zgbl] [decimal](18, 2) NULL,[zgAmount] [decimal](18, 2) NULL,CONSTRAINT [PK_MonthCountMainDetail] PRIMARY KEY CLUSTERED ([Year] ASC,[Moth] ASC,[jxsID] ASC,[cpID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //价格调整单
                        newDE.EditData("CREATE TABLE [dbo].[priceModify]([priceID] [varchar](50) NOT NULL,[priceName] [varchar](50)  NULL,[priceText] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_priceModift] PRIMARY KEY CLUSTERED ([priceID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //价格调整单明细
                        newDE.EditData("CREATE TABLE [dbo].[priceModifyDetail]([DetailID] [int] IDENTITY(1,1) NOT NULL,[priceID] [varchar](50)  NULL,[cpID] [int] NULL,[cpName] [varchar](50)  NULL,[xlID] [int] NULL,[typeID] [int] NULL,[hsxs] [int]  NULL,[lsPrice] [decimal](18, 2) NULL,[pfPrice] [decimal](18, 2)  NULL,[hyPrice] [decimal](18, 2)  NULL,CONSTRAINT [PK_priceModiftDetail] PRIMARY KEY CLUSTERED([DetailID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);

                        //返利调整单
                        newDE.EditData("CREATE TABLE [dbo].[zgModify]([zgID] [varchar](50) NOT NULL,[zgName] [varchar](50)  NULL,[zgText] [varchar](50) NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_zgModift] PRIMARY KEY CLUSTERED ([zgID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //返利调整单明细
                        newDE.EditData("CREATE TABLE [dbo].[zgModifyDetail]([DetailID] [int] IDENTITY(1,1) NOT NULL,[zgID] [varchar](50)  NULL,[jxsID] [int] NULL,[cpID] [int] NULL,[cpName] [varchar](50)  NULL,[cpzg] [float] NULL,[yfzg] [float] NULL,[monthzg] [float] NULL,[yearzg] [float] NULL,CONSTRAINT [PK_zgModiftDetail] PRIMARY KEY CLUSTERED ([DetailID] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //年结算表
                        newDE.EditData("CREATE TABLE [dbo].[YearCount]([Year] [int] NOT NULL,[Sumsl] [varchar](50) NULL,[SumAmount] [decimal](18, 0) NULL,[SumZgAmount] [decimal](18, 0) NULL,[ynOK] [bit] NULL,[YearSay] [varchar](50)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_YearCount] PRIMARY KEY CLUSTERED([Year] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);
                        //月结算表
                        newDE.EditData("CREATE TABLE [dbo].[MonthCount]([Year] [int] NOT NULL,[Month] [int] NOT NULL,[Sumsl] [real] NULL,[SumAmount] [decimal](18, 2) NULL,[SumZgAmount] [decimal](18, 2) NULL,[ynOK] [bit] NULL,[MothSay] [varchar](100)  NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](10)  NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_MonthCount] PRIMARY KEY CLUSTERED ([Year] ASC,[Month] ASC)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]", true);


                        
                        


                        // Supplies ynDefaultbool = 1 because that column cannot be NULL, which
                        // leaves a single default company row after creation.
                        newDE.EditData("insert into sys_CompanyInfo(CompanyName,ynDefaultbool) values ('某某有限责任公司',1)", true);
                        // Seeds manager 0 with a stored password text that RightManageAndPwd
                        // compares against MD5Pwd output. IntFirstBool is 1, so the first login
                        // takes the time-shifting branch. DateTime.Now.ToString() follows the
                        // current culture, and SQL Server has to parse that text as datetime.
                        newDE.EditData("insert into sys_Manager(ManageID,ManageName,ManagePwd,TrueName,BeginTime,EndTime,IntFirstBool) values (0,'admin','{餽?p乎\u0013\u000E^嚭?P','管理员','" + System.DateTime.Now.ToString() + "','" + System.DateTime.Now.ToString() + "',1)", true);

                        // Seeds manager 999 under the name sysdev, which btnOK_Click maps to
                        // ManageType 9. Its times and first-login flag are set the same way as the
                        // row above.
                        newDE.EditData("insert into sys_Manager(ManageID,ManageName,ManagePwd,TrueName,BeginTime,EndTime,IntFirstBool) values (999,'sysdev','{\uE414?p乎\u0013\u000E^嚭?P','张三','" + System.DateTime.Now.ToString() + "','" + System.DateTime.Now.ToString() + "',1)", true);

                        //参数初始化
                        //公文公告默认设置
                        newDE.EditData("insert into sys_Setup_0(tableName,pageHeaderText,pageHeaderVisible,PageHeaderHeight,pageHeaderAlign,pageHeaderFont,pageFooterText,pageFooterVisible,pageFooterHeight,pageFooterAlign,pageFooterFont,showPrintTimebool,showAddUninNamebool,showPageNumberbool,custTitlebool,custTitleText,curUser,modifyTime,showQZRowbool,showTableHeaderbool,showTableHeaderText,pageHeaderColor,PageFooterColor,titleFont,titleFontColor,titleHeight,CustQZRowText,pageAlign) values ('Public','',0,6,'右对齐','方正小标宋简体|16|Bold','测试数据',0,6,'右对齐','方正小标宋简体|14|Bold',1,1,0,0,'','','" + System.DateTime.Now.ToString() + "',0,0,'','Black','Black','华文中宋|18|Bold','#FF0000FF',10,'','居中')", true);

                        //权限列表
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (1,1,'DataRe','数据恢复',0)", true);
                        // The permission list uses explicit qxid values 1 to 15, all with UserID 1
                        // and ynbool 0. qxid is a plain primary key, so any added row needs an
                        // unused number.
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (2,1,'sys_DataClear','数据清零',0)", true);
                        // Continues the fixed qxid sequence; reordering these inserts is harmless
                        // only as long as each qxid stays unique.
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (3,1,'DataBak','数据备份',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (4,1,'sys_SetupPublic','综合设置',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (5,1,'FileSetup','窗口参数设置',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (6,1,'Save','保存数据',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (7,1,'Delete','删除数据',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (8,1,'Print','打印数据',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (9,1,'PrintPriew','打印预览',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (10,1,'AddNew','新增功能',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (11,1,'FindZJ','查询功能',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (12,1,'ModifyZJ','修改功能',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (13,1,'OutExcel','导出Excel',0)", true);
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (14,1,'TbSigne','设计功能',0)", true);
                        // qxid 15 is the last seeded permission; the next free number is 16.
                        newDE.EditData("insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) values (15,1,'sys_UserInfo','操作员信息',0)", true);

                        // Creates the only sys_SetupPublic row, key 1, with all four print flags
                        // off.
                        newDE.EditData("insert into sys_SetupPublic(sysStupID,YNPrintJBRName,YNPrintFZRName,YNPrintJBRDate,YNPrintFZRDate) values (1,0,0,0,0)", true);


                        // The parent menus receive MenuID 1 to 7, and the sys_Menu2 rows below
                        // refer to these numbers through MenuID1.
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (1,'sysData','系统参数')", true);
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (2,'baseData','基础数据')", true);
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (3,'backData','数据操作')", true);
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (4,'detailData','业务操作')", true);
                        // Menus 4, 5 and 7 receive no child rows from the sys_Menu2 inserts below.
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (5,'reportData','测试关联表')", true);
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (6,'helpData','帮助')", true);
                        // MenuID 7 is the highest parent key seeded here.
                        newDE.EditData("insert into sys_Menu1(MenuID,MenuName,HeaderText) values (7,'SigenData','数据设计')", true);


                        
                        
                        

                        // Children of menu 1 are numbered by ShowXH from 1 to 4, and each row sets
                        // ynSysMenu and ynUsebool to 1.
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (1,'sd_zhsetup','综合设置','sys_SetupPublic',1,1,1,'wpfSysSetup')", true);
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (1,'sd_qxsetup','权限设置','sys_User_qxSetup',2,1,1,'wpfSysUserQx')", true);
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (1,'sd_modifypwd','修改密码','modifypwd',3,1,1,'wpfChangePwd')", true);
                        // This item and several others leave InstanceName as an empty string
                        // rather than NULL.
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (1,'sd_exit','退出系统','exit',4,1,1,'')", true);
                        // Menu 2 gets a single child, at ShowXH 1.
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (2,'db_userinfo','操作员信息','sys_UserInfo',1,1,1,'wpfUserInfo')", true);
                        // Menu 3 gets two children, with ShowXH 1 and 2.
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (3,'db_dataBack','数据备份','dataBack',1,1,1,'')", true);
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (3,'db_dataRe','数据还原','dataRe',2,1,1,'')", true);
                        // Menu 6 gets three children, with ShowXH 1 to 3.
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (6,'hd_help','帮助主题','help',1,1,1,'')", true);
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (6,'hd_softreg','软件注册','softreg',2,1,1,'wpfReg')", true);
                        newDE.EditData("insert into sys_Menu2(MenuID1,MenuName2,HeaderText2,DataName,ShowXH,ynSysMenu,ynUsebool,InstanceName) values (6,'hd_about','关于','about',3,1,1,'wpfAbout')", true);

                        // Business tables, sys_SetupPublic flags and menu rows: data\slhynew.sql, run batch by batch (split on lines holding only GO)
                        foreach (string sqlBatch in System.Text.RegularExpressions.Regex.Split(File.ReadAllText(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "data\\slhynew.sql"), @"^[ \t]*GO[ \t]*\r?$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            // Splitting on the separator lines leaves pieces that hold only
                            // whitespace, and these are skipped. The pattern uses Multiline so ^
                            // and $ match per line, and \r? so CRLF files match. For example,
                            // "A\r\nGO\r\nB\r\nGO\r\n" splits into "A\r\n", "\nB\r\n" and "\n",
                            // and the last piece is dropped. A line such as "GO 5" does not match
                            // and stays inside its batch.
                            if (sqlBatch.Trim().Length > 0)
                            {
                                // GO is a client-side batch separator, not T-SQL, so each piece is
                                // sent on its own without the GO lines. The batches run in file
                                // order.
                                newDE.EditData(sqlBatch, true);
                            }
                        }
                    }
                }

                // Restores the normal cursor after the database check, whichever branch ran.
                this.Cursor = Cursors.Arrow;
            }

        }

        /// <summary>
        /// Builds a new ImageBrush on each call from a URI kept relative or absolute as given, and
        /// replaces MainGrid's background with it.
        /// </summary>
        private void SetBackground1(string path)
        {
            ImageBrush newBrush = new ImageBrush();
            newBrush.ImageSource = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
            MainGrid.Background = newBrush;
        }

        /// <summary>
        /// Validates that both boxes are non-empty, then tries three routes in order: the
        /// maintenance name in sys_Manager, any sys_Manager row, and then sys_UserInfo by WorkerID.
        /// The first success opens the main window.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The name is trimmed, so a name made only of spaces counts as empty. Focus returns to
            // the box that failed.
            if (txtUserName.Text.Trim().Length == 0)
            {
                MessageBox.Show("用户名不能为空，请输入后继续！", "提示");
                txtUserName.Focus();
                return;
            }
            else if (txtPassWord.Password.Trim().Length == 0)
            {
                // The password is trimmed here and in every check below, so " abc " is verified as
                // "abc".
                MessageBox.Show("密码不能为空，请输入后继续！", "提示");
                txtPassWord.Focus();
                return;
            }
            else
            {
                // The name is stored before any credential check, so a failed attempt still
                // replaces the remembered name.
                WpfMeltalorNew.Properties.Settings.Default.SaveUserName = txtUserName.Text.Trim();
                // Save writes the setting out so that Window_Loaded can read it on the next start.
                WpfMeltalorNew.Properties.Settings.Default.Save();
                //判断是否管理员
                if (txtUserName.Text.Trim()=="maintenance" && RightManageAndPwd(txtUserName.Text.Trim(), txtPassWord.Password.Trim()))
                {
                    // RightManageAndPwd has already set StartValue.UserID and possibly TrueName;
                    // here the name and the trimmed password are added.
                    StartValue.UserName = txtUserName.Text.Trim();
                    StartValue.UserPwd = txtPassWord.Password.Trim();
                    // This is the same level that the sysdev manager receives in the next branch.
                    StartValue.ManageType = 9;
                    // The main window is shown before this one closes. Under WPF's default
                    // OnLastWindowClose shutdown mode, closing first would leave no open window
                    // and end the application.
                    MainWindow loginCC = new MainWindow();
                    loginCC.Show();
                    this.Close();
                }
                else  if (RightManageAndPwd(txtUserName.Text.Trim(), txtPassWord.Password.Trim()))
                {
                    
                    StartValue.UserName = txtUserName.Text.Trim();
                    StartValue.UserPwd = txtPassWord.Password.Trim();
                    // Within the manager table, admin gets 8, sysdev gets 9, and any other manager
                    // gets 1. For example, a manager named "clerk" ends up with the same level as
                    // an operator.
                    if (StartValue.UserName == "admin")
                    {
                        StartValue.ManageType = 8;
                    }
                    else if (StartValue.UserName == "sysdev")
                    {
                        StartValue.ManageType = 9;
                    }
                    else
                    {

                        StartValue.ManageType = 1;
                    }
                    MainWindow loginCC = new MainWindow();
                    loginCC.Show();
                    this.Close();
                }
                else if (RightUserNameAndPwd(txtUserName.Text.Trim(), txtPassWord.Password.Trim()))
                {
                    
                    // For operators, StartValue.UserName receives the typed WorkerID, while
                    // TrueName was filled from the UserName column inside RightUserNameAndPwd.
                    StartValue.UserName = txtUserName.Text.Trim();
                    StartValue.UserPwd = txtPassWord.Password.Trim();
                    // Every operator login gets ManageType 1.
                    StartValue.ManageType = 1;
                    MainWindow loginCC = new MainWindow();
                    loginCC.Show();
                    this.Close();

                }
                else
                {
                    // The window stays open with both boxes unchanged, and the name has already
                    // been saved to settings.
                    MessageBox.Show("用户名或密码错误！", "提示");
                }



            }
        }
        /// <summary>
        /// 用户登录：权限设置
        /// </summary>
        /// <returns></returns>
        private bool RightManageAndPwd(string username, string userPwd)
        {

            // Succeeds only when exactly one sys_Manager row has this name and the MD5Pwd output
            // as its password. On success it fills StartValue.UserID and TrueName and updates the
            // row's login times.
            DataEdit newDE = new DataEdit();
            System.Data.DataTable rightUser = new System.Data.DataTable();
            // Single quotes are doubled in both the name and the MD5Pwd result so that either can
            // sit inside a quoted SQL literal; for example, a'b becomes a''b. The select order
            // fixes the ItemArray indexes: 0 ManageID, 2 IntFirstBool, 3 TrueName.
            rightUser = newDE.getTable("select ManageID,ManageName,IntFirstBool,TrueName from sys_Manager where ManageName='" + username.Replace("'", "''") + "' and ManagePwd='" + newDE.MD5Pwd(userPwd).Replace("'", "''") + "'");
            // ManageName is not a key, so two rows with the same name and password return false
            // just as zero rows do.
            if (rightUser.Rows.Count == 1)
            {
                // Convert.ToInt16 throws for IDs outside −32768 to 32767; the seeded IDs 0 and 999
                // fit.
                StartValue.UserID = Convert.ToInt16(rightUser.Rows[0].ItemArray[0].ToString());
                // TrueName is overwritten only when the column is non-blank; otherwise
                // StartValue.TrueName keeps whatever it held before.
                if (rightUser.Rows[0].ItemArray[3].ToString().Trim().Length > 0)
                {
                    StartValue.TrueName = rightUser.Rows[0].ItemArray[3].ToString();
                }
                // A bit column prints as "True" or "False". A NULL gives an empty string, which
                // makes Convert.ToBoolean throw, so IntFirstBool must hold a value.
                if (!Convert.ToBoolean(rightUser.Rows[0].ItemArray[2].ToString()))
                {
                    newDE = new DataEdit();
                    // On the first login both times are set to now and IntFirstBool is set to 1,
                    // so later logins take the else branch.
                    newDE.EditData("update sys_Manager set " +
                      "BeginTime='" + System.DateTime.Now.ToString() +
                      "',EndTime='" + System.DateTime.Now.ToString() +
                      "',IntFirstBool=1 where ManageID=" + StartValue.UserID + "", true);
                }
                else
                {

                    newDE = new DataEdit();
                    // Moves the previous EndTime into BeginTime and stamps EndTime with now. A row
                    // ending at T1 that logs in at T2 ends up with BeginTime T1 and EndTime T2.
                    newDE.EditData("update sys_Manager set BeginTime=EndTime,EndTime='" + System.DateTime.Now.ToString() + "' where ManageID=" + StartValue.UserID + "", true);
                }
                // Returns true once the update has been issued; the outcome of EditData is not
                // consulted.
                return true;
            }
            else
            {
                return false;
            }


        }
        /// <summary>
        /// 用户登录：权限设置
        /// </summary>
        /// <returns></returns>
        private bool RightUserNameAndPwd(string username, string userpwd)
        {

            // Matches the operator's WorkerID, not UserName, together with the password hash in
            // sys_UserInfo, using the same quote doubling and exactly-one-row rule as the manager
            // check.
            DataEdit newDE = new DataEdit();
            System.Data.DataTable rightUser = new System.Data.DataTable();
            rightUser = newDE.getTable("select UserID,UserName,IntFirstBool from sys_UserInfo where WorkerID='" + username.Replace("'", "''") + "' and UserPwd='" + newDE.MD5Pwd(userpwd).Replace("'", "''") + "'");
            if (rightUser.Rows.Count == 1)
            {
                // UserID is a varchar column, so this requires numeric text within Int16 range;
                // "12" gives 12, and non-numeric text throws FormatException.
                StartValue.UserID = Convert.ToInt16(rightUser.Rows[0].ItemArray[0].ToString());
                // Unlike the manager path, TrueName is always replaced here, even with an empty
                // UserName.
                StartValue.TrueName = rightUser.Rows[0].ItemArray[1].ToString();
                // Uses the same first-login rule as the manager check, and likewise fails on a
                // NULL IntFirstBool.
                if (!Convert.ToBoolean(rightUser.Rows[0].ItemArray[2].ToString()))
                {
                    newDE = new DataEdit();
                    newDE.EditData("update sys_UserInfo set BeginTime='" + System.DateTime.Now.ToString() + "',EndTime='" + System.DateTime.Now.ToString() + "',IntFirstBool=1 where usID=" + StartValue.UserID + "", true);
                }
                else
                {

                    newDE = new DataEdit();
                    // Shifts the previous EndTime into BeginTime and sets EndTime to now, as in
                    // the manager path.
                    newDE.EditData("update sys_UserInfo set BeginTime=EndTime,EndTime='" + System.DateTime.Now.ToString() + "' where usID=" + StartValue.UserID + "", true);
                }
                return true;
            }
            else
            {
                return false;
            }


        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the login window without opening another one; under the default WPF shutdown
            // mode this ends the application.
            this.Close();
        }

        
    }
}
