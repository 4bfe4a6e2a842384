/*
 * Moves tabular data between spreadsheet or CSV files, SQL Server and HTTP file downloads.
 * Excel2DataTable and Csv2DataTable read a file into a DataTable. DataTable2Excel and
 * WisField2Excel stream a DataTable to the current HTTP response as an attachment and then end the
 * response. Inquiry, Edit and PagingX each open their own connection from the configured string
 * and close it before returning, so calls share nothing but that string. GetDatabaseDirectoryName
 * chains GetDatabaseName into Inquiry.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using System.IO;
using System.Text;
using System.Web;
using System.Data.OleDb;
using System.ComponentModel;

namespace DorreVan
{
    /// <summary>
    /// LicenseManager looks up this attribute to find the provider that the static constructor's
    /// check consults.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.StaffLicenseProvider))]
    public class Data
    {
        private readonly string _connectionString;

        /// <summary>
        /// Runs once, before the first use of Data; if validation throws, the type fails to
        /// initialize and every later use of Data fails too.
        /// </summary>
        static Data()
        {
            LicenseManager.Validate(typeof(Data));
        }

        public Data()
        {
            // If no entry with this name exists, the indexer returns null and construction fails
            // with a NullReferenceException.
            _connectionString = ConfigurationManager.ConnectionStrings["CONNECTION_STRING_NAME"].ConnectionString;
        }

        /// <summary>
        /// 取得Excel工作表
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DataTable Excel2DataTable(string filePath)
        {
            //string filePath設置Excel檔案路徑
            string strConn;

            // Only a worksheet named Sheet1 is read below; a workbook without it makes Fill throw.
            strConn = "Provider=MICROSOFT.JET.OLEDB.4.0; Data Source=" + filePath + "; Extended Properties=Excel 8.0;";

            using (OleDbConnection conn = new OleDbConnection(strConn))
            {
                conn.Open();

                // With the provider's default header setting, the sheet's first row supplies the
                // column names.
                OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT * FROM [Sheet1$]", conn);
                DataSet ds = new DataSet();
                myCommand.Fill(ds);
                conn.Close();
                // A single SELECT fills exactly one table, so index 0 is the sheet.
                return ds.Tables[0];
            }
        }

        /// <summary>
        /// CSV
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DataTable Csv2DataTable(string filePath)
        {
            // Every column is added by name only, so all values stay strings.
            DataTable dt = new DataTable();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("Big5")))
            {
                //記錄每次讀取的一行記錄
                string strLine = "";
                //記錄每行記錄中的各字段內容
                string[] aryLine = null;
                // Becomes true once the first line has been used as the header; every later line
                // is a data row.
                bool IsFirst = false;
                int colCount = 0;

                while ((strLine = sr.ReadLine()) != null)
                {
                    // Fields are split on every comma with no quote handling, so a quoted "a,b"
                    // becomes two fields.
                    aryLine = strLine.Split(',');

                    int j = 0;
                    //创建列
                    if (!IsFirst)
                    {
                        // The header fixes the width: with header "A,B,C", the line "1,2,3,4"
                        // loses its 4 and "1," fills only A, leaving B and C null. A repeated
                        // header name makes Columns.Add throw.
                        colCount = aryLine.Length;
                        foreach (string str in aryLine)
                        {
                            dt.Columns.Add(str);
                        }
                        IsFirst = true;
                    }
                    else
                    {
                        //创建行
                        DataRow dr = dt.NewRow();

                        for (j = 0; j < colCount; j++)
                        {
                            // Enumerable.Any on a string is true only when it has at least one
                            // character, so empty fields take the null branch.
                            if (j < aryLine.Length && System.Linq.Enumerable.Any(aryLine[j]))
                            {
                                ///2017.05.09 如果第一個是這符號'表示是文字格式，所以還原回來
                                /// 預防0被濾掉
                                dr[j] = aryLine[j][0] == '\'' ? aryLine[j].Substring(1) : aryLine[j];
                            }
                            else
                            {
                                dr[j] = null;
                            }
                        }

                        dt.Rows.Add(dr);
                    }
                }
                sr.Close();
                fs.Close();
                return dt;
            }
        }

        /// <summary>
        /// 另存CSV Field用文字格式，以解決資料不符
        /// </summary>
        /// <param name="dt">DataTable表格</param>
        /// <param name="fileName">檔名 含副檔名</param>
        public void DataTable2Excel(DataTable dt, string fileName)
        {
            int colCount;
            int i = 0;
            int j;
            int rowCount;

            //-------------------開啟檔案輸出
            HttpContext.Current.Response.ClearContent();
            // Clearing content and headers first drops any page output already buffered, so only
            // the table reaches the download.
            HttpContext.Current.Response.ClearHeaders();
            // With buffering on, the headers below can still be changed until End sends
            // everything.
            HttpContext.Current.Response.Buffer = true;

            HttpContext.Current.Response.ContentType = "text/csv";
            HttpContext.Current.Response.Charset = Encoding.Default.WebName;
            HttpContext.Current.Response.ContentEncoding = Encoding.Default;
            // The file name goes into the header exactly as the caller passes it.
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);

            colCount = dt.Columns.Count; //列数　
            //-------------------
            HttpContext.Current.Response.Write("{document-begin}");
            HttpContext.Current.Response.Write("{table-begin}");

            //开始写入　表头部分
            HttpContext.Current.Response.Write("{row-begin}");
            for (i = 0; i < colCount; i++)
            {
                // Caption returns ColumnName unless a caption was set. Values are written without
                // escaping.
                HttpContext.Current.Response.Write("{header-cell-begin}" + dt.Columns[i].Caption + "{header-cell-end}");//写入列的名称
            }
            HttpContext.Current.Response.Write("{row-end}");
            //-------------------

            //开始写入　　主体部分
            rowCount = dt.Rows.Count; //行数
            for (j = 0; j < rowCount; j++)
            {
                HttpContext.Current.Response.Write("{row-begin}");

                // Row index parity picks the marker: rows 0, 2, 4 get the even marker and rows 1,
                // 3 the odd one.
                if (j % 2 != 0)
                {
                    for (i = 0; i < colCount; i++)
                    {
                        // String concatenation turns DBNull or null cells into empty text.
                        HttpContext.Current.Response.Write("{odd-cell-begin}" + dt.Rows[j][i] + "{cell-end}");
                    }
                }
                else
                {
                    for (i = 0; i < colCount; i++)
                    {
                        HttpContext.Current.Response.Write("{even-cell-begin}" + dt.Rows[j][i] + "{cell-end}");
                    }
                }

                HttpContext.Current.Response.Write("{row-end}");
            }

            HttpContext.Current.Response.Write("{table-end}");
            // End flushes the buffer and stops the request, so code after the caller's call does
            // not run.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 另存CSV Field無格式
        /// </summary>
        /// <param name="dt">DataTable表格</param>
        /// <param name="fileName">檔名 含副檔名</param>
        public void WisField2Excel(DataTable dt, string fileName)
        {
            int rowCount;
            // Only column 0 of each row is written, one value per line ended by "\n".
            int j = 0;

            //-------------------開啟檔案輸出
            HttpContext.Current.Response.ClearContent();
            HttpContext.Current.Response.ClearHeaders();
            HttpContext.Current.Response.Buffer = true;

            HttpContext.Current.Response.ContentType = "text/csv";
            HttpContext.Current.Response.Charset = Encoding.Default.WebName;
            HttpContext.Current.Response.ContentEncoding = Encoding.Default;//要輸出csv用的
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
            //-------------------

            rowCount = dt.Rows.Count;
            //开始写入　　主体部分
            for (j = 0; j < rowCount - 1; j++)
            {
                // The loop stops one row early and the if below writes the last row. For 3 rows
                // this writes rows 0 and 1 here and row 2 below, so the output matches a single
                // full loop.
                HttpContext.Current.Response.Write(dt.Rows[j][0] + "\n");
            }
            // An empty table writes nothing, so the download is an empty file.
            if (rowCount > 0)
            {
                HttpContext.Current.Response.Write(dt.Rows[rowCount - 1][0] + "\n");
            }
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 取得 資料庫路徑
        /// </summary>
        /// <returns></returns>
        public string GetDatabaseName()
        {
            // Database is read from the connection string without opening the connection, so this
            // gives the configured initial catalog, or an empty string if none is set.
            SqlConnection Conn = new SqlConnection(_connectionString);
            return Conn.Database;
        }

        /// <summary>
        /// 取得資料庫目錄
        /// </summary>
        /// <returns></returns>
        public string GetDatabaseDirectoryName()
        {
            // Doubling quotes keeps a name containing ' inside the string literal. Only the first
            // row's filename is used, and a result with no rows throws. For example,
            // "D:\Data\x.mdf" gives "D:\Data".
            string filePath = Inquiry("sp_helpfile '" + GetDatabaseName().Replace("'", "''") + "'").Tables[0].Rows[0]["filename"].ToString();
            if (filePath != "")
            {
                return Path.GetDirectoryName(filePath);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// SQL SELECT指令 回傳 DataSet
        /// </summary>
        /// <param name="strInquiry">查詢字串</param>
        /// <returns></returns>
        public DataSet Inquiry(string strInquiry)
        {
            // The text runs as given. A batch with several SELECTs fills one table per result set,
            // in order.
            using (SqlConnection Conn = new SqlConnection(_connectionString))
            {
                Conn.Open();

                SqlDataAdapter myCommand = new SqlDataAdapter(strInquiry, Conn);
                DataSet ds = new DataSet();

                myCommand.Fill(ds);

                Conn.Close();

                return ds;
            }
        }

        /// <summary>
        /// SQL 非SELECT指令
        /// </summary>
        /// <param name="strEdit">查詢字串</param>
        public void Edit(string strEdit)
        {
            using (SqlConnection Conn = new SqlConnection(_connectionString))
            {
                // The count of affected rows is discarded, so callers cannot tell whether anything
                // changed.
                SqlCommand myCommand = new SqlCommand(strEdit, Conn);

                Conn.Open();
                myCommand.ExecuteNonQuery();
                Conn.Close();
            }
        }

        /// <summary>
        /// SQL 非SELECT指令（參數化）
        /// </summary>
        /// <param name="strEdit">查詢字串</param>
        /// <param name="parameters">參數</param>
        public void Edit(string strEdit, params SqlParameter[] parameters)
        {
            using (SqlConnection Conn = new SqlConnection(_connectionString))
            {
                SqlCommand myCommand = new SqlCommand(strEdit, Conn);
                // A SqlParameter can belong to only one collection, so reusing one from an earlier
                // command throws.
                myCommand.Parameters.AddRange(parameters);

                Conn.Open();
                myCommand.ExecuteNonQuery();
                Conn.Close();
            }
        }

        /// <summary>
        /// 翻頁（預存程序）
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fields"></param>
        /// <param name="where"></param>
        /// <param name="orderBy"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        public DataSet PagingX(string tableName, string fields, string @where, string orderBy, int pageSize, int pageIndex, out int pageCount)
        {
            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                SqlCommand command = con.CreateCommand();
                // Paging rules such as the page base and how Where and OrderBy are used are
                // decided by the stored procedure, not here.
                command.CommandText = "PagingX";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.AddWithValue("TableName", tableName);
                command.Parameters.AddWithValue("Fields", fields);
                command.Parameters.AddWithValue("Where", @where);
                command.Parameters.AddWithValue("OrderBy", orderBy);
                command.Parameters.AddWithValue("PageSize", pageSize);
                command.Parameters.AddWithValue("PageIndex", pageIndex);
                // This output parameter is the only way the procedure's total comes back.
                command.Parameters.Add("TotalCount", SqlDbType.Int).Direction = ParameterDirection.Output;

                var ad = new SqlDataAdapter(command);
                var ds = new DataSet();
                ad.Fill(ds);
                // Output values are available only after all results have been read, which Fill
                // has done by this point. pageCount receives TotalCount as is; if the procedure
                // leaves it NULL, the cast throws.
                pageCount = (int)command.Parameters["TotalCount"].Value;
                con.Close();
                return ds;
            }
        }
    }
}
