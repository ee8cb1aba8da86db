<%@ Page Language="C#" %>
<%@ Register Assembly="SubscriptionConditionControl" Namespace="Microsoft.SqlServer.NotificationServices.Rules.Web" TagPrefix="rules" %>
<html>
<head><title>New song alerts</title></head>
<body>
  <form id="form1" runat="server">
    <rules:SubscriptionConditionControl ID="subscription" runat="server" Server="." Instance="MusicStore"
      Application="SongAlerts" SubscriptionClass="NewSongSubscriptions" RuleName="NewSongRule" />
  </form>
</body>
</html>
