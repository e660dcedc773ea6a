/*
 * Exports a C1FlexGrid to a file the user picks in a save dialog, with the format chosen from the
 * typed file extension. Each of the three public export methods shows the same dialog. Each sends
 * .htm/.html, .csv and .txt names straight to the grid's own Save with cell styles, and hands
 * every other name to a paired helper. Those helpers build a fresh C1XLBook holding one sheet
 * named Sheet1, let ExcelFilter fill that sheet from the grid, and write the book as Xlsx. The
 * three paths differ only in which ExcelFilter.Save overload they reach and how many extra strings
 * travel with the grid.
 */
using System;
using System.IO;
using System.Windows;
using C1.WPF.Excel;
using Microsoft.Win32;
using WpfMeltalorNew.ExcelExport;

namespace WpfMeltalorNew
{
    internal class ExcelOut
    {
        /// <summary>
        /// Export entry point for a plain grid; cancelling or closing the dialog writes nothing.
        /// </summary>
        public void ExcelOut_C1FlexGridforwpf(C1.WPF.FlexGrid.C1FlexGrid cfg, bool ynRow0bool, string title)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出Excel文件";
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.Filter = "Excel Workbook (*.xlsx)|*.xlsx|HTML File (*.htm;*.html)|*.htm;*.html|Comma Separated Values (*.csv)|*.csv|Text File (*.txt)|*.txt";
            // ShowDialog returns a nullable bool, and a null result is treated like Cancel, so
            // only an explicit OK continues.
            if ((saveFileDialog.ShowDialog() ?? false))
            {
                // SafeFileName holds only the name part, and lowercasing makes the match
                // case-insensitive, so "Report.HTML" yields ".html". The format comes from the
                // typed name, not from the filter row the user had selected.
                string ext = Path.GetExtension(saveFileDialog.SafeFileName).ToLower();
                // Both .htm and .html collapse to the single key "ehtm", so one switch case serves
                // both spellings.
                ext = ext == ".htm" ? "ehtm" : (ext == ".html" ? "ehtm" : ext);
                switch (ext)
                {
                    case "ehtm":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Htm, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    case ".csv":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Csv, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    case ".txt":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Text, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    // Any extension not matched above, .xlsx included, takes the workbook path, so
                    // the file written here is always Xlsx content.
                    default:
                        Save(saveFileDialog.FileName, cfg);
                        break;
                }
            }
        }
        /// <summary>
        /// Same dialog and dispatch as the overload above, except that the workbook branch carries
        /// tbname through to ExcelFilter.
        /// </summary>
        public void ExcelOut_C1FlexGridforwpf(C1.WPF.FlexGrid.C1FlexGrid cfg, bool ynRow0bool, string title, string tbname)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出Excel文件";
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.Filter = "Excel Workbook (*.xlsx)|*.xlsx|HTML File (*.htm;*.html)|*.htm;*.html|Comma Separated Values (*.csv)|*.csv|Text File (*.txt)|*.txt";
            if ((saveFileDialog.ShowDialog() ?? false))
            {
                string ext = System.IO.Path.GetExtension(saveFileDialog.SafeFileName).ToLower();
                ext = ext == ".htm" ? "ehtm" : (ext == ".html" ? "ehtm" : ext);
                switch (ext)
                {
                    case "ehtm":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Htm, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    case ".csv":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Csv, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    case ".txt":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Text, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    default:
                        Save(saveFileDialog.FileName, cfg,tbname);
                        break;
                }
            }
        }
        /// <summary>
        /// Builds a one-sheet workbook in memory and writes it to filename. The book is local, so
        /// each call starts from an empty workbook and nothing is kept between exports.
        /// </summary>
        public void Save(string filename, C1.WPF.FlexGrid.C1FlexGrid flexgrid)
        {
            // Create a XLBook.
            C1.WPF.Excel.C1XLBook book = new C1.WPF.Excel.C1XLBook();

            // Create new sheet (Excel 2007 and later can have multiple sheets).
            // If you do not clear earlier sheets then C1XLBook has a default
            // sheet with default name.
            book.Sheets.Clear();
            XLSheet sheet = book.Sheets.Add("Sheet1");

            // Export the grid to the sheet.
            ExcelFilter.Save(flexgrid, sheet);

            // Save the Excel file.
            book.Save(filename, C1.WPF.Excel.FileFormat.Xlsx);
        }
        /// <summary>
        /// Matches Save above step for step, except that tbname is forwarded to the three-argument
        /// ExcelFilter.Save.
        /// </summary>
        public void Save(string filename, C1.WPF.FlexGrid.C1FlexGrid flexgrid,string tbname)
        {
            // Create a XLBook.
            C1.WPF.Excel.C1XLBook book = new C1.WPF.Excel.C1XLBook();

            // Create new sheet (Excel 2007 and later can have multiple sheets).
            // If you do not clear earlier sheets then C1XLBook has a default
            // sheet with default name.
            book.Sheets.Clear();
            XLSheet sheet = book.Sheets.Add("Sheet1");

            // Export the grid to the sheet.
            ExcelFilter.Save(flexgrid, sheet,tbname);

            // Save the Excel file.
            book.Save(filename, C1.WPF.Excel.FileFormat.Xlsx);
        }
        /// <summary>
        /// Export entry point for a grid shown alongside a main record. title, cfgMain and tbname
        /// reach only the workbook branch, while the htm, csv and txt branches save the grid alone.
        /// </summary>
        public void ExcelOut_CfgWithMainforwpf(C1.WPF.FlexGrid.C1FlexGrid cfg, bool ynRow0bool, string title, string cfgMain, string tbname)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出Excel文件";
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.Filter = "Excel Workbook (*.xlsx)|*.xlsx|HTML File (*.htm;*.html)|*.htm;*.html|Comma Separated Values (*.csv)|*.csv|Text File (*.txt)|*.txt";
            if ((saveFileDialog.ShowDialog() ?? false))
            {
                string ext = System.IO.Path.GetExtension(saveFileDialog.SafeFileName).ToLower();
                ext = ext == ".htm" ? "ehtm" : (ext == ".html" ? "ehtm" : ext);
                switch (ext)
                {
                    case "ehtm":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Htm, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    case ".csv":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Csv, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    case ".txt":
                        cfg.Save(saveFileDialog.FileName, C1.WPF.FlexGrid.FileFormat.Text, C1.WPF.FlexGrid.SaveOptions.SaveCellStyles);
                        break;
                    default:
                        SaveWithMainTb(saveFileDialog.FileName, cfg, title, cfgMain, tbname);
                        break;
                }
            }

        }
        /// <summary>
        /// Workbook path used by ExcelOut_CfgWithMainforwpf; it passes title, cfgmain and tbname to
        /// the five-argument ExcelFilter.Save before writing the book as Xlsx.
        /// </summary>
        public void SaveWithMainTb(string filename, C1.WPF.FlexGrid.C1FlexGrid flexgrid, string title , string cfgmain, string tbname)
        {
            // Create a XLBook.
            C1.WPF.Excel.C1XLBook book = new C1.WPF.Excel.C1XLBook();

            // Create new sheet (Excel 2007 and later can have multiple sheets).
            // If you do not clear earlier sheets then C1XLBook has a default
            // sheet with default name.
            book.Sheets.Clear();
            XLSheet sheet = book.Sheets.Add("Sheet1");

            // Export the grid to the sheet.
            ExcelFilter.Save(flexgrid, sheet,title,cfgmain,tbname);

            // Save the Excel file.
            book.Save(filename, C1.WPF.Excel.FileFormat.Xlsx);

        }
    }
}
