/*
 * Colors the message element and fills the login-address input with the first cell of the inquiry
 * that Page_Load also reads for the email.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

namespace DorreVan
{
    public partial class LogX : System.Web.UI.Page
    {
        protected void ButtonSetLoginAddr_Click(object sender, EventArgs e)
        {
            setLoginAddrMessage.Style.Add("color", "#4F8C7C");

            textLoginAddr.Value = (string)new Data().Inquiry(LookupString(9806)).Tables[0].Rows[0][0];
        }//*ButtonSetLoginAddr_Click
    }//*class
}//*namespace
