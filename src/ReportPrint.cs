/*
 * Builds Stimulsoft print reports from a C1 FlexGrid's column layout and a DataSet, then either
 * previews them in a WPF dialog or sends them to a printer. Each public Print or PrintPreview call
 * first runs one of four private builders, which all follow the same path: register the DataSet,
 * then set printer, paper and margins from the XML page settings, then add page header, table
 * header, data, footer and page footer bands whose look comes from per-table rows in the database
 * settings table. The builders leave their result in the shared report field, and the caller
 * renders it straight after. TableName must be set first, because both settings lookups and most
 * data source names are keyed on it.
 */
using System;
using C1.WPF.FlexGrid;
using System.Data;
using Stimulsoft.Report.Components;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report;
using System.Drawing;
using System.Collections;
using System.Drawing.Printing;
using System.Drawing.Text;
using ColorFont;

namespace WpfMeltalorNew
{
    //报表打印类
    class ReportPrint
    {
        /// <summary>
        /// Holds the report made by the most recent builder call. Each builder replaces it with a
        /// new instance, and the public print methods render whatever it holds immediately after
        /// their builder returns, so two builds on one instance do not mix.
        /// </summary>
        StiReport report;
        /// <summary>
        /// Serves as the key for both settings stores, the XML page settings and the database setup
        /// table. In three of the builders it is also the name of the DataSet table that the data
        /// band and every field expression bind to.
        /// </summary>
        private string _TableName;
        /// <summary>
        /// Aggregate name for the column last checked by ynbhTotalRowbool. That method writes it as
        /// a side effect and the totals loops read it right after, so the check must run before the
        /// totals text for the same column is chosen.
        /// </summary>
        private string TotalRowWay;//求和方式

