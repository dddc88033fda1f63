<%@ Page Language="C#" %><%
    // Test page, copied into the temporary site only: raises the oversized-request error in the
    // wording of ASP.NET on Windows, which Mono's own check does not use.
    throw new HttpException("Maximum request length exceeded.");
%>
