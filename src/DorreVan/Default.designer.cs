namespace DorreVan
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl title1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl announcement;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtUser;

        protected global::System.Web.UI.HtmlControls.HtmlInputPassword txtPwd;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trRandomCodeInput;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRandomCode;

        protected global::System.Web.UI.UpdatePanel UpdatePanelCheck;

        protected global::System.Web.UI.HtmlControls.HtmlImage imgCheck;

        protected global::System.Web.UI.UpdatePanel UpdatePanelLogin;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tips;

        protected global::System.Web.UI.WebControls.Button ButtonLogin;

        protected global::System.Web.UI.WebControls.Button ButtonOnKeyUp;
    }
}
