namespace WEB_test {
    
    /// <summary>
    /// WebSample クラス。
    /// </summary>
    /// <remarks>
    /// 自動生成されたクラスです。
    /// </remarks>
    public partial class WebSample {
        
        /// <summary>
        /// form1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Label4 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label4;
        
        /// <summary>
        /// Label1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label1;
        
        /// <summary>
        /// Label2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label2;
        
        /// <summary>
        /// Label3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label3;
        
        /// <summary>
        /// Label5 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label5;
        
        /// <summary>
        /// Labelname1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelname1;
        
        /// <summary>
        /// LabelType1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LabelType1;
        
        /// <summary>
        /// TextBoxvalue1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxvalue1;
        
        /// <summary>
        /// LabelComment1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LabelComment1;
        
        /// <summary>
        /// Labelname2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelname2;
        
        /// <summary>
        /// LabelType2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LabelType2;
        
        /// <summary>
        /// TextBoxvalue2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxvalue2;
        
        /// <summary>
        /// LabelComment2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LabelComment2;
        
        /// <summary>
        /// Labelname3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelname3;
        
        /// <summary>
        /// LabelType3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LabelType3;
        
        /// <summary>
        /// TextBoxvalue3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxvalue3;
        
        /// <summary>
        /// LabelComment3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LabelComment3;
        
        /// <summary>
        /// Labelans コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelans;
        
        /// <summary>
        /// Label6 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label6;
        
        /// <summary>
        /// ButtonStart コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button ButtonStart;
        
        /// <summary>
        /// ButtonPause コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button ButtonPause;
        
        /// <summary>
        /// Label12 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label12;
        
        /// <summary>
        /// Button_ibent コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button_ibent;
        
        /// <summary>
        /// Label7 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label7;
        
        /// <summary>
        /// Label9 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label9;
        
        /// <summary>
        /// Label11 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label11;
        
        /// <summary>
        /// Button開始 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button開始;
        
        /// <summary>
        /// Button停止 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button停止;
        
        /// <summary>
        /// Button書込 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button Button書込;
        
        /// <summary>
        /// Labelin1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelin1;
        
        /// <summary>
        /// TextBoxin1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxin1;
        
        /// <summary>
        /// Labelin2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelin2;
        
        /// <summary>
        /// TextBoxin2 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxin2;
        
        /// <summary>
        /// Labelin3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Labelin3;
        
        /// <summary>
        /// TextBoxin3 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox TextBoxin3;
        
        /// <summary>
        /// Label10 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label10;
        
        /// <summary>
        /// Panel1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel Panel1;
        
        /// <summary>
        /// Label8 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label Label8;
        
        /// <summary>
        /// Table1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Table Table1;
        
        /// <summary>
        /// HiddenCNT コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.HiddenField HiddenCNT;
        
        /// <summary>
        /// Hid_result コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.HiddenField Hid_result;
        
        /// <summary>
        /// Hidden_Pause1 コントロール。
        /// </summary>
        /// <remarks>
        /// 自動生成されたフィールド。
        /// 変更するには、フィールドの宣言をデザイナー ファイルから d コード ファイルへ移します。
        /// </remarks>
        protected global::System.Web.UI.WebControls.HiddenField Hidden_Pause1;
    }
}
