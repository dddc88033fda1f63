<%@ Page Language="C#" %><%
    // Test page, copied into the temporary site only: starts a session, adds a cookie of its own,
    // and ends the session when asked with ?end.
    Response.Cookies.Add(new HttpCookie("own", "1"));
    if (Request.Url.Query == "?end")
    {
        Session.Abandon();
    }
%>