        //当前打印的表名
        public string TableName
        {
            get { return _TableName; }
            // A new name switches which settings rows the next build reads and which data source
            // its bands bind to. It has no effect on a report that has already been built.
            set { _TableName = value; }
        }  
             
     
        //用数据库数据生成打印报表
        private void loadPrintData(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool ynglbool)
        {
            // Builds the plain grid report. Date columns print as yyyy-MM-dd HH:mm and all other
            // columns print raw. Whether a totals row exists is decided by
            // DataEdit.ynShowTotalbool, and ynglbool is passed both there and to the per-column
            // total check. RegData hands the whole DataSet to the report, so the {Table.Column}
            // expressions built below can resolve against its tables by name.
            report = new StiReport();
            report.RegData(ds);
            //报表修订强制生效
            report.Dictionary.Synchronize();

            // A new report's first page is the only page used; every band below is added to it in
            // order.
            StiPage page = report.Pages[0];

            //设置打印机名称
            report.PrinterSettings.PrinterName = GetPageData("打印机名称");

            // Stored sizes are in tenths of the page unit, so a stored 2100 becomes 210 here.
            // These two values are used only by the custom-paper branch below.
            float pwidth = Convert.ToSingle(GetPageData("自定纸张宽")) / 10;
            float pHeight = Convert.ToSingle(GetPageData("自定纸张高")) / 10;          

            //设置边距
            page.Margins.Left = Convert.ToSingle(GetPageData("左")) / 10;
            // Margins use the same tenths rule, so a stored 20 gives 2. They are set before the
            // paper branch because the custom branch subtracts them from the paper size.
            page.Margins.Right = Convert.ToSingle(GetPageData("右")) / 10;
            page.Margins.Top = Convert.ToSingle(GetPageData("上")) / 10;
            page.Margins.Bottom = Convert.ToSingle(GetPageData("下")) / 10;

            //如果不是自定义纸张
            if (GetPageData("是否自定纸张").ToString().ToLower() == "false")
            {
                // The custom-paper flag is compared as lower-cased text. A value other than true
                // or false skips both branches and leaves the report's default paper, orientation
                // and page size in place.
                PaperSize size = new PaperSize();
                page.PaperSize = size.Kind;

                // A stored true means portrait and false means landscape. Any other text leaves
                // the orientation unchanged.
                if (GetPageData("打印方向").ToString().ToLower() == "true")
                    page.Orientation = StiPageOrientation.Portrait;
                else if (GetPageData("打印方向").ToString().ToLower() == "false")
                    page.Orientation = StiPageOrientation.Landscape;
            }
            else if (GetPageData("是否自定纸张").ToString().ToLower() == "true")//自定义纸张，宽高
            {
                // The custom size is built with integer division, so a stored 2105 becomes 210.
                // The PaperSize object only supplies its Kind to the page; the real size comes
                // from the width and height set below.
                PaperSize size = new PaperSize("Custom",
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张宽")) / 10),
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张高")) / 10));
                page.PaperSize = size.Kind;

                // The usable page size is the custom paper size minus both margins. With width
                // 2100 and left and right margins of 20 each, this gives 210 - 2 - 2 = 206.
                report.Pages[0].Page.Width = pwidth - page.Margins.Left - page.Margins.Right;
                report.Pages[0].Page.Height = pHeight - page.Margins.Top - page.Margins.Bottom;
            }

            //打印条件：
            //1、是否显示页眉、页脚  （pageHeaderBand、pageFooterBand用来显示页眉和页脚）
            //2、是否显示表格名称    （HeaderBan包含了表格名称和表头文字和打印时间）

            //如果打印页眉
            if (Convert.ToBoolean(ReadPageData("pageHeaderVisible")))
            {
                //增加一个页眉的Band
                StiPageHeaderBand pageHeaderBand = new StiPageHeaderBand();
                // The band height uses the tenths rule. The header text box below takes the same
                // height and the full page width, so the text fills the band.
                pageHeaderBand.Height = Convert.ToSingle(ReadPageData("PageHeaderHeight")) / 10;
                pageHeaderBand.Name = "pageheaderband";
                // The band is added before its text box so that the header exists on the page even
                // if the text setup below fails.
                page.Components.Add(pageHeaderBand);

                //增加一个页眉文本
                StiText pHeaderText = new StiText(new RectangleD(0, 0, page.Width, pageHeaderBand.Height));

                // The alignment text is matched against the saved labels for left (左对齐) and centre
                // (居中). Anything else, including an empty value, right-aligns the header text.
                if (ReadPageData("pageHeaderAlign") == "左对齐")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageHeaderAlign") == "居中")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Center;
                else
                    pHeaderText.HorAlignment = StiTextHorAlignment.Right;

                // Vertical centring keeps the header line in the middle of the band whatever
                // height is configured.
                pHeaderText.VertAlignment = StiVertAlignment.Center;
                pHeaderText.Name = "pageheadertext";
                pHeaderText.Text = ReadPageData("pageHeaderText");
                // The font setting is stored as family|size|styles. For example, a value of the
                // form Family|12|Bold, Italic gives size 12 and the styles Bold, Italic. Parts are
                // taken by position, so all three bar-separated parts must be present.
                string[] fontstrarr = ReadPageData("pageHeaderFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                // The style part is classified by its number of comma-separated entries. Three
                // entries mean Bold, Italic and Underline together. A single entry is matched by
                // name, and an unknown single name falls back to Underline.
                if (fontstr.Split(',').Length == 3)
                {
                    pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic|FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    // Two entries other than "Italic, Underline" are parsed as the saved style
                    // pair, such as "Bold, Italic".
                    if (fontstr == "Italic, Underline")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                // The header text is the only component of the page header band, so it repeats on
                // every printed page.
                pageHeaderBand.Components.Add(pHeaderText);
            }
            //--------------------------------------------------------

            //根据DataSet集中的表来建立报表
             //增加一个HeaderBand
            StiHeaderBand headerBand = new StiHeaderBand();
            headerBand.Height = 1;   //决定表格线之上是否断开，原先0.8
            headerBand.Name = "HeaderBand";
            // The header band holds the title, the optional description line, the optional print
            // time and the column captions. These are stacked by Y offsets computed from
            // titleHeight and findHeight rather than by separate bands.
            page.Components.Add(headerBand);

            // The data source name is the current table name, so the DataSet must contain a table
            // of that name for the field and aggregate expressions to bind.
            String BandSource = _TableName;           
            //增加表头控件的宽度
            ArrayList headerW = new ArrayList();
            //每行的总宽度
            double totalW = 0;

            //报表的宽度
            double ReportWidth = page.Width;

            //计算每行的总列
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                // Every column's width is recorded, hidden ones too, so headerW[i] stays aligned
                // with cfg.Columns[i] in the later loops. Only visible widths count toward totalW.
                headerW.Add(cfg.Columns[i].Width.ToString());

                if (cfg.Columns[i].Visible)
                {
                    //连续添加可用Cell的宽度
                    double singleWidth = Convert.ToDouble(cfg.Columns[i].Width.ToString());
                    // Example: visible grid widths of 100, 200 and 80 give totalW 380. On a
                    // 19-unit page the scale factor below is 19 / 380 = 0.05, so the cells become
                    // 5, 10 and 4 wide and together fill the page.
                    totalW += singleWidth;
                }
            }
            //表头和表的宽度
            double singleColWidth = ReportWidth / totalW;//头的列宽:报表宽度除以表头文字总宽度，确定一个倍数

            //计算表格标题的高度
             float titleHeight = Convert.ToSingle(ReadPageData("titleHeight"))/10;
             // findHeight stays 0 unless the description line is shown. In that case the column
             // captions sit directly under the title.
             float findHeight = 0;//计算标题下文本的高度

             // The title spans the full report width at the top of the header band, with a height
             // from the titleHeight setting in tenths.
             StiText Mytitle = new StiText(new RectangleD(0, 0, ReportWidth, titleHeight));
            Mytitle.Name = "mytitle";
            //如果自定义了表头显示的内容，那么以自定义的为准，否则就显示全表的标题文本
            if (Convert.ToBoolean(ReadPageData("custTitlebool")))
            {
                Mytitle.Text = ReadPageData("custTitleText");
            }
            else 
            {
                //如果选中了增加单位名称，那么打印表格的时候，自动添加单位名称
                string UnitName = "";
                // The company name is read only when this option is on. It is joined to the title
                // with no separator, so a name X and a title Y print as XY.
                if (Convert.ToBoolean(ReadPageData("showAddUninNamebool")))
                {
                    DataEdit myedit = new DataEdit();
                    UnitName = myedit.ReadCompanyInfo("CompanyName");
                
                }

                // When the custom-title option is on, neither the passed title nor the company
                // name is used.
                Mytitle.Text = UnitName + title;
            }
            // The title font uses the same family|size|styles format and the same comma-count
            // rules as the page header font.
            string[] titleFontarr = ReadPageData("titleFont").Split('|');
            string titlefontfamily = titleFontarr[0].ToString();
            float titlefontSize = Convert.ToSingle(titleFontarr[1].ToString());
            string titlefontstr = titleFontarr[2].ToString();
            if (titlefontstr.Split(',').Length == 3)
            {
                Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold | FontStyle.Italic|FontStyle.Underline);
            }
            else if (titlefontstr.Split(',').Length == 2)
            {
                if (titlefontstr == "Italic, Underline")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic |FontStyle.Underline);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, (FontStyle)Enum.Parse(typeof(FontStyle), titlefontstr));
            }
            else
            {
                if (titlefontstr == "Bold")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold);
                else if (titlefontstr == "Italic")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic);
                else if (titlefontstr == "Regular")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Regular);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Underline);
            }

            // The colour string goes through ColorTranslator.FromHtml, which accepts forms such as
            // #RRGGBB or a named colour.
            System.Drawing.Color mycolor = System.Drawing.ColorTranslator.FromHtml(ReadPageData("titleFontColor"));
            Mytitle.TextBrush = new StiSolidBrush(mycolor);

            Mytitle.HorAlignment = StiTextHorAlignment.Center;
            // Top alignment keeps the title at the band's top edge when titleHeight is larger than
            // the text.
            Mytitle.VertAlignment = StiVertAlignment.Top;

            headerBand.Components.Add(Mytitle);
          

            //获得表头文字的高度
            if (Convert.ToBoolean(ReadPageData("showTableHeaderbool")))
            {
                // The description line is half a unit tall, and the same value later pushes the
                // column captions down.
                findHeight = (float)0.5;
                int intLimite = 0;
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    // When the print time is shown, the rightmost 5 units of the row are reserved
                    // for it. On a 19-unit page the description gets 14 units and the time box
                    // starts at x = 14.
                    intLimite = 5;
                }

                StiText findheaderText = new StiText(new RectangleD(0, titleHeight, ReportWidth - intLimite, findHeight));

                // A non-blank saved description wins. Otherwise the caller's findStr_header text
                // is shown, even if that is empty.
                if (ReadPageData("showTableHeaderText").Trim().Length > 0)
                {
                    findheaderText.Text = ReadPageData("showTableHeaderText");
                }
                else//如果有标记说明
                {
                    findheaderText.Text = findStr_header;


                }

                // Description, captions and cells use a fixed 9-point font; only the page header,
                // title and page footer fonts come from settings.
                findheaderText.Font = new Font("宋体", 9, FontStyle.Regular);
                findheaderText.HorAlignment = StiTextHorAlignment.Left;
                findheaderText.Margins = new StiMargins(3, 0, 3, 0);
                findheaderText.VertAlignment = StiVertAlignment.Top;
                findheaderText.Name = "HeaderText";

                headerBand.Components.Add(findheaderText);

                //打印时间
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    StiText printtimeText = new StiText(new RectangleD(ReportWidth - intLimite, titleHeight, intLimite, findHeight));
                    // The time is captured when the report is built, not when it is printed, and
                    // uses the current culture's default date format.
                    printtimeText.Text = "打印时间:" + DateTime.Now.ToString();
                    printtimeText.Font = new Font("宋体", 9, FontStyle.Regular);
                    printtimeText.Margins = new StiMargins(3, 3, 3, 0);
                    printtimeText.HorAlignment = StiTextHorAlignment.Right;

                    printtimeText.VertAlignment = StiVertAlignment.Top;
                    printtimeText.Name = "printtime";

                    headerBand.Components.Add(printtimeText);
                }



            }


            // startWidth is the running X position. Each visible column adds its scaled width, so
            // the cells are laid edge to edge from the left.
            double startWidth = 0;

            //表头行的高度（含表头文字，以及下面的一个横线）
            float headerRowHeight = (float)0.7;
            double singwidth = 0;
            //增加一个表头的Text
             for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible)
                {
                    // Widths are rounded to two decimals, so the right edge of the last cell can
                    // differ from ReportWidth by a few hundredths.
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText headerName = new StiText(new RectangleD(startWidth,
                        titleHeight + findHeight, singwidth, headerRowHeight));

                    //正常的文字
                    headerName.Text = cfg.Columns[i].Header;

                    headerName.Font = new Font("宋体", 9, FontStyle.Regular);
                    headerName.HorAlignment = StiTextHorAlignment.Center;
                    headerName.VertAlignment = StiVertAlignment.Center;
                    headerName.Margins = new StiMargins(0, 0, 2, 0);
                    // Names carry the grid column index, hidden columns included, so they stay
                    // unique within the report but may skip numbers.
                    headerName.Name = "headerName" + i.ToString();

                    // Full borders on every caption cell, and the same border on data and totals
                    // cells, draw the table grid.
                    headerName.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                    headerBand.Components.Add(headerName);

                    startWidth += singwidth;
                }
            }

            // The data band repeats once per record of the bound source, and each repeat is one
            // caption-row tall (0.7).
            StiDataBand dataBand = new StiDataBand();
            //设置数据栏的数据源为新表格的名称
             dataBand.DataSourceName = BandSource;
            dataBand.Height = headerRowHeight;   //决定表格线之上是否断开，原先0.8
            dataBand.Name = "DataBand";
            page.Components.Add(dataBand);

            //设置数据宽度
            startWidth = 0;

            //循环生成数据
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                //如果可以显示
                if (cfg.Columns[i].Visible)
                {
                    //判断此列数据是否是类型列
                    DataEdit colEdit = new DataEdit();
                    // DataEdit is asked whether this grid column is a combo-input column. When it
                    // returns a non-blank name, that field is printed instead of the grid column's
                    // own name.
                    string comboColumnName = colEdit.GetComboxInputColumnName(BandSource, cfg.Columns[i].ColumnName.ToString()).Trim();
                    //返回了class中某列的字段名
                    string fieldColumnName = "";
                    if (comboColumnName.Length > 0)
                    {
                        fieldColumnName = comboColumnName;
                    }
                    else
                    {
                        fieldColumnName = cfg.Columns[i].ColumnName;
                    }
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText dataText = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                    // Only DateTime columns get a format; every other type prints the field value
                    // as is.
                    if (cfg.Columns[i].DataType.ToString() == "System.DateTime")
                    {
                        // For table T and field F, the text is {Format("{0:yyyy-MM-dd
                        // HH:mm}",T.F)}, which the report evaluates for each row.
                        string strshow = "{Format(\"{0:yyyy-MM-dd HH:mm}\"," + BandSource + "." + fieldColumnName + ")}";
                        dataText.Text = strshow;
                    }
                    else
                        dataText.Text = "{" + BandSource + "." + fieldColumnName + "}";

                    // Data cells reuse the grid column index in their names, matching the caption
                    // names column for column.
                    dataText.Name = "fieldName" + i.ToString();
                    dataText.Font = new Font("宋体", 9, FontStyle.Regular);

                    //设置文本水平对齐方式
                    string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                    // Only the exact names Center, Left and Right are mapped. Any other alignment
                    // value keeps the text box's default.
                    if (alignment == "Center")
                        dataText.HorAlignment = StiTextHorAlignment.Center;
                    else if (alignment == "Left")
                        dataText.HorAlignment = StiTextHorAlignment.Left;
                    else if (alignment == "Right")
                        dataText.HorAlignment = StiTextHorAlignment.Right;

                    dataText.VertAlignment = StiVertAlignment.Center;
                    dataText.Margins = new StiMargins(0, 0, 2, 0);

                    dataText.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                    dataBand.Components.Add(dataText);


                    startWidth += singwidth;
                }
            }           

            //增加一个页脚band上（合计行）
            DataEdit showEdit = new DataEdit();
            StiFooterBand FootBand = new StiFooterBand();
            // ynShowTotalbool decides, from the table name and ynglbool, whether a totals row
            // exists at all. Without it, only the stamp row can produce a footer band.
            if (showEdit.ynShowTotalbool(BandSource, ynglbool))
            {
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    // With both totals and stamp row the band is 1.4 tall: the totals row sits at
                    // y 0 and the stamp row at y 0.7.
                    FootBand.Height = headerRowHeight + (float)0.7;//合计行+签章行
                }
                else
                {
                    // With totals only, the band is exactly one row of 0.7.
                    FootBand.Height = (float)0.7;//只有合计行
                }

                FootBand.Name = "FooterBand";
                page.Components.Add(FootBand);
                startWidth = 0;
                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    if (cfg.Columns[i].Visible)
                    {
                        singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                        // The 合计 (total) label is placed at X 0 with the width of the first
                        // visible column. The loop breaks after that one column.
                        StiText sumrowfirst = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));
                        //合计这里设置为“合”，用来计算第一个字的规则宽度，只要合计行为"总计"，那么合计列宽就相等
                        sumrowfirst.Text = "合计";
                        sumrowfirst.Name = "sumrowfirst";
                        sumrowfirst.Font = new Font("宋体", 9, FontStyle.Regular);
                        sumrowfirst.HorAlignment = StiTextHorAlignment.Center;
                        sumrowfirst.VertAlignment = StiVertAlignment.Center;
                        sumrowfirst.Margins = new StiMargins(0, 0, 2, 0);
                        sumrowfirst.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                        FootBand.Components.Add(sumrowfirst);
                        break;//退出第一次循环，显示“合计”一行
                    }

                }

                // One text box is created per visible column in the loop below, and each is added
                // to the footer band as soon as it is filled.
                StiText sumrow = null;

                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    if (cfg.Columns[i].Visible)
                    {


                        singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                        DataEdit myEdit = new DataEdit();
                        ArrayList totalArr = myEdit.getTotalList(BandSource, false);
                        sumrow = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));
                        sumrow.Name = "sumrow" + i.ToString();

                        // For each visible column, ynbhTotalRowbool both answers whether the
                        // column is totalled and sets TotalRowWay; the aggregate is then chosen
                        // from that value. Columns not in the total list print an empty cell.
                        if (ynbhTotalRowbool(BandSource, i, ynglbool))
                        {
                            // 求和 sums, 计数 counts, 平均值 averages, and 最大值 and 最小值 take the maximum
                            // and minimum. An unrecognised way leaves the cell text unset.
                            if (TotalRowWay == "求和")
                            {
                                sumrow.Text = "{Sum(" + BandSource + "." + cfg.Columns[i].ColumnName + ")}";
                            }
                            else if (TotalRowWay == "计数")
                            {
                                // Count() takes no field. It counts the rows of the band, so every
                                // column totalled by count shows the same number.
                                sumrow.Text = "{Count()}";
                            }
                            else if (TotalRowWay == "平均值")
                            {
                                sumrow.Text = "{Avg(" + BandSource + "." + cfg.Columns[i].ColumnName + ")}";
                            }
                            else if (TotalRowWay == "最大值")
                            {
                                sumrow.Text = "{Max(" + BandSource + "." + cfg.Columns[i].ColumnName + ")}";
                            }
                            else if (TotalRowWay == "最小值")
                            {
                                sumrow.Text = "{Min(" + BandSource + "." + cfg.Columns[i].ColumnName + ")}";
                            }
                        }
                        else
                        {
                            // An explicit empty text still gives the cell its border, so the
                            // totals row stays a continuous grid.
                            sumrow.Text = "";
                        }
                        
                        //设置字体
                        sumrow.Font = new Font("宋体", 9, FontStyle.Regular);
                        //设置文本水平对齐方式
                        string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                        if (alignment == "Center")
                            sumrow.HorAlignment = StiTextHorAlignment.Center;
                        else if (alignment == "Left")
                            sumrow.HorAlignment = StiTextHorAlignment.Left;
                        else if (alignment == "Right")
                            sumrow.HorAlignment = StiTextHorAlignment.Right;

                        sumrow.VertAlignment = StiVertAlignment.Center;
                        sumrow.Margins = new StiMargins(0, 0, 2, 0);

                        sumrow.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                        FootBand.Components.Add(sumrow);
                       
                        startWidth += singwidth;
                    }
                }

                
                //增加一个签章行
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    StiText qzrow = null;
                

                        // The stamp row spans the whole report width below the totals row, at y
                        // 0.7. Its right margin of 10 keeps the text away from the right edge.
                        qzrow = new StiText(new RectangleD(0, 0.7, ReportWidth, headerRowHeight));
                        qzrow.Margins = new StiMargins(0, 10, 2, 0);


                        qzrow.Font = new Font("宋体", 9, FontStyle.Regular);

                        // Saved stamp text, trimmed, is used when it is non-blank. Otherwise the
                        // caller's custFootText is used.
                        if (ReadPageData("CustQZRowText").Trim().Length > 0)
                        {
                            qzrow.Text = ReadPageData("CustQZRowText").Trim();
                        }
                        else//如果有标记说明
                        {
                            qzrow.Text = custFootText;
                        }

                        qzrow.HorAlignment = StiTextHorAlignment.Left;
                        qzrow.Name = "FooterText";
                        qzrow.VertAlignment = StiVertAlignment.Center;

                        FootBand.Components.Add(qzrow);
                    
                }          

            }
            else
            {
                // Without totals, a fresh footer band holding only the stamp row is added when
                // that row is enabled. Otherwise the page gets no footer band at all.
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    FootBand = new StiFooterBand();
                    // The band is one row tall (0.7), and the stamp text starts at y 0 because no
                    // totals row is above it.
                    FootBand.Height = headerRowHeight;//只有签章行
                    FootBand.Name = "FooterBand";
                    page.Components.Add(FootBand);
                    StiText qzrow = null;

                    qzrow = new StiText(new RectangleD(0, 0, ReportWidth, headerRowHeight));
                    qzrow.Margins = new StiMargins(0, 10, 2, 0);


                    qzrow.Font = new Font("宋体", 9, FontStyle.Regular);

                    if (ReadPageData("CustQZRowText").Trim().Length > 0)
                    {
                        qzrow.Text = ReadPageData("CustQZRowText").Trim();
                    }
                    else//如果有标记说明
                    {
                        qzrow.Text = custFootText;
                    }

                    qzrow.HorAlignment = StiTextHorAlignment.Left;
                    qzrow.Name = "FooterText";
                    qzrow.VertAlignment = StiVertAlignment.Center;

                    FootBand.Components.Add(qzrow);
                }
            }

            //增加一个页脚band下（页脚）
           
            //页脚信息的高度（结合了页脚文字和页码信息）.pageNumber
            double showFooter = 0;
            //页脚文字信息的高度
            double footerRowHeiht = 0; 
            
            // The page footer band object always exists but is added to the page at most once: by
            // the footer-text block, or by the page-number block when footer text is off.
            StiPageFooterBand pageFootBand = new StiPageFooterBand();

            if (Convert.ToBoolean(ReadPageData("pageFooterVisible")))
            {   
                //1.判断是否显示页码
                if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
                    showFooter = 0.5;
                //2.页脚文字的高度
                footerRowHeiht = (float)Convert.ToSingle(ReadPageData("pageFooterHeight")) / 10;
                // Height is the footer text height plus 0.5 when a page number is shown. A stored
                // 8 gives 0.8 + 0.5 = 1.3.
                pageFootBand.Height = footerRowHeiht + showFooter;
                pageFootBand.Name = "pagefooterband";
                page.Components.Add(pageFootBand);

                // The footer text takes the band height minus the page-number strip, which equals
                // footerRowHeiht, and sits at the top of the band.
                StiText foottext = new StiText(new RectangleD(0, 0, ReportWidth, pageFootBand.Height - showFooter));
                foottext.Margins = new StiMargins(3, 3, 2, 0);
                foottext.Text = ReadPageData("pageFooterText");

                string[] fontstrarr = ReadPageData("pageFooterFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                if (ReadPageData("pageFooterAlign") == "左对齐")
                    foottext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageFooterAlign") == "居中")
                    foottext.HorAlignment = StiTextHorAlignment.Center;
                else
                    foottext.HorAlignment = StiTextHorAlignment.Right;

                foottext.Name = "pagefootertext";

                pageFootBand.Components.Add(foottext);
            }

            // This block runs after the footer text so it can place the number at y
            // footerRowHeiht, just below the text. With footer text off, footerRowHeiht is 0 and
            // the band is only 0.5 tall.
            if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
            {
                // showFooter is set again here because it stays 0 when the footer-text block is
                // skipped.
                showFooter = (float)0.5;
                if (!Convert.ToBoolean(ReadPageData("pageFooterVisible")))
                {
                    pageFootBand.Height = footerRowHeiht + showFooter;
                    pageFootBand.Name = "pagefooterband";
                    page.Components.Add(pageFootBand);
                }

                // The number strip is 0.5 tall and spans the full report width.
                StiText pageNumbertext = new StiText(new RectangleD(0, footerRowHeiht, ReportWidth, showFooter));
                pageNumbertext.Margins = new StiMargins(3, 3, 2, 0);
                // PageNofM is a Stimulsoft system variable that prints the current page number
                // together with the total page count.
                pageNumbertext.Text = "{PageNofM}";
                // Left and centre labels are matched; any other value right-aligns the page
                // number.
                if (ReadPageData("pageAlign") == "左对齐")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageAlign") == "居中")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Center;
                else
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Right;

                pageNumbertext.Name = "pageNumbertext";

                pageFootBand.Components.Add(pageNumbertext);
            }




           
           
        }

        //如果带主显示文本窗口的系统，显示等
        private void loadPrintDataWithMainTb(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, string MainText, bool printsumbool)
        {
            // Builds the variant with an extra bordered, word-wrapped text block (MainText)
            // between the header lines and the column captions. It also formats numbers: Double
            // fields use N2 and Decimal fields use C2, in both data and totals rows. The caller's
            // printsumbool alone decides whether a totals row appears.
            report = new StiReport();
            report.RegData(ds);
            //报表修订强制生效
            report.Dictionary.Synchronize();

            // As in the plain builder, all bands go on the first page of the freshly created
            // report.
            StiPage page = report.Pages[0];

            //设置打印机名称
            report.PrinterSettings.PrinterName = GetPageData("打印机名称");

            // These custom dimensions, in tenths, matter only when the custom-paper flag is true.
            float pwidth = Convert.ToSingle(GetPageData("自定纸张宽")) / 10;
            float pHeight = Convert.ToSingle(GetPageData("自定纸张高")) / 10;          

            //设置边距
            page.Margins.Left = Convert.ToSingle(GetPageData("左")) / 10;
            // Each margin is divided by 10 before it is stored on the page.
            page.Margins.Right = Convert.ToSingle(GetPageData("右")) / 10;
            page.Margins.Top = Convert.ToSingle(GetPageData("上")) / 10;
            page.Margins.Bottom = Convert.ToSingle(GetPageData("下")) / 10;

            //如果不是自定义纸张
            if (GetPageData("是否自定纸张").ToString().ToLower() == "false")
            {
                PaperSize size = new PaperSize();
                page.PaperSize = size.Kind;

                // The orientation flag is read only for standard paper. On custom paper the width
                // and height already fix the shape.
                if (GetPageData("打印方向").ToString().ToLower() == "true")
                    page.Orientation = StiPageOrientation.Portrait;
                else if (GetPageData("打印方向").ToString().ToLower() == "false")
                    page.Orientation = StiPageOrientation.Landscape;
            }
            else if (GetPageData("是否自定纸张").ToString().ToLower() == "true")//自定义纸张，宽高
            {
                // The integer custom size mirrors the plain builder: for example, 2970 becomes
                // 297.
                PaperSize size = new PaperSize("Custom",
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张宽")) / 10),
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张高")) / 10));
                page.PaperSize = size.Kind;

                // The page dimensions exclude the margins, so ReportWidth below is the printable
                // width.
                report.Pages[0].Page.Width = pwidth - page.Margins.Left - page.Margins.Right;
                report.Pages[0].Page.Height = pHeight - page.Margins.Top - page.Margins.Bottom;
            }

            //打印条件：
            //1、是否显示页眉、页脚  （pageHeaderBand、pageFooterBand用来显示页眉和页脚）
            //2、是否显示表格名称    （HeaderBan包含了表格名称和表头文字和打印时间）

            //如果打印页眉
            if (Convert.ToBoolean(ReadPageData("pageHeaderVisible")))
            {
                //增加一个页眉的Band
                StiPageHeaderBand pageHeaderBand = new StiPageHeaderBand();
                // The page header height comes from its own setting in tenths, independent of the
                // title height.
                pageHeaderBand.Height = Convert.ToSingle(ReadPageData("PageHeaderHeight")) / 10;
                pageHeaderBand.Name = "pageheaderband";
                page.Components.Add(pageHeaderBand);

                //增加一个页眉文本
                StiText pHeaderText = new StiText(new RectangleD(0, 0, page.Width, pageHeaderBand.Height));

                if (ReadPageData("pageHeaderAlign") == "左对齐")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageHeaderAlign") == "居中")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Center;
                else
                    pHeaderText.HorAlignment = StiTextHorAlignment.Right;

                pHeaderText.VertAlignment = StiVertAlignment.Center;
                pHeaderText.Name = "pageheadertext";
                pHeaderText.Text = ReadPageData("pageHeaderText");
                // The page header font parts are split on the bar and used by position, as in the
                // other builders.
                string[] fontstrarr = ReadPageData("pageHeaderFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                pageHeaderBand.Components.Add(pHeaderText);
            }
            //--------------------------------------------------------

            //根据DataSet集中的表来建立报表
             //增加一个HeaderBand
            StiHeaderBand headerBand = new StiHeaderBand();
            headerBand.Height = 1;   //决定表格线之上是否断开，原先0.8
            headerBand.Name = "HeaderBand";
            page.Components.Add(headerBand);

            // The data band and every expression in this builder bind to the table named by
            // TableName.
            String BandSource = _TableName;
            
            //增加表头控件的宽度
            ArrayList headerW = new ArrayList();
            //每行的总宽度
            double totalW = 0;

            //报表的宽度
            double ReportWidth = page.Width;

            //计算每行的总列
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                // Hidden columns are stored too, keeping the index alignment used by the caption,
                // data and totals loops.
                headerW.Add(cfg.Columns[i].Width.ToString());

                if (cfg.Columns[i].Visible)
                {
                    //连续添加可用Cell的宽度
                    double singleWidth = Convert.ToDouble(cfg.Columns[i].Width.ToString());
                    totalW += singleWidth;
                }
            }
            //表头和表的宽度
            double singleColWidth = ReportWidth / totalW;//头的列宽:报表宽度除以表头文字总宽度，确定一个倍数

            //计算表格标题的高度
             float titleHeight = Convert.ToSingle(ReadPageData("titleHeight"))/10;
             float findHeight = 0;//计算标题下文本的高度
             // The main text block is fixed at 1 unit tall, and the captions are shifted down by
             // it. They start at titleHeight + findHeight + 1.
             float MainTextHeight = 1;//显示主窗口的文本高度

             // The title box is drawn from y 0, so the main text and captions are positioned
             // relative to its configured height.
             StiText Mytitle = new StiText(new RectangleD(0, 0, ReportWidth, titleHeight));
            Mytitle.Name = "mytitle";
            //如果自定义了表头显示的内容，那么以自定义的为准，否则就显示全表的标题文本
            if (Convert.ToBoolean(ReadPageData("custTitlebool")))
            {
                Mytitle.Text = ReadPageData("custTitleText");
            }
            else
            {
                //如果选中了增加单位名称，那么打印表格的时候，自动添加单位名称
                string UnitName = "";
                if (Convert.ToBoolean(ReadPageData("showAddUninNamebool")))
                {
                    DataEdit myedit = new DataEdit();
                    UnitName = myedit.ReadCompanyInfo("CompanyName");
                
                }

                Mytitle.Text = UnitName + title;
            }
            string[] titleFontarr = ReadPageData("titleFont").Split('|');
            string titlefontfamily = titleFontarr[0].ToString();
            float titlefontSize = Convert.ToSingle(titleFontarr[1].ToString());
            string titlefontstr = titleFontarr[2].ToString();
            if (titlefontstr.Split(',').Length == 3)
            {
                Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold | FontStyle.Italic|FontStyle.Underline);
            }
            else if (titlefontstr.Split(',').Length == 2)
            {
                if (titlefontstr == "Italic, Underline")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic |FontStyle.Underline);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, (FontStyle)Enum.Parse(typeof(FontStyle), titlefontstr));
            }
            else
            {
                if (titlefontstr == "Bold")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold);
                else if (titlefontstr == "Italic")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic);
                else if (titlefontstr == "Regular")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Regular);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Underline);
            }
            
            System.Drawing.Color mycolor = System.Drawing.ColorTranslator.FromHtml(ReadPageData("titleFontColor"));
            Mytitle.TextBrush = new StiSolidBrush(mycolor);
            Mytitle.HorAlignment = StiTextHorAlignment.Center;
            Mytitle.VertAlignment = StiVertAlignment.Top;

            // The title is the first component in the header band; the description line, print
            // time and main text follow below it.
            headerBand.Components.Add(Mytitle);
          

            //获得表头文字的高度
            if (Convert.ToBoolean(ReadPageData("showTableHeaderbool")))
            {
                findHeight = (float)0.5;
                int intLimite = 0;
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    intLimite = 5;
                }

                // The same 5-unit reservation for the print time applies as in the other builders.
                StiText findheaderText = new StiText(new RectangleD(0, titleHeight, ReportWidth - intLimite, findHeight));

                if (ReadPageData("showTableHeaderText").Trim().Length > 0)
                {
                    findheaderText.Text = ReadPageData("showTableHeaderText");
                }
                else//如果有标记说明
                {
                    findheaderText.Text = findStr_header;


                }

                findheaderText.Font = new Font("宋体", 9, FontStyle.Regular);
                findheaderText.HorAlignment = StiTextHorAlignment.Left;
                findheaderText.Margins = new StiMargins(3, 0, 3, 0);
                findheaderText.VertAlignment = StiVertAlignment.Top;
                findheaderText.Name = "HeaderText";

                headerBand.Components.Add(findheaderText);

                //打印时间
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    StiText printtimeText = new StiText(new RectangleD(ReportWidth - intLimite, titleHeight, intLimite, findHeight));
                    printtimeText.Text = "打印时间:" + DateTime.Now.ToString();
                    printtimeText.Font = new Font("宋体", 9, FontStyle.Regular);
                    printtimeText.Margins = new StiMargins(3, 3, 3, 0);
                    printtimeText.HorAlignment = StiTextHorAlignment.Right;

                    printtimeText.VertAlignment = StiVertAlignment.Top;
                    printtimeText.Name = "printtime";

                    headerBand.Components.Add(printtimeText);
                }
            }

            //显示主窗口显示的文本
            StiText MainTextHeader = new StiText(new RectangleD(0, (titleHeight + findHeight), ReportWidth, MainTextHeight));
            // The main text box starts right under the description line, or under the title when
            // that line is off. It is first laid out at full report width and narrowed after the
            // captions are placed.
            MainTextHeader.Text = MainText;

            MainTextHeader.Font = new Font("宋体", 9, FontStyle.Regular);
            MainTextHeader.HorAlignment = StiTextHorAlignment.Left;
            MainTextHeader.VertAlignment = StiVertAlignment.Center;
            MainTextHeader.Name = "myMaintext";
            MainTextHeader.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
            // Word wrap lets long main text break inside its fixed 1-unit height instead of
            // running past the right edge.
            MainTextHeader.WordWrap = true;

            headerBand.Components.Add(MainTextHeader);

            double startWidth = 0;

            //表头行的高度（含表头文字，以及下面的一个横线）
            float headerRowHeight = (float)0.7;
            double singwidth = 0;
            //增加一个表头的Text
             for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible)
                {
                    // Captions in this builder sit one MainTextHeight lower than in the plain
                    // builder.
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText headerName = new StiText(new RectangleD(startWidth,
                        titleHeight + findHeight+MainTextHeight , singwidth, headerRowHeight));

                    //正常的文字
                    headerName.Text = cfg.Columns[i].Header;

                        headerName.Font = new Font("宋体", 9, FontStyle.Regular);
                    headerName.HorAlignment = StiTextHorAlignment.Center;
                    headerName.VertAlignment = StiVertAlignment.Center;
                    headerName.Margins = new StiMargins(0, 0, 2, 0);
                    headerName.Name = "headerName" + i.ToString();

                    headerName.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                    headerBand.Components.Add(headerName);

                    startWidth += singwidth;
                }
            }

             //主窗口文本的长度，也是实际表格的长度
             MainTextHeader.Width = startWidth;

            // By this point the main text box has been narrowed to the summed rounded column
            // widths, so its border lines up with the table's right edge.
            StiDataBand dataBand = new StiDataBand();
            //设置数据栏的数据源为新表格的名称
             dataBand.DataSourceName = BandSource;
            dataBand.Height = headerRowHeight;   //决定表格线之上是否断开，原先0.8
            dataBand.Name = "DataBand";
            page.Components.Add(dataBand);

            //设置数据宽度
            startWidth = 0;

            //循环生成数据
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                //如果可以显示
                if (cfg.Columns[i].Visible)
                {
                    //判断此列数据是否是类型列
                    DataEdit un = new DataEdit();
                    // The same combo-input lookup as in the plain builder applies here: a
                    // non-blank result replaces the field name in the expression.
                    string refTArticle = un.GetComboxInputColumnName(BandSource, cfg.Columns[i].ColumnName.ToString()).Trim();
                    //返回了class中某列的字段名
                    string getproperyName = "";
                    if (refTArticle.Length > 0)
                    {
                        getproperyName = refTArticle;
                    }
                    else
                    {
                        getproperyName = cfg.Columns[i].ColumnName;
                    }
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText dataText = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                    // Dates, doubles and decimals each get their own format string; any other type
                    // prints raw.
                    if (cfg.Columns[i].DataType.ToString() == "System.DateTime")
                    {
                        string strshow = "{Format(\"{0:yyyy-MM-dd HH:mm}\"," + BandSource + "." + getproperyName + ")}";
                        dataText.Text = strshow;
                    }
                    else if (cfg.Columns[i].DataType.ToString() == "System.Double")
                    {
                        // N2 prints group separators and two decimals, so 1234.5 prints as
                        // 1,234.50 in an en-US culture.
                        dataText.Text = "{Format(\"{0:N2}\"," + BandSource + "." + getproperyName + ")}";
                    }
                    else if (cfg.Columns[i].DataType.ToString() == "System.Decimal")
                    {
                        // C2 on Decimal fields adds the current culture's currency symbol with two
                        // decimals.
                        dataText.Text = "{Format(\"{0:C2}\"," + BandSource + "." + getproperyName + ")}";
                    }                    
                    else
                        dataText.Text = "{" + BandSource + "." + getproperyName + "}";

                    dataText.Name = "fieldName" + i.ToString();
                    dataText.Font = new Font("宋体", 9, FontStyle.Regular);

                    //设置文本水平对齐方式
                    string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                    if (alignment == "Center")
                        dataText.HorAlignment = StiTextHorAlignment.Center;
                    else if (alignment == "Left")
                        dataText.HorAlignment = StiTextHorAlignment.Left;
                    else if (alignment == "Right")
                        dataText.HorAlignment = StiTextHorAlignment.Right;

                    dataText.VertAlignment = StiVertAlignment.Center;
                    dataText.Margins = new StiMargins(0, 0, 2, 0);

                    dataText.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                    dataBand.Components.Add(dataText);


                    startWidth += singwidth;
                }
            }           

            //增加一个页脚band上（合计行）
            StiFooterBand FootBand = new StiFooterBand();
            // Totals here depend only on the caller's flag, not on ynShowTotalbool as in the plain
            // builder.
            if (printsumbool)//如果合计行显示
            {
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    FootBand.Height = headerRowHeight + (float)0.7;//合计行+签章行
                }
                else
                {
                    // With totals on and no stamp row, the band holds just the 0.7 totals row.
                    FootBand.Height = (float)0.7;//只有合计行
                }

                FootBand.Name = "FooterBand";
                page.Components.Add(FootBand);
                startWidth = 0;
                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    if (cfg.Columns[i].Visible)
                    {
                        singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                        // As in the plain builder, the label box is placed at X 0 with the first
                        // visible column's width.
                        StiText sumrowfirst = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));
                        //合计这里设置为“合”，用来计算第一个字的规则宽度，只要合计行为"总计"，那么合计列宽就相等
                        sumrowfirst.Text = "合计";
                        sumrowfirst.Name = "sumrowfirst";
                        sumrowfirst.Font = new Font("宋体", 9, FontStyle.Regular);
                        sumrowfirst.HorAlignment = StiTextHorAlignment.Center;
                        sumrowfirst.VertAlignment = StiVertAlignment.Center;
                        sumrowfirst.Margins = new StiMargins(0, 0, 2, 0);
                        sumrowfirst.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                        FootBand.Components.Add(sumrowfirst);
                        break;//退出第一次循环，显示“合计”一行
                    }

                }
                StiText sumrow = null;

                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    if (cfg.Columns[i].Visible)
                    {

                        singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                        DataEdit myEdit = new DataEdit();
                        // The total list is read with true here, and the same flag is used in the
                        // check below.
                        ArrayList totalArr = myEdit.getTotalList(BandSource, true);
                        sumrow = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));
                        sumrow.Name = "sumrow" + i.ToString();

                        // The check always passes true, so the total list for that flag is used
                        // whatever the caller's context.
                        if (ynbhTotalRowbool(BandSource, i, true) )
                        {

                            // Only Double and Decimal columns get an aggregate in this builder. A
                            // listed column of another type keeps whatever text a new box starts
                            // with.
                            if (cfg.Columns[i].DataType.ToString() == "System.Double")
                            {
                                if (TotalRowWay == "求和")
                                {
                                    sumrow.Text = "{Format(\"{0:N2}\",Sum(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                                else if (TotalRowWay == "计数")
                                {
                                    // Count is formatted with N2 too, so 12 rows print as 12.00.
                                    sumrow.Text = "{Format(\"{0:N2}\",Count())}";
                                }
                                else if (TotalRowWay == "平均值")
                                {
                                    sumrow.Text = "{Format(\"{0:N2}\",Avg(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                                else if (TotalRowWay == "最大值")
                                {
                                    sumrow.Text = "{Format(\"{0:N2}\",Max(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                                else if (TotalRowWay == "最小值")
                                {
                                    sumrow.Text = "{Format(\"{0:N2}\",Min(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                            }
                            else if (cfg.Columns[i].DataType.ToString() == "System.Decimal")
                            {
                                if (TotalRowWay == "求和")
                                {
                                    // Decimal aggregates use currency formatting, matching how
                                    // their data cells are shown.
                                    sumrow.Text = "{Format(\"{0:C2}\",Sum(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                                else if (TotalRowWay == "计数")
                                {
                                    sumrow.Text = "{Format(\"{0:C2}\",Count())}";
                                }
                                else if (TotalRowWay == "平均值")
                                {
                                    sumrow.Text = "{Format(\"{0:C2}\",Avg(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                                else if (TotalRowWay == "最大值")
                                {
                                    sumrow.Text = "{Format(\"{0:C2}\",Max(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                                else if (TotalRowWay == "最小值")
                                {
                                    sumrow.Text = "{Format(\"{0:C2}\",Min(" + BandSource + "." + cfg.Columns[i].ColumnName + "))}";
                                }
                            }
                        }
                        else
                        {
                            sumrow.Text = "";
                        }

                        //设置字体
                        sumrow.Font = new Font("宋体", 9, FontStyle.Regular);
                        //设置文本水平对齐方式
                        string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                        if (alignment == "Center")
                            sumrow.HorAlignment = StiTextHorAlignment.Center;
                        else if (alignment == "Left")
                            sumrow.HorAlignment = StiTextHorAlignment.Left;
                        else if (alignment == "Right")
                            sumrow.HorAlignment = StiTextHorAlignment.Right;

                        sumrow.VertAlignment = StiVertAlignment.Center;
                        sumrow.Margins = new StiMargins(0, 0, 2, 0);

                        sumrow.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                        FootBand.Components.Add(sumrow);
                       
                        startWidth += singwidth;
                    }
                }                                               
            }

                //增加一个签章行
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    StiText qzrow = null;

                    // With totals on, the stamp row goes below them at y 0.7 in the band already
                    // on the page. With totals off, the band is added here and holds only the
                    // stamp row, at y 0.
                    if (printsumbool)
                    {
                        qzrow = new StiText(new RectangleD(0, 0.7, ReportWidth, headerRowHeight));
                    }
                    else
                    {
                        //隐藏合计行，强制显示签章行
                        FootBand.Name = "FooterBand";
                        page.Components.Add(FootBand);
                        // With no totals row above it, the stamp row starts at the top of the
                        // band.
                        qzrow = new StiText(new RectangleD(0, 0, ReportWidth, headerRowHeight));
                    }

                    // The margins on the stamp row are the same whether or not totals are shown.
                    qzrow.Margins = new StiMargins(0, 10, 2, 0);


                        qzrow.Font = new Font("宋体", 9, FontStyle.Regular);

                        if (ReadPageData("CustQZRowText").Trim().Length > 0)
                        {
                            qzrow.Text = ReadPageData("CustQZRowText").Trim();
                        }
                        else//如果有标记说明
                        {
                            qzrow.Text = custFootText;
                        }

                        qzrow.HorAlignment = StiTextHorAlignment.Left;
                        qzrow.Name = "FooterText";
                        qzrow.VertAlignment = StiVertAlignment.Center;

                        FootBand.Components.Add(qzrow);
                    
                }          

            //增加一个页脚band下（页脚）
           
            //页脚信息的高度（结合了页脚文字和页码信息）.pageNumber
            double showFooter = 0;
            //页脚文字信息的高度
            double footerRowHeiht = 0; 
            
            // The page footer logic matches the plain builder: at most one add, with footer text
            // on top and the page number beneath it.
            StiPageFooterBand pageFootBand = new StiPageFooterBand();

            if (Convert.ToBoolean(ReadPageData("pageFooterVisible")))
            {   
                //1.判断是否显示页码
                if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
                    showFooter = 0.5;
                //2.页脚文字的高度
                footerRowHeiht = (float)Convert.ToSingle(ReadPageData("pageFooterHeight")) / 10;
                // With footer text and page number both on, a stored height of 5 gives 0.5 + 0.5 =
                // 1.0.
                pageFootBand.Height = footerRowHeiht + showFooter;
                pageFootBand.Name = "pagefooterband";
                page.Components.Add(pageFootBand);

                StiText foottext = new StiText(new RectangleD(0, 0, ReportWidth, pageFootBand.Height - showFooter));
                foottext.Margins = new StiMargins(3, 3, 2, 0);
                foottext.Text = ReadPageData("pageFooterText");

                string[] fontstrarr = ReadPageData("pageFooterFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                if (ReadPageData("pageFooterAlign") == "左对齐")
                    foottext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageFooterAlign") == "居中")
                    foottext.HorAlignment = StiTextHorAlignment.Center;
                else
                    foottext.HorAlignment = StiTextHorAlignment.Right;

                foottext.Name = "pagefootertext";

                pageFootBand.Components.Add(foottext);
            }

            if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
            {
                // showFooter is reset so the number strip has its 0.5 height even when the
                // footer-text block was skipped.
                showFooter = (float)0.5;
                if (!Convert.ToBoolean(ReadPageData("pageFooterVisible")))
                {
                    pageFootBand.Height = footerRowHeiht + showFooter;
                    pageFootBand.Name = "pagefooterband";
                    page.Components.Add(pageFootBand);
                }

                // With footer text off, footerRowHeiht is 0 and the number sits at the top of its
                // 0.5-tall band.
                StiText pageNumbertext = new StiText(new RectangleD(0, footerRowHeiht, ReportWidth, showFooter));
                pageNumbertext.Margins = new StiMargins(3, 3, 2, 0);
                pageNumbertext.Text = "{PageNofM}";
                if (ReadPageData("pageAlign") == "左对齐")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageAlign") == "居中")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Center;
                else
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Right;

                pageNumbertext.Name = "pageNumbertext";

                pageFootBand.Components.Add(pageNumbertext);
            }

        }

        //判断当前列是否需要做合计
        private bool ynbhTotalRowbool(string tbname, int c, bool yngltbbool)
        {
            // Each entry of the total list is text of the form index|way, with a 1-based grid
            // column index. An entry 3|求和 matches c = 2 and sets TotalRowWay to 求和. The scan stops
            // at the first match, so with duplicate indexes the earlier entry wins.
            DataEdit myedit = new DataEdit();
            ArrayList Totalarr = myedit.getTotalList(tbname, yngltbbool);
            
            bool yntotal = false;
            int currentcolIndex = 0;
            // A non-matching entry clears TotalRowWay, so after a full miss it is empty. With an
            // empty list the loop never runs: the result is false and TotalRowWay keeps its
            // earlier value.
            for (int i = 0; i < Totalarr.Count; i++)
            {
                string[] totalArr = Totalarr[i].ToString().Split('|');

                // The index part must parse as an integer, and the way part must follow the bar,
                // or the entry cannot be read.
                currentcolIndex = Convert.ToInt32(totalArr[0].ToString());
                if ((currentcolIndex - 1) == c)
                {
                    yntotal = true;
                    // The way text is copied exactly as stored; the caller compares it against the
                    // five fixed aggregate names.
                    TotalRowWay = totalArr[1].ToString();
                    break;
                }
                else
                {
                    // Clearing on every miss means that only a matching entry leaves a way set
                    // after the loop.
                    TotalRowWay = "";
                }
            }

            // c is the grid column index including hidden columns, the same index the callers loop
            // over.
            return yntotal;
        }

        /*带序号的打印：没有打印时间和表格说明*/        
        // 用DataSet绘制报表--带序号
        private void loadPrintData(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool printRowIndex, bool printsumbool)
        {
            // Builds the variant with a leading 序号 (serial number) column that prints the row
            // number. The extra column takes grid column 0's width. Totals appear only when
            // printsumbool is set, and they sum just three named numeric columns.
            report = new StiReport();
            report.RegData(ds);
            //报表修订强制生效
            report.Dictionary.Synchronize();

            // A fresh report is created and registered each time, so the previous build's
            // components do not carry over.
            StiPage page = report.Pages[0];

            //设置打印机名称
            report.PrinterSettings.PrinterName = GetPageData("打印机名称");

            // The custom width and height in tenths are read before the margins, but they are used
            // only after the margins are set.
            float pwidth = Convert.ToSingle(GetPageData("自定纸张宽")) / 10;
            float pHeight = Convert.ToSingle(GetPageData("自定纸张高")) / 10;          

            //设置边距
            page.Margins.Left = Convert.ToSingle(GetPageData("左")) / 10;
            page.Margins.Right = Convert.ToSingle(GetPageData("右")) / 10;
            page.Margins.Top = Convert.ToSingle(GetPageData("上")) / 10;
            page.Margins.Bottom = Convert.ToSingle(GetPageData("下")) / 10;

            //如果不是自定义纸张
            if (GetPageData("是否自定纸张").ToString().ToLower() == "false")
            {
                PaperSize size = new PaperSize();
                page.PaperSize = size.Kind;

                if (GetPageData("打印方向").ToString().ToLower() == "true")
                    page.Orientation = StiPageOrientation.Portrait;
                else if (GetPageData("打印方向").ToString().ToLower() == "false")
                    page.Orientation = StiPageOrientation.Landscape;
            }
            else if (GetPageData("是否自定纸张").ToString().ToLower() == "true")//自定义纸张，宽高
            {
                PaperSize size = new PaperSize("Custom",
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张宽")) / 10),
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张高")) / 10));
                page.PaperSize = size.Kind;

                report.Pages[0].Page.Width = pwidth - page.Margins.Left - page.Margins.Right;
                report.Pages[0].Page.Height = pHeight - page.Margins.Top - page.Margins.Bottom;
            }

            //打印条件：
            //1、是否显示页眉、页脚  （pageHeaderBand、pageFooterBand用来显示页眉和页脚）
            //2、是否显示表格名称    （HeaderBan包含了表格名称和表头文字和打印时间）

            //如果打印页眉
            if (Convert.ToBoolean(ReadPageData("pageHeaderVisible")))
            {
                //增加一个页眉的Band
                StiPageHeaderBand pageHeaderBand = new StiPageHeaderBand();
                pageHeaderBand.Height = Convert.ToSingle(ReadPageData("PageHeaderHeight")) / 10;
                pageHeaderBand.Name = "pageheaderband";
                page.Components.Add(pageHeaderBand);

                //增加一个页眉文本
                StiText pHeaderText = new StiText(new RectangleD(0, 0, page.Width, pageHeaderBand.Height));

                if (ReadPageData("pageHeaderAlign") == "左对齐")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageHeaderAlign") == "居中")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Center;
                else
                    pHeaderText.HorAlignment = StiTextHorAlignment.Right;

                pHeaderText.VertAlignment = StiVertAlignment.Center;
                pHeaderText.Name = "pageheadertext";
                pHeaderText.Text = ReadPageData("pageHeaderText");
                string[] fontstrarr = ReadPageData("pageHeaderFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                pageHeaderBand.Components.Add(pHeaderText);
            }
            //--------------------------------------------------------

            //根据DataSet集中的表来建立报表
             //增加一个HeaderBand
            StiHeaderBand headerBand = new StiHeaderBand();
            headerBand.Height = 1;   //决定表格线之上是否断开，原先0.8
            headerBand.Name = "HeaderBand";
            page.Components.Add(headerBand);

            String BandSource = _TableName;
            
            //增加表头控件的宽度
            ArrayList headerW = new ArrayList();
            //每行的总宽度
            double totalW = 0;

            //报表的宽度
            double ReportWidth = page.Width;
            //计算每行的总列
            double firstColumn = 0;//火种序号列
            // The serial column is sized from grid column 0 whether or not that column is visible.
            // If column 0 is also visible, its width counts twice in totalW and it is drawn again
            // as a normal column.
            firstColumn = Convert.ToDouble(cfg.Columns[0].Width.ToString());
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                headerW.Add(cfg.Columns[i].Width.ToString());

                // Only visible columns add to totalW, but every width goes into headerW so that
                // the index lookups stay aligned.
                if (cfg.Columns[i].Visible)
                {
                    //连续添加可用Cell的宽度
                    totalW += Convert.ToDouble(cfg.Columns[i].Width.ToString());
                }
            }

            // Example: column 0 width 40 with visible widths 40 and 150 gives totalW 40 + 150 + 40
            // = 230. On a 23-unit page the factor is 0.1, so the serial cell is 4 wide and the
            // data cells are 4 and 15.
            totalW += firstColumn;
            //表头和表的宽度

            double singleColWidth = ReportWidth / totalW;//头的列宽:报表宽度除以表头文字总宽度，确定一个倍数
            //计算表格标题的高度
             float titleHeight = Convert.ToSingle(ReadPageData("titleHeight"))/10;
             float findHeight = 0;//计算标题下文本的高度

             // The title uses the full report width; the serial column affects only the table rows
             // below.
             StiText Mytitle = new StiText(new RectangleD(0, 0, ReportWidth, titleHeight));
            Mytitle.Name = "mytitle";
            //如果自定义了表头显示的内容，那么以自定义的为准，否则就显示全表的标题文本
            if (Convert.ToBoolean(ReadPageData("custTitlebool")))
            {
                Mytitle.Text = ReadPageData("custTitleText");
            }
            else
            {
                //如果选中了增加单位名称，那么打印表格的时候，自动添加单位名称
                string UnitName = "";
                if (Convert.ToBoolean(ReadPageData("showAddUninNamebool")))
                {
                    DataEdit myedit = new DataEdit();
                    UnitName = myedit.ReadCompanyInfo("CompanyName");
                
                }

                Mytitle.Text = UnitName + title;
            }
            string[] titleFontarr = ReadPageData("titleFont").Split('|');
            string titlefontfamily = titleFontarr[0].ToString();
            float titlefontSize = Convert.ToSingle(titleFontarr[1].ToString());
            string titlefontstr = titleFontarr[2].ToString();
            if (titlefontstr.Split(',').Length == 3)
            {
                Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold | FontStyle.Italic|FontStyle.Underline);
            }
            else if (titlefontstr.Split(',').Length == 2)
            {
                if (titlefontstr == "Italic, Underline")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic |FontStyle.Underline);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, (FontStyle)Enum.Parse(typeof(FontStyle), titlefontstr));
            }
            else
            {
                if (titlefontstr == "Bold")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold);
                else if (titlefontstr == "Italic")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic);
                else if (titlefontstr == "Regular")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Regular);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Underline);
            }

            System.Drawing.Color mycolor = System.Drawing.ColorTranslator.FromHtml(ReadPageData("titleFontColor"));
            Mytitle.TextBrush = new StiSolidBrush(mycolor);

            Mytitle.HorAlignment = StiTextHorAlignment.Center;
            Mytitle.VertAlignment = StiVertAlignment.Top;

            headerBand.Components.Add(Mytitle);
          

            //获得表头文字的高度
            if (Convert.ToBoolean(ReadPageData("showTableHeaderbool")))
            {
                // The description line adds 0.5 to the caption offset, exactly as in the plain
                // builder.
                findHeight = (float)0.5;
                int intLimite = 0;
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    intLimite = 5;
                }

                StiText findheaderText = new StiText(new RectangleD(0, titleHeight, ReportWidth - intLimite, findHeight));

                if (ReadPageData("showTableHeaderText").Trim().Length > 0)
                {
                    findheaderText.Text = ReadPageData("showTableHeaderText");
                }
                else//如果有标记说明
                {
                    findheaderText.Text = findStr_header;


                }

                findheaderText.Font = new Font("宋体", 9, FontStyle.Regular);
                findheaderText.HorAlignment = StiTextHorAlignment.Left;
                findheaderText.Margins = new StiMargins(3, 0, 3, 0);
                findheaderText.VertAlignment = StiVertAlignment.Top;
                findheaderText.Name = "HeaderText";

                headerBand.Components.Add(findheaderText);

                //打印时间
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    StiText printtimeText = new StiText(new RectangleD(ReportWidth - intLimite, titleHeight, intLimite, findHeight));
                    printtimeText.Text = "打印时间:" + DateTime.Now.ToString();
                    printtimeText.Font = new Font("宋体", 9, FontStyle.Regular);
                    printtimeText.Margins = new StiMargins(3, 3, 3, 0);
                    printtimeText.HorAlignment = StiTextHorAlignment.Right;

                    printtimeText.VertAlignment = StiVertAlignment.Top;
                    printtimeText.Name = "printtime";

                    headerBand.Components.Add(printtimeText);
                }



            }


            double startWidth = 0;

            //表头行的高度（含表头文字，以及下面的一个横线）
            float headerRowHeight = (float)0.7;
            double singwidth = 0;

            // A zero width for column 0 drops the serial column from the header, data and totals
            // rows alike, keeping all three in step.
            if (firstColumn > 0)//添加序号列
            {
                // The serial cell is scaled and rounded like any other column, so the captions
                // that follow start right after it.
                singwidth = Math.Round(firstColumn * singleColWidth, 2);
                StiText rowshowheaderName = new StiText(new RectangleD(startWidth,
                    titleHeight + findHeight, singwidth, headerRowHeight));

                //头的文字
                rowshowheaderName.Text = "序号";
                rowshowheaderName.Font = new Font("宋体", 9, FontStyle.Regular);

                rowshowheaderName.HorAlignment = StiTextHorAlignment.Center;
                rowshowheaderName.VertAlignment = StiVertAlignment.Center;
                rowshowheaderName.Margins = new StiMargins(0, 0, 2, 0);
                // The serial caption has a fixed name, distinct from the headerName names that use
                // a column index.
                rowshowheaderName.Name = "headerbh0";       
                rowshowheaderName.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);               
                headerBand.Components.Add(rowshowheaderName);
                startWidth += singwidth;
            }
            //增加头text
             for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible)
                {
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText headerName = new StiText(new RectangleD(startWidth,
                        titleHeight + findHeight, singwidth, headerRowHeight));

                    //头的文字
                    headerName.Text = cfg.Columns[i].Header;
                    headerName.Font = new Font("宋体", 9, FontStyle.Regular);

                    headerName.HorAlignment = StiTextHorAlignment.Center;
                    headerName.VertAlignment = StiVertAlignment.Center;
                    headerName.Margins = new StiMargins(0, 0, 2, 0);
                    headerName.Name = "headerName" + i.ToString();

                    headerName.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                    headerBand.Components.Add(headerName);

                    startWidth += singwidth;
                }
            }

            StiDataBand dataBand = new StiDataBand();
            //设置数据栏的数据源为新表格的名称
             dataBand.DataSourceName = BandSource;
            dataBand.Height = headerRowHeight;   //决定表格线之上是否断开，原先0.8
            dataBand.Name = "DataBand";
            page.Components.Add(dataBand);

            //设置数据宽度
            startWidth = 0;

            if (firstColumn > 0)
            {
                // The same width and condition as the caption keep the serial data cell under its
                // caption.
                singwidth = Math.Round(firstColumn * singleColWidth, 2);
                StiText rowshowdataText = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                
                // Line is the running row number inside the data band, starting at 1 for the first
                // record.
                rowshowdataText.Text = "{Line}";                  
                
                // The serial data cell has a fixed name, so it cannot clash with the fieldName
                // cells.
                rowshowdataText.Name = "hrowhi";
                rowshowdataText.Font = new Font("宋体", 9, FontStyle.Regular);                
              

                //设置文本水平对齐方式                  
                rowshowdataText.HorAlignment = StiTextHorAlignment.Center;                   

                rowshowdataText.VertAlignment = StiVertAlignment.Center;
                rowshowdataText.Margins = new StiMargins(0, 0, 2, 0);

                rowshowdataText.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                dataBand.Components.Add(rowshowdataText);
                startWidth += singwidth;
            }
            //循环生成数据
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                //如果可以显示
                if (cfg.Columns[i].Visible)
                {
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText dataText = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                    // This builder uses the grid column name directly, with no combo-input lookup,
                    // and formats only dates.
                    if (cfg.Columns[i].DataType.ToString() == "System.DateTime")
                    {
                        string strshow = "{Format(\"{0:yyyy-MM-dd HH:mm}\"," + BandSource + "." + cfg.Columns[i].ColumnName + ")}";
                        dataText.Text = strshow;
                    }
                    else
                        dataText.Text = "{" + BandSource + "." + cfg.Columns[i].ColumnName + "}";

                    dataText.Name = "fieldName" + i.ToString();
                    dataText.Font = new Font("宋体", 9, FontStyle.Regular);

                    //设置文本水平对齐方式
                    string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                    if (alignment == "Center")
                        dataText.HorAlignment = StiTextHorAlignment.Center;
                    else if (alignment == "Left")
                        dataText.HorAlignment = StiTextHorAlignment.Left;
                    else if (alignment == "Right")
                        dataText.HorAlignment = StiTextHorAlignment.Right;

                    dataText.VertAlignment = StiVertAlignment.Center;
                    dataText.Margins = new StiMargins(0, 0, 2, 0);

                    dataText.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                    dataBand.Components.Add(dataText);


                    startWidth += singwidth;
                }
            }           

            //增加一个页脚band上（合计行）
            StiFooterBand FootBand = new StiFooterBand();
            // Totals here depend only on the caller's printsumbool flag.
            if (printsumbool)
            {
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    FootBand.Height = headerRowHeight + (float)0.7;//合计行+签章行
                }
                else
                {
                    FootBand.Height = (float)0.7;//只有合计行
                }

                FootBand.Name = "FooterBand";
                page.Components.Add(FootBand);
                startWidth = 0;

                // The 合计 label sits in the serial column, and startWidth moves past it so that the
                // totals cells line up with the data cells.
                if (firstColumn > 0)
                {
                    singwidth = Math.Round(firstColumn * singleColWidth, 2);
                    StiText sumrowfirst = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));
                    //合计这里设置为“合”，用来计算第一个字的规则宽度，只要合计行为"总计"，那么合计列宽就相等
                    sumrowfirst.Text = "合计";
                    sumrowfirst.Name = "sumrowfirst";
                    sumrowfirst.Font = new Font("宋体", 9, FontStyle.Regular);
                    sumrowfirst.HorAlignment = StiTextHorAlignment.Center;
                    sumrowfirst.VertAlignment = StiVertAlignment.Center;
                    sumrowfirst.Margins = new StiMargins(0, 0, 2, 0);
                    sumrowfirst.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                    FootBand.Components.Add(sumrowfirst);
                    // Without the serial column there is no 合计 label, and totals start at X 0.
                    startWidth += singwidth;
                }

                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    if (cfg.Columns[i].Visible)
                    {


                        singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                        // Each visible column gets a bordered cell even when it has nothing to
                        // total, keeping the grid lines complete.
                        StiText sumrow = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                        //在合计行中，可以在相应的列显示总合计，
                        //这个可以根据实际情况进行调整，这里默认将数量和金额进行合计
                        //“数量”：ColPQty, “金额”：PAmount, “重量”： 
                        if (cfg.Columns[i].DataType.ToString()=="System.Double" || cfg.Columns[i].DataType.ToString() == "System.Decimal")
                        {
                            // Only Double or Decimal columns named ProductNumber, ProductAmount or
                            // ckAmount are summed. Other numeric columns keep a new box's default
                            // text, and non-numeric columns get an empty string.
                            if (cfg.Columns[i].ColumnName == "ProductNumber"
                                || cfg.Columns[i].ColumnName == "ProductAmount"
                                || cfg.Columns[i].ColumnName == "ckAmount")
                            {
                                sumrow.Text = "{Sum(" + BandSource + "." + cfg.Columns[i].ColumnName + ")}";
                            }                             
                        }
                        else
                        {
                            // Non-numeric columns are given an explicit empty text.
                            sumrow.Text = "";
                        }

                        sumrow.Name = "sumrow" + i.ToString();
                        //设置字体
                        sumrow.Font = new Font("宋体", 9, FontStyle.Regular);
                        //设置文本水平对齐方式
                        string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                        if (alignment == "Center")
                            sumrow.HorAlignment = StiTextHorAlignment.Center;
                        else if (alignment == "Left")
                            sumrow.HorAlignment = StiTextHorAlignment.Left;
                        else if (alignment == "Right")
                            sumrow.HorAlignment = StiTextHorAlignment.Right;

                        sumrow.VertAlignment = StiVertAlignment.Center;
                        sumrow.Margins = new StiMargins(0, 0, 2, 0);

                        sumrow.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                        FootBand.Components.Add(sumrow);
                       
                        startWidth += singwidth;
                    }
                }
            }
            

                //增加一个签章行
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    StiText qzrow = null;

                    if (printsumbool)
                    {
                        // Below a totals row, the stamp row starts at y 0.7, matching the 0.7 row
                        // height.
                        qzrow = new StiText(new RectangleD(0, 0.7, ReportWidth, headerRowHeight));
                    }
                    else
                    {
                        // Without totals, the footer band is added to the page only here, for the
                        // stamp row.
                        FootBand.Name = "FooterBand";
                        page.Components.Add(FootBand);
                        qzrow = new StiText(new RectangleD(0, 0, ReportWidth, headerRowHeight));
                    }

                    qzrow.Margins = new StiMargins(0, 10, 2, 0);


                        qzrow.Font = new Font("宋体", 9, FontStyle.Regular);

                        if (ReadPageData("CustQZRowText").Trim().Length > 0)
                        {
                            qzrow.Text = ReadPageData("CustQZRowText").Trim();
                        }
                        else//如果有标记说明
                        {
                            qzrow.Text = custFootText;
                        }

                        qzrow.HorAlignment = StiTextHorAlignment.Left;
                        qzrow.Name = "FooterText";
                        qzrow.VertAlignment = StiVertAlignment.Center;

                        FootBand.Components.Add(qzrow);
                    
                }                     

            //增加一个页脚band下（页脚）           
            //页脚信息的高度（结合了页脚文字和页码信息）.pageNumber
            double showFooter = 0;
            //页脚文字信息的高度
            double footerRowHeiht = 0; 
            
            // The page footer follows the same two-step build as the other variants, so the page
            // number always sits below any footer text.
            StiPageFooterBand pageFootBand = new StiPageFooterBand();

            if (Convert.ToBoolean(ReadPageData("pageFooterVisible")))
            {   
                //1.判断是否显示页码
                if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
                    showFooter = 0.5;
                //2.页脚文字的高度
                footerRowHeiht = (float)Convert.ToSingle(ReadPageData("pageFooterHeight")) / 10;
                pageFootBand.Height = footerRowHeiht + showFooter;
                pageFootBand.Name = "pagefooterband";
                page.Components.Add(pageFootBand);

                StiText foottext = new StiText(new RectangleD(0, 0, ReportWidth, pageFootBand.Height - showFooter));
                foottext.Margins = new StiMargins(3, 3, 2, 0);
                foottext.Text = ReadPageData("pageFooterText");

                string[] fontstrarr = ReadPageData("pageFooterFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                if (ReadPageData("pageFooterAlign") == "左对齐")
                    foottext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageFooterAlign") == "居中")
                    foottext.HorAlignment = StiTextHorAlignment.Center;
                else
                    foottext.HorAlignment = StiTextHorAlignment.Right;

                foottext.Name = "pagefootertext";

                pageFootBand.Components.Add(foottext);
            }

            // If both footer options are off, no page footer band is added at all.
            if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
            {
                showFooter = (float)0.5;
                if (!Convert.ToBoolean(ReadPageData("pageFooterVisible")))
                {
                    pageFootBand.Height = footerRowHeiht + showFooter;
                    pageFootBand.Name = "pagefooterband";
                    page.Components.Add(pageFootBand);
                }

                StiText pageNumbertext = new StiText(new RectangleD(0, footerRowHeiht, ReportWidth, showFooter));
                pageNumbertext.Margins = new StiMargins(3, 3, 2, 0);
                pageNumbertext.Text = "{PageNofM}";
                if (ReadPageData("pageAlign") == "左对齐")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageAlign") == "居中")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Center;
                else
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Right;

                pageNumbertext.Name = "pageNumbertext";

                pageFootBand.Components.Add(pageNumbertext);
            }       
        }


        //带序号的打印：没有打印时间和表格说明--三参数
        private void loadPrintData(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool printRowIndex, bool printsumbool, bool sqlbool)
        {
            // Builds the serial-number variant bound to the first DataSet table by that table's
            // own name, while TableName still selects the settings rows. When totals are on, every
            // Double or Decimal column is summed. A GeneralCenter alignment prints right-aligned
            // in both data and totals rows.
            report = new StiReport();
            report.RegData(ds);
            //报表修订强制生效
            report.Dictionary.Synchronize();

            StiPage page = report.Pages[0];

            //设置打印机名称
            report.PrinterSettings.PrinterName = GetPageData("打印机名称");

            float pwidth = Convert.ToSingle(GetPageData("自定纸张宽")) / 10;
            float pHeight = Convert.ToSingle(GetPageData("自定纸张高")) / 10;          

            //设置边距
            page.Margins.Left = Convert.ToSingle(GetPageData("左")) / 10;
            page.Margins.Right = Convert.ToSingle(GetPageData("右")) / 10;
            page.Margins.Top = Convert.ToSingle(GetPageData("上")) / 10;
            page.Margins.Bottom = Convert.ToSingle(GetPageData("下")) / 10;

            //如果不是自定义纸张
            if (GetPageData("是否自定纸张").ToString().ToLower() == "false")
            {
                PaperSize size = new PaperSize();
                page.PaperSize = size.Kind;

                if (GetPageData("打印方向").ToString().ToLower() == "true")
                    page.Orientation = StiPageOrientation.Portrait;
                else if (GetPageData("打印方向").ToString().ToLower() == "false")
                    page.Orientation = StiPageOrientation.Landscape;
            }
            else if (GetPageData("是否自定纸张").ToString().ToLower() == "true")//自定义纸张，宽高
            {
                PaperSize size = new PaperSize("Custom",
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张宽")) / 10),
                                 Convert.ToInt32(Convert.ToInt32(GetPageData("自定纸张高")) / 10));
                page.PaperSize = size.Kind;

                report.Pages[0].Page.Width = pwidth - page.Margins.Left - page.Margins.Right;
                report.Pages[0].Page.Height = pHeight - page.Margins.Top - page.Margins.Bottom;
            }

            //打印条件：
            //1、是否显示页眉、页脚  （pageHeaderBand、pageFooterBand用来显示页眉和页脚）
            //2、是否显示表格名称    （HeaderBan包含了表格名称和表头文字和打印时间）

            //如果打印页眉
            if (Convert.ToBoolean(ReadPageData("pageHeaderVisible")))
            {
                //增加一个页眉的Band
                StiPageHeaderBand pageHeaderBand = new StiPageHeaderBand();
                pageHeaderBand.Height = Convert.ToSingle(ReadPageData("PageHeaderHeight")) / 10;
                pageHeaderBand.Name = "pageheaderband";
                page.Components.Add(pageHeaderBand);

                //增加一个页眉文本
                StiText pHeaderText = new StiText(new RectangleD(0, 0, page.Width, pageHeaderBand.Height));

                if (ReadPageData("pageHeaderAlign") == "左对齐")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageHeaderAlign") == "居中")
                    pHeaderText.HorAlignment = StiTextHorAlignment.Center;
                else
                    pHeaderText.HorAlignment = StiTextHorAlignment.Right;

                pHeaderText.VertAlignment = StiVertAlignment.Center;
                pHeaderText.Name = "pageheadertext";
                pHeaderText.Text = ReadPageData("pageHeaderText");
                string[] fontstrarr = ReadPageData("pageHeaderFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        pHeaderText.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                pageHeaderBand.Components.Add(pHeaderText);
            }
            //--------------------------------------------------------

            //根据DataSet集中的表来建立报表
             //增加一个HeaderBand
            StiHeaderBand headerBand = new StiHeaderBand();
            headerBand.Height = 1;   //决定表格线之上是否断开，原先0.8
            headerBand.Name = "HeaderBand";
            page.Components.Add(headerBand);

             String BandSource = _TableName;
            
            //增加表头控件的宽度
            ArrayList headerW = new ArrayList();
            //每行的总宽度
            double totalW = 0;

            //报表的宽度
            double ReportWidth = page.Width;
            //计算每行的总列
            double firstColumn = 0;//火种序号列
            // As in the other serial builder, the serial width is always taken from grid column 0.
            firstColumn = Convert.ToDouble(cfg.Columns[0].Width.ToString());
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                headerW.Add(cfg.Columns[i].Width.ToString());

                if (cfg.Columns[i].Visible)
                {
                    //连续添加可用Cell的宽度
                    totalW += Convert.ToDouble(cfg.Columns[i].Width.ToString());
                }
            }

            // The serial width is added once more after the loop, so the scale factor covers it
            // too.
            totalW += firstColumn;
            //表头和表的宽度

            double singleColWidth = ReportWidth / totalW;//头的列宽:报表宽度除以表头文字总宽度，确定一个倍数
            //计算表格标题的高度
             float titleHeight = Convert.ToSingle(ReadPageData("titleHeight"))/10;
             float findHeight = 0;//计算标题下文本的高度

             StiText Mytitle = new StiText(new RectangleD(0, 0, ReportWidth, titleHeight));
            Mytitle.Name = "mytitle";
            //如果自定义了表头显示的内容，那么以自定义的为准，否则就显示全表的标题文本
            if (Convert.ToBoolean(ReadPageData("custTitlebool")))
            {
                Mytitle.Text = ReadPageData("custTitleText");
            }
            else
            {
                //如果选中了增加单位名称，那么打印表格的时候，自动添加单位名称
                string UnitName = "";
                if (Convert.ToBoolean(ReadPageData("showAddUninNamebool")))
                {
                    DataEdit myedit = new DataEdit();
                    UnitName = myedit.ReadCompanyInfo("CompanyName");
                
                }

                Mytitle.Text = UnitName + title;
            }
            string[] titleFontarr = ReadPageData("titleFont").Split('|');
            string titlefontfamily = titleFontarr[0].ToString();
            float titlefontSize = Convert.ToSingle(titleFontarr[1].ToString());
            string titlefontstr = titleFontarr[2].ToString();
            if (titlefontstr.Split(',').Length == 3)
            {
                Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold | FontStyle.Italic|FontStyle.Underline);
            }
            else if (titlefontstr.Split(',').Length == 2)
            {
                if (titlefontstr == "Italic, Underline")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic |FontStyle.Underline);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, (FontStyle)Enum.Parse(typeof(FontStyle), titlefontstr));
            }
            else
            {
                if (titlefontstr == "Bold")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Bold);
                else if (titlefontstr == "Italic")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Italic);
                else if (titlefontstr == "Regular")
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Regular);
                else
                    Mytitle.Font = new Font(titlefontfamily, titlefontSize, FontStyle.Underline);
            }

            System.Drawing.Color mycolor = System.Drawing.ColorTranslator.FromHtml(ReadPageData("titleFontColor"));
            Mytitle.TextBrush = new StiSolidBrush(mycolor);

            Mytitle.HorAlignment = StiTextHorAlignment.Center;
            Mytitle.VertAlignment = StiVertAlignment.Top;

            headerBand.Components.Add(Mytitle);
          

            //获得表头文字的高度
            if (Convert.ToBoolean(ReadPageData("showTableHeaderbool")))
            {
                findHeight = (float)0.5;
                int intLimite = 0;
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    intLimite = 5;
                }

                StiText findheaderText = new StiText(new RectangleD(0, titleHeight, ReportWidth - intLimite, findHeight));

                if (ReadPageData("showTableHeaderText").Trim().Length > 0)
                {
                    findheaderText.Text = ReadPageData("showTableHeaderText");
                }
                else//如果有标记说明
                {
                    findheaderText.Text = findStr_header;


                }

                findheaderText.Font = new Font("宋体", 9, FontStyle.Regular);
                findheaderText.HorAlignment = StiTextHorAlignment.Left;
                findheaderText.Margins = new StiMargins(3, 0, 3, 0);
                findheaderText.VertAlignment = StiVertAlignment.Top;
                findheaderText.Name = "HeaderText";

                headerBand.Components.Add(findheaderText);

                //打印时间
                if (Convert.ToBoolean(ReadPageData("showPrintTimebool")))
                {
                    StiText printtimeText = new StiText(new RectangleD(ReportWidth - intLimite, titleHeight, intLimite, findHeight));
                    printtimeText.Text = "打印时间:" + DateTime.Now.ToString();
                    printtimeText.Font = new Font("宋体", 9, FontStyle.Regular);
                    printtimeText.Margins = new StiMargins(3, 3, 3, 0);
                    printtimeText.HorAlignment = StiTextHorAlignment.Right;

                    printtimeText.VertAlignment = StiVertAlignment.Top;
                    printtimeText.Name = "printtime";

                    headerBand.Components.Add(printtimeText);
                }



            }
            
            double startWidth = 0;

            //表头行的高度（含表头文字，以及下面的一个横线）
            float headerRowHeight = (float)0.7;
            double singwidth = 0;

            // A positive width for column 0 adds the serial caption in front of the grid captions.
            if (firstColumn > 0)//添加序号列
            {
                singwidth = Math.Round(firstColumn * singleColWidth, 2);
                StiText rowshowheaderName = new StiText(new RectangleD(startWidth,
                    titleHeight + findHeight, singwidth, headerRowHeight));

                //头的文字
                rowshowheaderName.Text = "序号";
                rowshowheaderName.Font = new Font("宋体", 9, FontStyle.Regular);

                rowshowheaderName.HorAlignment = StiTextHorAlignment.Center;
                rowshowheaderName.VertAlignment = StiVertAlignment.Center;
                rowshowheaderName.Margins = new StiMargins(0, 0, 2, 0);
                rowshowheaderName.Name = "headerbh0";       
                rowshowheaderName.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);               
                headerBand.Components.Add(rowshowheaderName);
                startWidth += singwidth;
            }
            //增加头text
             for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible)
                {
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText headerName = new StiText(new RectangleD(startWidth,
                        titleHeight + findHeight, singwidth, headerRowHeight));

                    //头的文字
                    headerName.Text = cfg.Columns[i].Header;
                    headerName.Font = new Font("宋体", 9, FontStyle.Regular);

                    headerName.HorAlignment = StiTextHorAlignment.Center;
                    headerName.VertAlignment = StiVertAlignment.Center;
                    headerName.Margins = new StiMargins(0, 0, 2, 0);
                    headerName.Name = "headerName" + i.ToString();

                    headerName.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                    headerBand.Components.Add(headerName);

                    startWidth += singwidth;
                }
            }

            // The band binds to ds.Tables[0] by that table's name, so that name, not TableName,
            // must prefix the field expressions below; sqlsource holds it for that purpose.
            StiDataBand dataBand = new StiDataBand();
            //设置数据栏的数据源为新表格的名称
             dataBand.DataSourceName = ds.Tables[0].TableName;
            dataBand.Height = headerRowHeight;   //决定表格线之上是否断开，原先0.8
            dataBand.Name = "DataBand";
            page.Components.Add(dataBand);

            //设置数据宽度
            startWidth = 0;

            // The serial data cell is placed first so that the data cells start at the same X as
            // their captions.
            if (firstColumn > 0)
            {
                singwidth = Math.Round(firstColumn * singleColWidth, 2);
                StiText rowshowdataText = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                
                // The row number comes from the band itself and does not depend on any field of
                // the first table.
                rowshowdataText.Text = "{Line}";                  
                
                rowshowdataText.Name = "hrowhi";
                rowshowdataText.Font = new Font("宋体", 9, FontStyle.Regular);                
              

                //设置文本水平对齐方式                  
                rowshowdataText.HorAlignment = StiTextHorAlignment.Center;                   

                rowshowdataText.VertAlignment = StiVertAlignment.Center;
                rowshowdataText.Margins = new StiMargins(0, 0, 2, 0);

                rowshowdataText.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                dataBand.Components.Add(rowshowdataText);
                startWidth += singwidth;
            }
            //循环生成数据
            string sqlsource = ds.Tables[0].TableName;

            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                //如果可以显示
                if (cfg.Columns[i].Visible)
                {
                    // Widths still come from headerW, indexed by grid column, so they match the
                    // captions drawn above.
                    singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                    StiText dataText = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                    if (cfg.Columns[i].DataType.ToString() == "System.DateTime")
                    {
                        // For date columns, the format expression is prefixed with the first
                        // table's name rather than TableName.
                        string strshow = "{Format(\"{0:yyyy-MM-dd HH:mm}\"," + sqlsource + "." + cfg.Columns[i].ColumnName + ")}";
                        dataText.Text = strshow;
                    }
                    else
                        dataText.Text = "{" + sqlsource + "." + cfg.Columns[i].ColumnName + "}";

                    dataText.Name = "fieldName" + i.ToString();
                    dataText.Font = new Font("宋体", 9, FontStyle.Regular);

                    //设置文本水平对齐方式
                    string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                    // GeneralCenter is mapped to right alignment before the exact names are tried;
                    // other unknown values keep the default.
                    if (alignment == "GeneralCenter")
                        dataText.HorAlignment = StiTextHorAlignment.Right;
                    else if (alignment == "Center")
                        dataText.HorAlignment = StiTextHorAlignment.Center;
                    else if (alignment == "Left")
                        dataText.HorAlignment = StiTextHorAlignment.Left;
                    else if (alignment == "Right")
                        dataText.HorAlignment = StiTextHorAlignment.Right;

                    dataText.VertAlignment = StiVertAlignment.Center;
                    dataText.Margins = new StiMargins(0, 0, 2, 0);

                    dataText.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                    dataBand.Components.Add(dataText);


                    startWidth += singwidth;
                }
            }           

            //增加一个页脚band上（合计行）
            StiFooterBand FootBand = new StiFooterBand();
            // Totals appear only when the caller asks, just as in the other serial builder.
            if (printsumbool)
            {
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    FootBand.Height = headerRowHeight + (float)0.7;//合计行+签章行
                }
                else
                {
                    FootBand.Height = (float)0.7;//只有合计行
                }

                FootBand.Name = "FooterBand";
                page.Components.Add(FootBand);
                startWidth = 0;

                // The 合计 label again occupies the serial column, and the totals start after it.
                if (firstColumn > 0)
                {
                    singwidth = Math.Round(firstColumn * singleColWidth, 2);
                    StiText sumrowfirst = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));
                    //合计这里设置为“合”，用来计算第一个字的规则宽度，只要合计行为"总计"，那么合计列宽就相等
                    sumrowfirst.Text = "合计";
                    sumrowfirst.Name = "sumrowfirst";
                    sumrowfirst.Font = new Font("宋体", 9, FontStyle.Regular);
                    sumrowfirst.HorAlignment = StiTextHorAlignment.Center;
                    sumrowfirst.VertAlignment = StiVertAlignment.Center;
                    sumrowfirst.Margins = new StiMargins(0, 0, 2, 0);
                    sumrowfirst.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);
                    FootBand.Components.Add(sumrowfirst);
                    startWidth += singwidth;
                }

                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    if (cfg.Columns[i].Visible)
                    {


                        singwidth = Math.Round(Convert.ToDouble(headerW[i].ToString()) * singleColWidth, 2);
                        // Every Double or Decimal column gets a Sum over the first table, and all
                        // other columns get an empty cell. The total list is not consulted here.
                        StiText sumrow = new StiText(new RectangleD(startWidth, 0, singwidth, headerRowHeight));

                        //在合计行中，对数值列显示总合计

                        if (cfg.Columns[i].DataType.ToString() == "System.Double" || cfg.Columns[i].DataType.ToString() == "System.Decimal")
                            sumrow.Text = "{Sum(" + sqlsource + "." + cfg.Columns[i].ColumnName + ")}";
                        else
                            sumrow.Text = "";
                        sumrow.Name = "sumrow" + i.ToString();
                        //设置字体
                        sumrow.Font = new Font("宋体", 9, FontStyle.Regular);
                        //设置文本水平对齐方式
                        string alignment = cfg.Columns[i].HorizontalAlignment.ToString();
                        // Totals use the same alignment mapping as the data cells, so the sums
                        // line up under their column values.
                        if (alignment == "GeneralCenter")
                            sumrow.HorAlignment = StiTextHorAlignment.Right;
                        else if (alignment == "Center")
                            sumrow.HorAlignment = StiTextHorAlignment.Center;
                        else if (alignment == "Left")
                            sumrow.HorAlignment = StiTextHorAlignment.Left;
                        else if (alignment == "Right")
                            sumrow.HorAlignment = StiTextHorAlignment.Right;

                        sumrow.VertAlignment = StiVertAlignment.Center;
                        sumrow.Margins = new StiMargins(0, 0, 2, 0);

                        sumrow.Border = new StiBorder(StiBorderSides.All, Color.Black, 1, StiPenStyle.Solid);

                        FootBand.Components.Add(sumrow);
                       
                        startWidth += singwidth;
                    }
                }
            }
           

                //增加一个签章行
                if (Convert.ToBoolean(ReadPageData("showQZRowbool")))
                {
                    StiText qzrow = null;

                    // The stamp row's position depends on whether a totals row was added, exactly
                    // as in the other builders.
                    if (printsumbool)
                    {
                        qzrow = new StiText(new RectangleD(0, 0.7, ReportWidth, headerRowHeight));
                    }
                    else
                    {
                        FootBand.Name = "FooterBand";
                        page.Components.Add(FootBand);
                        qzrow = new StiText(new RectangleD(0, 0, ReportWidth, headerRowHeight));
                    }

                    qzrow.Margins = new StiMargins(0, 10, 2, 0);


                        qzrow.Font = new Font("宋体", 9, FontStyle.Regular);

                        if (ReadPageData("CustQZRowText").Trim().Length > 0)
                        {
                            qzrow.Text = ReadPageData("CustQZRowText").Trim();
                        }
                        else//如果有标记说明
                        {
                            qzrow.Text = custFootText;
                        }

                        qzrow.HorAlignment = StiTextHorAlignment.Left;
                        qzrow.Name = "FooterText";
                        qzrow.VertAlignment = StiVertAlignment.Center;

                        FootBand.Components.Add(qzrow);
                    
                }                     

            //增加一个页脚band下（页脚）           
            //页脚信息的高度（结合了页脚文字和页码信息）.pageNumber
            double showFooter = 0;
            //页脚文字信息的高度
            double footerRowHeiht = 0; 
            
            // The page footer steps match the other builders, with footer text on top and the page
            // number below.
            StiPageFooterBand pageFootBand = new StiPageFooterBand();

            if (Convert.ToBoolean(ReadPageData("pageFooterVisible")))
            {   
                //1.判断是否显示页码
                if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
                    showFooter = 0.5;
                //2.页脚文字的高度
                footerRowHeiht = (float)Convert.ToSingle(ReadPageData("pageFooterHeight")) / 10;
                pageFootBand.Height = footerRowHeiht + showFooter;
                pageFootBand.Name = "pagefooterband";
                page.Components.Add(pageFootBand);

                StiText foottext = new StiText(new RectangleD(0, 0, ReportWidth, pageFootBand.Height - showFooter));
                foottext.Margins = new StiMargins(3, 3, 2, 0);
                foottext.Text = ReadPageData("pageFooterText");

                string[] fontstrarr = ReadPageData("pageFooterFont").Split('|');
                string fontfamily = fontstrarr[0].ToString();
                float fontSize = Convert.ToSingle(fontstrarr[1].ToString());
                string fontstr = fontstrarr[2].ToString();
                if (fontstr.Split(',').Length == 3)
                {
                    foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                }
                else if (fontstr.Split(',').Length == 2)
                {
                    if (fontstr == "Italic, Underline")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic | FontStyle.Underline);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, (FontStyle)Enum.Parse(typeof(FontStyle), fontstr));
                }
                else
                {
                    if (fontstr == "Bold")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Bold);
                    else if (fontstr == "Italic")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Italic);
                    else if (fontstr == "Regular")
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Regular);
                    else
                        foottext.Font = new Font(fontfamily, fontSize, FontStyle.Underline);
                }

                if (ReadPageData("pageFooterAlign") == "左对齐")
                    foottext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageFooterAlign") == "居中")
                    foottext.HorAlignment = StiTextHorAlignment.Center;
                else
                    foottext.HorAlignment = StiTextHorAlignment.Right;

                foottext.Name = "pagefootertext";

                pageFootBand.Components.Add(foottext);
            }

            // The page number alone yields a 0.5-tall band, with the number at y 0.
            if (Convert.ToBoolean(ReadPageData("showPageNumberbool")))
            {
                showFooter = (float)0.5;
                if (!Convert.ToBoolean(ReadPageData("pageFooterVisible")))
                {
                    pageFootBand.Height = footerRowHeiht + showFooter;
                    pageFootBand.Name = "pagefooterband";
                    page.Components.Add(pageFootBand);
                }

                StiText pageNumbertext = new StiText(new RectangleD(0, footerRowHeiht, ReportWidth, showFooter));
                pageNumbertext.Margins = new StiMargins(3, 3, 2, 0);
                pageNumbertext.Text = "{PageNofM}";
                if (ReadPageData("pageAlign") == "左对齐")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Left;
                else if (ReadPageData("pageAlign") == "居中")
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Center;
                else
                    pageNumbertext.HorAlignment = StiTextHorAlignment.Right;

                pageNumbertext.Name = "pageNumbertext";

                pageFootBand.Components.Add(pageNumbertext);
            }       
        }
        //读取页面配置参数
        private string ReadPageData(string filedName)
        {   
            // Reads one column, named by filedName, from the sys_Setup_0 row for the current table
            // and returns its first cell as text. Each call runs its own query, so a builder makes
            // many queries per report.
            DataEdit myEdit = new DataEdit();          
            DataTable myDt = new DataTable();

            string safeTableName = (_TableName ?? "").Replace("'", "''");
            // The column name goes into the SQL text as given. Single quotes in the table name are
            // doubled so that the name stays inside its quoted literal.
            myDt = myEdit.getTable("select " + filedName + " from sys_Setup_0 where tableName='" + safeTableName + "'");

            // A matching row must exist, because the first row is read without a check. A DBNull
            // cell comes back as an empty string.
            return myDt.Rows[0].ItemArray[0].ToString();
        }

        #region 打印带主表显示的报表
        /// <summary>
        /// Builds the main-text variant, renders it for WPF and hands it to the preview window.
        /// ShowDialog blocks until that window closes.
        /// </summary>
        public void PrintPreviewWithMainTb(string title,C1FlexGrid cfg,DataSet ds,string findStr_header,string custFootText,string MainText,bool printsumbool)
        {
            // Building must finish before rendering, since rendering reads the report field that
            // the builder replaces.
            this.loadPrintDataWithMainTb(title,cfg,ds,findStr_header,custFootText,MainText,printsumbool);

            // The preview window receives the already rendered report through myReport before it
            // is shown modally.
            wdfPrintPriew pw = new wdfPrintPriew();
            report.RenderWithWpf();
            pw.myReport = report;
            pw.ShowDialog();
        }

        /// <summary>
        /// Builds the main-text variant and prints it through the WPF print path, without a
        /// preview.
        /// </summary>
        public void PrintWithMainTb(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, string MainText, bool printsumbool)
        {
            this.loadPrintDataWithMainTb(title, cfg, ds, findStr_header, custFootText, MainText, printsumbool);
            // The report is rendered first, so that the WPF print call has pages to print.
            report.RenderWithWpf();
            report.PrintWithWpf();
            
        }
        #endregion

        #region 打印普通报表
        //打印预览
        public void PrintPreview(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool ynglbool = false)
        {
            // ynglbool defaults to false and is passed on to both the totals decision and the
            // total-list check in the plain builder.
            this.loadPrintData(title, cfg, ds, findStr_header, custFootText, ynglbool);

            // The plain preview uses the same WPF render-then-show sequence as the main-text
            // preview.
            wdfPrintPriew pw = new wdfPrintPriew();
            report.RenderWithWpf();
            pw.myReport = report;
            pw.ShowDialog();
        }

        //直接打印
        public void Print(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool ynglbool = false)
        {
            // Direct printing uses the plain builder with the same arguments as its preview.
            this.loadPrintData(title, cfg, ds, findStr_header, custFootText,ynglbool);
            //直接打印
            report.Render();
            // The report is rendered before printing; false is the show-dialog argument, so output
            // goes to the printer named in the page settings without a prompt.
            report.Print(false);
        }

        /// <summary>
        /// Previews the serial-number variant; printsumbool decides whether the totals row is
        /// built.
        /// </summary>
        public void PrintPreview(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool printRowIndex, bool printsumbool)
        {
            this.loadPrintData(title, cfg, ds, findStr_header, custFootText, printRowIndex, printsumbool);

            //打印预览
            wdfPrintPriew pw = new wdfPrintPriew();
            // RenderWithWpf prepares the pages for the WPF preview window instead of the standard
            // render.
            report.RenderWithWpf();
            pw.myReport = report;
            pw.ShowDialog();


        }

        /// <summary>
        /// Previews the variant bound to the first DataSet table by its own name.
        /// </summary>
        public void PrintPreview(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool printRowIndex, bool printsumbool, bool sqlbool)
        {
            // All arguments are passed straight through to the first-table builder.
            this.loadPrintData(title, cfg, ds, findStr_header, custFootText, printRowIndex, printsumbool,sqlbool);

            //打印预览
            wdfPrintPriew pw = new wdfPrintPriew();
            report.RenderWithWpf();
            pw.myReport = report;
            pw.ShowDialog();


        }


        //直接打印
        public void Print(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool printRowIndex, bool printsumbool)
        {
            // Prints the serial-number variant directly, with totals controlled by printsumbool.
            this.loadPrintData(title, cfg, ds, findStr_header, custFootText, printRowIndex, printsumbool);
           
            //直接打印
            report.Render();
            // The standard Render and Print pair is used here, not the WPF path used by the
            // previews.
            report.Print(false);


        }

        //直接打印
        public void Print(string title, C1FlexGrid cfg, DataSet ds, string findStr_header, string custFootText, bool printRowIndex, bool printsumbool, bool sqlbool)
        {
            // Prints the first-table variant directly, using the same render-then-print order.
            this.loadPrintData(title, cfg, ds, findStr_header, custFootText, printRowIndex, printsumbool, sqlbool);

            //直接打印
            report.Render();
            report.Print(false);


        }
        #endregion


        #region 获取打印页面配置参数
        /// <summary>
        /// 从xml配置中读取当前表格的打印配置
        /// </summary>
        /// <param name="OptionStr">字段</param>
        /// <returns></returns>
        public string GetPageData(string OptionStr)
        {
            // Returns the named field from the PSDetail.xml row whose 表格名称 (table name) equals
            // TableName, or an empty string when no row matches. The file is resolved against the
            // current directory. GetCurTableName_Index also reads it, so each lookup parses the
            // file again and edits take effect on the next call.
            string outStr = "";
            //从xml文档中找到对应的打印配置
            if (GetCurTableName_Index(_TableName) != -1)
            {
                int sr = GetCurTableName_Index(_TableName);

                // A new DataSet is filled on every call; nothing is cached between lookups.
                DataSet tempDt = new DataSet("PageSetting");

                // The settings are assumed to load into the first table of the DataSet, which both
                // methods index directly.
                tempDt.ReadXml("PSDetail.xml");
                DataRow dr = null;
                dr = tempDt.Tables[0].Rows[sr];
                // The field must be a column of that first table; the DataRow indexer throws for
                // an unknown column name.
                outStr = dr[OptionStr].ToString();

                // The text has already been copied out, so clearing the DataSet does not affect
                // the returned value.
                tempDt.Clear();
            }
            
            return outStr;
        }


        /// <summary>
        /// Returns the index of the first PSDetail.xml row whose 表格名称 equals the given name, or -1
        /// when none does. A first table with no rows returns 0, because the loop never runs and
        /// the initial value is kept.
        /// </summary>
        public int GetCurTableName_Index(string truetablename)
        {
            DataSet ds = new DataSet("PageSetting");
            int cfg_index = 0;
            DataRow _dr = null;
            ds.ReadXml("PSDetail.xml");
            // The rows are scanned in file order, and the loop stops at the first match.
            for (int j = 0; j <= ds.Tables[0].Rows.Count - 1; j++)
            {
                _dr = ds.Tables[0].Rows[j];
                // The comparison is an exact, case-sensitive string match, so a null name never
                // matches any row.
                if (_dr["表格名称"].ToString() == truetablename)
                {                            
                    cfg_index = j;
                    break;
                }
                else
                {
                    // Each miss sets -1, and only a later match replaces it, so with duplicate
                    // names the earliest row wins.
                    cfg_index = -1;
                }
            }
            // Clearing the DataSet happens after the index is found; the index itself stays valid
            // for the next read of the same file.
            ds.Clear();
            return cfg_index;
        }

        #endregion
    }
}
