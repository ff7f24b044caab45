<%@ Page Language="C#" Inherits="landenor.GALTATRO.cuTokenAuth" %>
<script runat="server">void Page_Load(object sender, EventArgs e) { checkAuth(); }</script>
<%= Session["AUTHUSER"] %>