namespace DorreVan
{
    public partial class LogX
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanelMain;
        protected global::System.Web.UI.WebControls.TreeView TreeViewLog;
        protected global::System.Web.UI.HtmlControls.HtmlInputText dateTime1;
        protected global::System.Web.UI.HtmlControls.HtmlInputText dateTime2;
        protected global::System.Web.UI.WebControls.Button ButtonQuery;
        protected global::System.Web.UI.WebControls.Button ButtonSetLoginAddr;
        protected global::System.Web.UI.WebControls.Button ButtonExportLog;
        protected global::System.Web.UI.WebControls.GridView GridViewLog;
        protected global::System.Web.UI.WebControls.Panel PanelSetLoginAddrModal;
        protected global::System.Web.UI.UpdatePanel UpdatePanelSetLoginAddr1;
        protected global::System.Web.UI.HtmlControls.HtmlInputText textLoginAddr;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl setLoginAddrMessage;
        protected global::System.Web.UI.HtmlControls.HtmlImage setLoginAddrCheck;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl setLoginAddrTips;
        protected global::System.Web.UI.UpdatePanel UpdatePanelSetLoginAddr2;
        protected global::System.Web.UI.WebControls.Button ButtonSetLoginAddrOk;
    }//*class
}//*namespace
