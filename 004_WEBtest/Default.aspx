<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="src/Default.aspx.cs" Inherits="WEB_test.WebSample" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>WEB test</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="Hid_result" runat="server" />
        <asp:HiddenField ID="Hidden_Pause1" runat="server" />
        <table>
            <tr><th></th><th>値</th><th>書込値</th></tr>
            <tr><td>IN 0 (int)</td><td><span id="val_in0"></span></td><td><asp:TextBox ID="TextBoxin1" runat="server" /></td></tr>
            <tr><td>IN 1 (double)</td><td><span id="val_in1"></span></td><td><asp:TextBox ID="TextBoxin2" runat="server" /></td></tr>
            <tr><td>IN 2 (float)</td><td><span id="val_in2"></span></td><td><asp:TextBox ID="TextBoxin3" runat="server" /></td></tr>
            <tr><td>ans</td><td><asp:Label ID="Labelans" runat="server" /></td><td></td></tr>
            <tr><td>in1</td><td><span id="val_out_in1"></span></td><td></td></tr>
            <tr><td>in2</td><td><span id="val_out_in2"></span></td><td></td></tr>
        </table>
        <asp:Button ID="Button書込" runat="server" Text="書込" OnClick="Button書込_Click" />
        <asp:Button ID="ButtonStart" runat="server" Text="開始" OnClick="ButtonStart_Click" />
        <asp:Button ID="ButtonPause" runat="server" Text="一時停止" OnClick="ButtonPause_Click" />
        <asp:Button ID="Button開始" runat="server" Text="更新再開" Enabled="false" OnClick="Button開始_Click" />
        <asp:Button ID="Button停止" runat="server" Text="更新停止" OnClick="Button停止_Click" />
        <script type="text/javascript">
            // Every second, unless the refresh is stopped, asks the page for its values by a callback.
            function EgWebRefresh() {
                if (document.getElementById("<%= Hidden_Pause1.ClientID %>").value != "1") {
                    <%= ClientScript.GetCallbackEventReference(this, "''", "EgWebShow", "null", true) %>;
                }
            }
            // result: IN 0 to 2, ans, in1, in2, then 0 running, 1 paused, 2 not responding.
            function EgWebShow(result) {
                var f = result.split(",");
                if (f.length < 7) return;
                var ids = ["val_in0", "val_in1", "val_in2", "<%= Labelans.ClientID %>", "val_out_in1", "val_out_in2"];
                for (var i = 0; i < ids.length; i++) {
                    document.getElementById(ids[i]).textContent = f[i];
                }
                document.getElementById("<%= ButtonStart.ClientID %>").disabled = f[6] != "1";
                document.getElementById("<%= ButtonPause.ClientID %>").disabled = f[6] != "0";
            }
            setInterval(EgWebRefresh, 1000);
        </script>
    </form>
</body>
</html>
