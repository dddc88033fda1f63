<%@ Page Language="C#" EnableSessionState="False" %><%
    // Test page, copied into the temporary site only: prints the register's count without
    // starting a session of its own.
    Response.Write(Welravia.Web.Utils.CAppManager.ActiveSessions.Count);
%>
