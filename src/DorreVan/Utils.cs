/*
 * Gathers helpers shared by the web pages: it queues alert and script blocks on a Page or
 * UpdatePanel, hashes and AES-encrypts or decrypts strings with built-in keys, sends mail using
 * settings read from the first row of tbParameter, walks category tables and TreeView nodes
 * recursively, and reads tbXlsDownloadTemplate rows to build column tables and index arrays. The
 * class has no fields, and each database-backed method creates its own DorreVan.Data and calls
 * Inquiry. SendEmail depends on AesDecrypt, so the stored mail password must have been produced by
 * AesEncrypt. Names placed into query strings and the category filter pass through EscapeQuotes
 * first.
 */
namespace DorreVan
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Data;
    using System.Web.Security;
    using System.Text;
    using System.Net.Mail;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Net;
    
    /// <summary>
    /// 工具類別。
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// The class holds no fields, so construction does nothing and any instance behaves the
        /// same.
        /// </summary>
        public Utils()
        {
        }
        /// <summary>
        /// Web提示視窗。
        /// </summary>
        /// <param name="page">網頁對象。</param>
        /// <param name="values">訊息資料。</param>
        public void WebMessageBox1(Page page, string values)
        {
            // The message is placed inside a single-quoted JavaScript string within script tags,
            // so each apostrophe is backslash-escaped, and a null message becomes an empty alert.
            // Because the key "msgbox" is fixed, ClientScript keeps only the first registration
            // per type and key, so a second call on the same page in one request shows nothing
            // extra.
            page.ClientScript.RegisterStartupScript( page.GetType(), "msgbox", "<script>alert('" + (values ?? "").Replace("'", "\\'") + "');</script>");
        }
        /// <summary>
        /// Web提示視窗。
        /// </summary>
        /// <param name="updatePanel">面板對象。</param>
        /// <param name="values">訊息資料。</param>
        public void WebMessageBox2(UpdatePanel updatePanel, string values)
        {
            // ScriptManager is used so the alert also runs after a partial postback of the panel;
            // the final argument true makes ASP.NET add the script tags itself, which is why none
            // are written here.
            ScriptManager.RegisterStartupScript( updatePanel, updatePanel.GetType(), "msgbox", "alert('" + (values ?? "").Replace("'", "\\'") + "');", true);
        }
        /// <summary>
        /// 執行Javascript腳本。
        /// </summary>
        /// <param name="page">網頁對象。</param>
        /// <param name="script">腳本語言。</param>
        public void ScriptExecute1(Page page, string script)
        {
            // The script text is inserted verbatim between script tags under the key "startup", so
            // only the first registration per page type in a request takes effect.
            page.ClientScript.RegisterStartupScript( page.GetType(), "startup", "<script>" + script + "</script>");
        }
        /// <summary>
        /// 執行Javascript腳本。
        /// </summary>
        /// <param name="updatePanel">面板對象。</param>
        /// <param name="script">腳本語言。</param>
        public void ScriptExecute2(UpdatePanel updatePanel, string script)
        {
            // Registering through ScriptManager lets the script run after the panel's partial
            // postback; ASP.NET supplies the script tags because of the final true.
            ScriptManager.RegisterStartupScript( updatePanel, updatePanel.GetType(), "startup", script, true);
        }
        /// <summary>
        /// 加密不可逆，用於密碼加密。
        /// </summary>
        /// <param name="source">加密前明碼。</param>
        /// <param name="key">加密金鑰，請自行給予。</param>
        /// <returns>加密後密碼。</returns>
        static string encryptstring(string source, string key)
        {
            // 註解說明：需引用 using System.Security.Cryptography;
            byte[] hash = new HMACSHA1(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(source));
            // HMAC-SHA1 yields 20 bytes, so the Base64 result is always 28 characters ending in
            // one '=' whatever the source length; the same source and key always give the same
            // text, so a stored value can be compared with a freshly computed one.
            return Convert.ToBase64String(hash);
        }
        /// <summary>
        /// 加密不可逆，用於密碼加密。
        /// </summary>
        /// <param name="source">加密前明碼。</param>
        /// <returns>加密後密碼。</returns>
        public string Hmacsha1Encrypt(string source)
        {
            // 註解說明：需引用 using System.Security.Cryptography;
            return encryptstring(source, "<HMAC_KEY>");
        }
        /// <summary>
        /// AES 加密，用於密碼加密。
        /// </summary>
        /// <param name="source">加密前明碼。</param>
        /// <param name="key">加密金鑰，請自行給予。</param>
        /// <returns>加密後密碼。</returns>
        private static string AESEncrypt(string source, string key)
        {
            // 註解說明：需引用 using System.Security.Cryptography;
            byte[] bEncrypt;
            // The key's UTF-8 byte count sets the AES size: 16, 24 or 32 bytes give AES-128, 192
            // or 256, and any other length makes the Key setter throw.
            RijndaelManaged rm = new RijndaelManaged();
            rm.Key = Encoding.UTF8.GetBytes(key);
            rm.Mode = CipherMode.ECB; // ECB不需要IV向量
            rm.Padding = PaddingMode.PKCS7;
            bEncrypt = Encoding.UTF8.GetBytes(source);
            // PKCS7 always adds 1 to 16 bytes, so a 5-byte source encrypts to 16 bytes and a
            // 16-byte source to 32 bytes before Base64 encoding.
            return Convert.ToBase64String(rm.CreateEncryptor().TransformFinalBlock(bEncrypt, 0, bEncrypt.Length));
        }
        /// <summary>
        /// AES 加密，用於密碼加密。
        /// </summary>
        /// <param name="source">加密前明碼。</param>
        /// <returns>加密後密碼。</returns>
        public string AesEncrypt(string source)
        {
            // 註解說明：需引用 using System.Security.Cryptography;
            return AESEncrypt(source, "AES_KEY_16_BYTES");
        }
        /// <summary>
        /// AES 解密，用於密碼解密。
        /// </summary>
        /// <param name="encrypted">加密後密碼。</param> 
        /// <param name="key">加密金鑰，請自行給予，需與加密時相同。</param>
        /// <returns>解密後密碼。</returns>
        private static string AESDecrypt(string encrypted, string key)
        {
            // 註解說明：需引用 using System.Security.Cryptography;
            byte[] bDecrypt;
            RijndaelManaged rm = new RijndaelManaged();
            rm.Key = Encoding.UTF8.GetBytes(key);
            rm.Mode = CipherMode.ECB; // ECB不需要IV向量
            rm.Padding = PaddingMode.PKCS7;
            // Key, mode and padding must match AESEncrypt; malformed Base64 throws FormatException
            // here, and ciphertext made with another key usually fails the padding check in
            // TransformFinalBlock.
            bDecrypt = Convert.FromBase64String(encrypted);
            // The decryptor strips the PKCS7 padding before the remaining bytes are read back as
            // UTF-8.
            return Encoding.UTF8.GetString(rm.CreateDecryptor().TransformFinalBlock(bDecrypt, 0, bDecrypt.Length));
        }
        /// <summary>
        /// AES 解密，用於密碼解密。
        /// </summary>
        /// <param name="encrypted">加密後密碼。</param>
        /// <returns>解密後密碼。</returns>
        public string AesDecrypt(string encrypted)
        {
            // 註解說明：需引用 using System.Security.Cryptography;
            return AESDecrypt(encrypted, "AES_KEY_16_BYTES");
        }
        /// <summary>
        /// 取得時間字符串。
        /// </summary>
        public string GetTimeString(string dataTime)
        {
            // Expects separators at positions 4, 7, 10, 13 and 16, as in "yyyy/MM/dd HH:mm:ss",
            // which becomes "yyyyMMddHHmmss"; removing from the highest index first keeps the
            // lower indexes valid. A string shorter than 17 characters throws
            // ArgumentOutOfRangeException.
            return dataTime.Remove(16, 1).Remove(13, 1).Remove(10, 1).Remove(7, 1).Remove(4, 1); //YYYYMMDDHHmmss
        }
        /// <summary>
        /// 發送郵件。
        /// </summary>
        /// <param name="addresses">收件人網址。</param>
        /// <param name="subject">郵件主旨。</param>
        /// <param name="body">郵件內文。</param>
        /// <param name="attachment">附件路徑。</param>
        public void SendEmail(string addresses, string subject,  string body,  string attachment)
        {
            // SMTP settings come from the first row of tbParameter; an empty table makes Rows[0]
            // throw before any message is created.
            DataRow drSmtpServer = new DorreVan.Data().Inquiry("Select * From tbParameter").Tables[0].Rows[0];
            MailMessage mailMessage = new MailMessage();
            try
            {
                mailMessage.IsBodyHtml = true;
                // To.Add accepts a comma-separated list, so several recipients can be passed in
                // one string.
                mailMessage.To.Add(addresses);
                mailMessage.Subject = subject;
                mailMessage.Body = body;
                mailMessage.From = new MailAddress((string)drSmtpServer["MailAddresses"], (string)drSmtpServer["MailName"]);
                
                // Only the empty string means no attachment; any other value is treated as a file
                // path for Attachment to open.
                if (attachment != "")
                {
                    mailMessage.Attachments.Add(new Attachment(attachment));
                }
                using (SmtpClient sc = new SmtpClient())
                {
                    sc.Host = (string)drSmtpServer["MailServer"];
                    // The stored password is kept in AesEncrypt form and decrypted here, so it
                    // must be written with AesEncrypt and the same built-in key.
                    sc.Credentials = new NetworkCredential((string)drSmtpServer["MailAccount"], AesDecrypt((string)drSmtpServer["MailPassword"]));
                    // The casts expect MailSsl as a bit column and the other mail fields as
                    // non-null text; a DBNull value throws InvalidCastException.
                    sc.EnableSsl = (bool)drSmtpServer["MailSsl"];
                    sc.Send(mailMessage);
                }
            }
            finally
            {
                // Disposing the message also releases any attachment stream, whether or not
                // sending succeeded.
                if (mailMessage != null) mailMessage.Dispose();
            }
        }
        /// <summary>
        /// 重置樹狀目錄頁面位置。
        /// </summary>
        public void ResettingTreeView(UpdatePanel updatePanel)
        {
            // Pointing location.href at the #paper_body anchor scrolls the browser back to that
            // element after the panel update.
            ScriptExecute2(updatePanel, "location.href = '#paper_body';");
        }
        /// <summary>
        /// 取得類別及其所有子類別清單。
        /// </summary>
        public List<string> GetCategoryList(string category, DataTable dtCategory)
        {
            List<string> returnCategoryList = new List<string>() {
                category
            };
            // Takes the CategoryID of the row whose Category equals the name; an unknown name
            // leaves Select empty and [0] throws IndexOutOfRangeException.
            var parentCategoryID = dtCategory.Select("Category='" + EscapeQuotes(category) + "'")[0]["CategoryID"];
            // Keeps only the direct children, the rows whose ParentCategoryID equals that
            // CategoryID.
            DataView filtered = new DataView(dtCategory) { RowFilter = "ParentCategoryID=" + parentCategoryID };
            // Each child recursively yields itself and its descendants, giving a depth-first
            // pre-order list: for A with children B (which has child C) and D, the result is A, B,
            // C, D. The parent links must form a tree for the recursion to end.
            foreach (List<string> subList in filtered.Cast<DataRowView>().Select(drvCategory => GetCategoryList((string)drvCategory["Category"], dtCategory)))
            {
                returnCategoryList.AddRange(subList);
            }

            return returnCategoryList;
        }
        /// <summary>
        /// 判斷類別是否屬於編輯者類別或其子類別。
        /// </summary>
        public bool CategoryIsInEditorCategory(string category, string editorCategory, DataTable dtCategory )
        {
            List<string> CategoryList = GetCategoryList(editorCategory, dtCategory);
            // True when the category is the editor's own category or any descendant of it; the
            // match is exact and case-sensitive.
            return CategoryList.Any(t => t == category);
        }
        /// <summary>
        /// TreeNode 加入 ListItemCollection 的方式
        /// </summary>
        public ListItemCollection GetTreeNodeListItemCollection(TreeNode treeNode)
        {
            ListItemCollection returnListItemCollection = new ListItemCollection();
            // The node comes first and each child's subtree follows in order, so the flat list is
            // depth-first pre-order, each item copying the node's Text and Value.
            returnListItemCollection.Add(new ListItem(treeNode.Text, treeNode.Value));
            for (int i = 0; i < treeNode.ChildNodes.Count; i++)
            {
                ListItemCollection subNodeValues = GetTreeNodeListItemCollection(treeNode.ChildNodes[i]);
                for (int subIndex = 0; subIndex < subNodeValues.Count; subIndex++)
                {
                    returnListItemCollection.Add(subNodeValues[subIndex]);
                }
            }
            return returnListItemCollection;
        }
        /// <summary>
        ///  FindNodeByNodeText
        /// </summary>
        public TreeNode FindNodeByNodeText( string nodeText, System.Collections.IEnumerable nodeCollection)
        {
            TreeNode foundNode = null;
            // Checks a node before its children and those children before later siblings, so when
            // texts repeat the first match in display order is returned; no match anywhere gives
            // null.
            foreach (TreeNode node in nodeCollection)
            {
                if (node.Text == nodeText)
                {
                    return node;
                }
                foundNode = FindNodeByNodeText(nodeText, node.ChildNodes);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }
            return null;
        }
        /// <summary>
        /// 搜尋上一個node
        /// </summary>
        public TreeNode FindPreviousNode(TreeNode currentNode, TreeNodeCollection nodeCollection)
        {
            // Compares by reference and only within the given collection, so the caller must pass
            // the collection that holds the node; the first node or a node not present gives null.
            for (int i = 0; i < nodeCollection.Count; i++)
            {
                if (nodeCollection[i] == currentNode)
                {
                    if (i > 0)
                    {
                        return nodeCollection[i - 1];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 搜尋下一個node
        /// </summary>
        public TreeNode FindNextNode(TreeNode currentNode, TreeNodeCollection nodeCollection)
        {
            // Mirrors FindPreviousNode: the last node or a node absent from the collection gives
            // null.
            for (int i = 0; i < nodeCollection.Count; i++)
            {
                if (nodeCollection[i] == currentNode)
                {
                    if (i < nodeCollection.Count - 1)
                    {
                        return nodeCollection[i + 1];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// GetDownloadTemplateTable
        /// </summary>
        public DataTable GetDownloadTemplateTable(string templateName)
        {
            // Template rows come back in SortS order.
            string SaveSql = "Select * from tbXlsDownloadTemplate where TemplateName = N'" + EscapeQuotes(templateName) + "' Order by SortS";
            DataTable dt = new DorreVan.Data().Inquiry(SaveSql).Tables[0];
            DataRow newRow1 = dt.NewRow();
            newRow1.BeginEdit();
            newRow1["TemplateExcel"] = "文号";
            newRow1.EndEdit();
            DataRow newRow2 = dt.NewRow();
            newRow2.BeginEdit();
            newRow2["TemplateExcel"] = "序號";
            newRow2.EndEdit();
            DataRow newRow3 = dt.NewRow();
            newRow3.BeginEdit();
            newRow3["TemplateExcel"] = "數量";
            newRow3.EndEdit();
            DataRow newRow4 = dt.NewRow();
            newRow4.BeginEdit();
            newRow4["TemplateExcel"] = "原因碼";
            newRow4.EndEdit();
            DataRow newRow5 = dt.NewRow();
            newRow5.BeginEdit();
            newRow5["TemplateExcel"] = "原因";
            newRow5.EndEdit();
            // The five fixed labels go in front of the template rows at positions 0 to 4, so a
            // template with 3 rows returns 8 rows; only TemplateExcel is set on them, the other
            // columns keep their column defaults.
            dt.Rows.InsertAt(newRow1, 0);
            dt.Rows.InsertAt(newRow2, 1);
            dt.Rows.InsertAt(newRow3, 2);
            dt.Rows.InsertAt(newRow4, 3);
            dt.Rows.InsertAt(newRow5, 4);
            return dt;
        }
        /// <summary>
        /// GetDisplayNoneIndexArray
        /// </summary>
        public int[] GetDisplayNoneIndexArray(string templateName)
        {
            string displaySql = "Select * from tbXlsDownloadTemplate where TemplateName = N'" + EscapeQuotes(templateName) + "' Order by SortS";
            DataTable dt = new DorreVan.Data().Inquiry(displaySql).Tables[0];
            // The array is sized by counting hidden rows, then filled with their positions in
            // SortS order, for example TemplateDisplay true, false, true, false gives {1, 3};
            // positions count from the first template row, not from the five rows
            // GetDownloadTemplateTable adds in front.
            int[] arrayReturn = new int[dt.Select("TemplateDisplay = false").Length];
            Int32 arrayCount = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A DBNull TemplateDisplay makes this cast throw.
                if (!(bool)dt.Rows[i]["TemplateDisplay"])
                {
                    arrayReturn[arrayCount++] = i;
                }
            }
            return arrayReturn;
        }
        /// <summary>
        /// GetSumIndexArrayInX
        /// </summary>
        public int[] GetSumIndexArrayInX(string templateName, bool isDisplay)
        {
            DorreVan.Data w = new DorreVan.Data();

            DataTable dt;

            // With isDisplay only shown rows are read, so the returned indexes count positions
            // among visible columns; otherwise they count among all rows.
            if (isDisplay)
            {
                dt = w.Inquiry(@"Select * from tbXlsDownloadTemplate where TemplateName = N'" + EscapeQuotes(templateName) + "' and TemplateDisplay = 1 Order by SortS").Tables[0];
            }
            else     
            {
                dt = w.Inquiry(@"Select * from tbXlsDownloadTemplate where TemplateName = N'" + EscapeQuotes(templateName) + "' Order by SortS").Tables[0];
            }
            // Both the count and the loop require TemplateSum and TemplateDisplay, so hidden
            // summed columns are excluded either way. Rows (sum, shown) = (T,T), (T,F), (F,T),
            // (T,T) give {0, 3} without isDisplay and {0, 2} with it.
            int[] arrayReturn = new int[dt.Select("TemplateSum = true and TemplateDisplay = true").Length];
            Int32 arrayCount = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if ((bool)dt.Rows[i]["TemplateSum"] && (bool)dt.Rows[i]["TemplateDisplay"])
                {
                    arrayReturn[arrayCount++] = i;
                }
            }
            return arrayReturn;
        }
        /// <summary>
        /// 將單引號跳脫，用於查詢條件字串。
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            // Doubling each apostrophe keeps the value inside a single-quoted literal, since SQL
            // and DataTable filter syntax both read '' as one quote; null becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }
        
    }
}
